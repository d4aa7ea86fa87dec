/*
 * Declares the entry points of BX_DUALS_SDK.dll, the program-only library for the dual-mode
 * control card, plus the Ping_data struct it fills when a screen is added. Unlike the two other
 * wrappers, its text and picture calls take the connection settings (port, IP, send mode) on every
 * call instead of a screen number.
 */
using System.Runtime.InteropServices;

namespace LorlaDex.Infrastructures.Plugins.Screen
{
    /// <summary>
    /// 仰邦 6E1XP 双模控制卡的厂家库（BX_DUALS_SDK.dll）：只有节目方式
    /// </summary>
    public class BX_SDK
    {
        public static bool UseDynamic = false;

        [DllImport("BX_DUALS_SDK.dll")]
        public static extern int Initialize();

        [DllImport("BX_DUALS_SDK.dll")]
        public static extern int Uninitialize();

        /// <summary>
        /// pingData is passed by ref, so the library writes the card's reported values into the
        /// caller's struct.
        /// </summary>
        [DllImport("BX_DUALS_SDK.dll")]
        public static extern int AddScreen(int nSendMode, string pCom, string pSocketIP, int nSocketPort, ref BX_DUALS_SDK.Ping_data pingData);

        [DllImport("BX_DUALS_SDK.dll")]
        public static extern int AddScreenProgram(int nProgramNo, int nX, int nY, int nWidth, int nHeight);

        [DllImport("BX_DUALS_SDK.dll")]
        public static extern int AddScreenProgramAreaText(int nProgramNo, string pCom, string pSocketIP, int nSocketPort, int nSendMode,
            string pText, string pFontName, int nFontSize, int nBold, int nFontColor, int nRunSpeed, int nShowTime, int nX, int nY, int nWidth, int nHeight);

        [DllImport("BX_DUALS_SDK.dll")]
        public static extern int AddScreenProgramAreaPic(int nProgramNo, string pCom, string pSocketIP, int nSocketPort, int nSendMode,
            string pFileName, int nFontSize, int nBold, int nFontColor, int nRunSpeed, int nShowTime, int nX, int nY, int nWidth, int nHeight);
    }

    /// <summary>
    /// 双模控制卡的数据结构
    /// </summary>
    public class BX_DUALS_SDK
    {
        /// <summary> 连接控制卡时卡回报的信息 </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Ping_data
        {
            /// <summary>
            /// Sequential layout keeps the three ushort fields in declared order, 6 bytes in all;
            /// reordering or widening one changes where the library's values land.
            /// </summary>
            public ushort ControllerType;
            public ushort ScreenWidth;
            public ushort ScreenHeight;
        }
    }
}
