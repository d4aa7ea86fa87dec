/*
 * Declares the entry points of the native BX_IV.dll, which builds screen content as programs. A
 * screen is registered with AddScreen, programs are added to it, bitmap-text areas are added
 * inside a program, and text or file content is added to an area. SendScreenInfo then takes a
 * command number and one extra parameter. Every method returns the library's int status unchanged.
 */
using System;
using System.Runtime.InteropServices;

namespace LorlaDex.Infrastructures.Plugins.Screen
{
    /// <summary>
    /// 仰邦 BX-5/6 节目方式的厂家库 BX_IV.dll（BX_SDK 在非动态区型号时调用）
    /// </summary>
    public class BX_SDK_Static
    {
        /// <summary> 发送进度回调 </summary>
        public delegate void CallBack(string szMessage, int nProgress);

        /// <summary>
        /// The CallBack delegate is handed over as a native function pointer. Managed code must
        /// keep a reference to it for as long as the library may call back; otherwise the garbage
        /// collector can reclaim it and a later progress report fails.
        /// </summary>
        [DllImport("BX_IV.dll")]
        public static extern int Initialize(IntPtr hWnd, CallBack callBack);

        [DllImport("BX_IV.dll")]
        public static extern int Uninitialize();

        [DllImport("BX_IV.dll")]
        public static extern int StartServer(int nSendMode, string pServerIP, int nServerPort);

        [DllImport("BX_IV.dll")]
        public static extern int StopServer(int nSendMode);

        /// <summary>
        /// All arguments are passed by position, so their order and count must match the native
        /// signature exactly. Moving or dropping one shifts every later value with no error at
        /// compile time or at the call.
        /// </summary>
        [DllImport("BX_IV.dll")]
        public static extern int AddScreen(int nControlType, int nScreenNo, int nSendMode, int nWidth, int nHeight, int nScreenType, int nPixelMode,
            int nDataDA, int nDataOE, int nRowOrder, int nFreqPar, int nOEAngle, string pCom, int nBaud, string pSocketIP, int nSocketPort,
            int nStaticIpMode, int nServerMode, string pBarcode, string pNetworkID, string pServerIP, int nServerPort, string pServerAccessUser,
            string pServerAccessPassword, string pWiFiIP, int nWiFiPort, string pGprsIP, int nGprsPort, string pGprsID, string pScreenStatusFile);

        [DllImport("BX_IV.dll")]
        public static extern int DeleteScreen(int nScreenNo);

        /// <summary>
        /// Start and end dates and times are split into separate int parts, and each weekday has
        /// its own int play flag.
        /// </summary>
        [DllImport("BX_IV.dll")]
        public static extern int AddScreenProgram(int nScreenNo, int nProgramType, int nPlayLength, int nStartYear, int nStartMonth, int nStartDay,
            int nEndYear, int nEndMonth, int nEndDay, int nMonPlay, int nTuesPlay, int nWedPlay, int nThursPlay, int bFriPlay, int nSatPlay,
            int nSunPlay, int nStartHour, int nStartMinute, int nEndHour, int nEndMinute);

        [DllImport("BX_IV.dll")]
        public static extern int DeleteScreenProgram(int nScreenNo, int nProgramOrd);

        [DllImport("BX_IV.dll")]
        public static extern int AddScreenProgramBmpTextArea(int nScreenNo, int nProgramOrd, int nX, int nY, int nWidth, int nHeight);

        [DllImport("BX_IV.dll")]
        public static extern int AddScreenProgramAreaBmpTextText(int nScreenNo, int nProgramOrd, int nAreaOrd, string pText, int nShowSingle,
            int nAlignment, string pFontName, int nFontSize, int nBold, int nFontColor, int nStunt, int nRunSpeed, int nShowTime);

        [DllImport("BX_IV.dll")]
        public static extern int AddScreenProgramAreaBmpTextFile(int nScreenNo, int nProgramOrd, int nAreaOrd, string pFileName, int nShowSingle,
            int nAlignment, string pFontName, int nFontSize, int nBold, int nFontColor, int nStunt, int nRunSpeed, int nShowTime);

        [DllImport("BX_IV.dll")]
        public static extern int SendScreenInfo(int nScreenNo, int nSendCmd, int nOtherParam1);
    }
}
