/*
 * Declares the entry points of the native LedDynamicArea.dll, which puts text or file content into
 * dynamic areas on LED screens. No wrapping is done: each call returns the library's int status
 * unchanged, and checking it is up to the caller. Screens and areas are referred to by numbers the
 * caller chooses: nScreenNo from AddScreen_Dynamic and nDYAreaID from AddScreenDynamicArea. The
 * text, file, delete and send calls take the same screen and area numbers.
 */
using System.Runtime.InteropServices;

namespace LorlaDex.Infrastructures.Plugins.Screen
{
    /// <summary>
    /// 仰邦 BX-5/6 动态区的厂家库 LedDynamicArea.dll（BX_SDK 在动态区型号时调用）
    /// </summary>
    public class BX_SDK_Dynamic
    {
        /// <summary>
        /// With DllImport defaults, string arguments are marshalled as ANSI text. The library loads
        /// on the first call, so a missing DLL shows up then as DllNotFoundException and not at
        /// startup.
        /// </summary>
        [DllImport("LedDynamicArea.dll")]
        public static extern int Initialize();

        [DllImport("LedDynamicArea.dll")]
        public static extern int Uninitialize();

        [DllImport("LedDynamicArea.dll")]
        public static extern int StartServer(int nSendMode, string pServerIP, int nServerPort);

        [DllImport("LedDynamicArea.dll")]
        public static extern int StopServer(int nSendMode);

        [DllImport("LedDynamicArea.dll")]
        public static extern int AddScreen_Dynamic(int nControlType, int nScreenNo, int nSendMode, int nWidth, int nHeight, int nScreenType,
            int nPixelMode, string pCom, int nBaud, string pSocketIP, int nSocketPort, int nStaticIpMode, int nServerMode, string pBarcode,
            string pNetworkID, string pServerIP, int nServerPort, string pServerAccessUser, string pServerAccessPassword, string pCommandDataFile);

        [DllImport("LedDynamicArea.dll")]
        public static extern int DeleteScreen_Dynamic(int nScreenNo);

        [DllImport("LedDynamicArea.dll")]
        public static extern int AddScreenDynamicArea(int nScreenNo, int nDYAreaID, int nRunMode, int nTimeOut, int nAllProRelate,
            string pProRelateList, int nPlayImmediately, int nAreaX, int nAreaY, int nAreaWidth, int nAreaHeight, int nAreaFMode,
            int nAreaFLine, int nAreaFColor, int nAreaFStunt, int nAreaFRunSpeed, int nAreaFMoveStep);

        [DllImport("LedDynamicArea.dll")]
        public static extern int AddScreenDynamicAreaText(int nScreenNo, int nDYAreaID, string pText, int nShowSingle, string pFontName,
            int nFontSize, int nBold, int nFontColor, int nStunt, int nRunSpeed, int nShowTime);

        [DllImport("LedDynamicArea.dll")]
        public static extern int AddScreenDynamicAreaFile(int nScreenNo, int nDYAreaID, string pFileName, int nShowSingle, string pFontName,
            int nFontSize, int nBold, int nFontColor, int nStunt, int nRunSpeed, int nShowTime);

        [DllImport("LedDynamicArea.dll")]
        public static extern int DeleteScreenDynamicArea(int nScreenNo, int nDYAreaID);

        /// <summary>
        /// Area IDs go in as one string and not as an array, so the caller formats the list as
        /// text.
        /// </summary>
        [DllImport("LedDynamicArea.dll")]
        public static extern int SendDeleteDynamicAreasCommand(int nScreenNo, int nDelAllDYArea, string pDYAreaIDList);

        [DllImport("LedDynamicArea.dll")]
        public static extern int SendDynamicAreasInfoCommand(int nScreenNo, int nDelAllDYArea, string pDYAreaIDList);
    }
}
