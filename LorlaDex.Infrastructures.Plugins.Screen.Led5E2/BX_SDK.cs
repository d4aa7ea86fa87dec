/*
 * Exposes one static facade over two LED screen SDK wrappers, BX_SDK_Dynamic and BX_SDK_Static,
 * and routes every call to one of them according to the UseDynamic flag. Calls are expected in the
 * order Initialize, StartServer, AddScreen, area and text setup, SendAreaInfoCommand, and finally
 * Uninitialize. The two paths do not map one to one: some operations are no-ops returning 0 on the
 * dynamic side. Some arguments are fixed here and others are dropped, depending on the side. The
 * facade keeps no per-screen state of its own; only the flag and the status callback are shared.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace LorlaDex.Infrastructures.Plugins.Screen
{
    public class BX_SDK
    {
        /// <summary>
        /// Read on every call, so it must be set before Initialize; changing it later sends calls
        /// to the wrapper that Initialize did not set up.
        /// </summary>
        public static bool UseDynamic = false;
        /// <summary>
        /// Held in a static field so the delegate handed to the static SDK stays referenced after
        /// Initialize returns, not only while that method runs.
        /// </summary>
        private static BX_SDK_Static.CallBack _callBack;
        public static void Initialize()
        {
            if (UseDynamic)
            {
                BX_SDK_Dynamic.Initialize();
            }
            else
            {
                // The static SDK receives the current process's main window handle and
                // CallBackMethod, which reports its messages.
                _callBack = new BX_SDK_Static.CallBack(CallBackMethod);
                IntPtr mainWindowHandle = Process.GetCurrentProcess().MainWindowHandle;
                BX_SDK_Static.Initialize(mainWindowHandle, _callBack);
            }
        }
        public static void Uninitialize()
        {
            if (UseDynamic)
            {
                BX_SDK_Dynamic.Uninitialize();
            }
            else
            {
                BX_SDK_Static.Uninitialize();
            }
        }
        public static int StartServer(int nSendMode, string pServerIP, int nServerPort)
        {
            if (UseDynamic)
            {
                return BX_SDK_Dynamic.StartServer(nSendMode, pServerIP, nServerPort);
            }
            else
            {
                return BX_SDK_Static.StartServer(nSendMode, pServerIP, nServerPort);
            }
        }
        public static int StopServer(int nSendMode)
        {
            if (UseDynamic)
            {
                return BX_SDK_Dynamic.StopServer(nSendMode);
            }
            else
            {
                return BX_SDK_Static.StopServer(nSendMode);
            }
        }
        public static int AddScreen(int nControlType, int nScreenNo, int nSendMode, int nWidth, int nHeight, int nScreenType, int nPixelMode, string pCom, string pSocketIP, int nSocketPort, int dataDA, int dataOE, string pBarcode, string pNetworkID, string pServerIP, int nServerPort, string pServerAccessUser, string pServerAccessPassword, string pGprsIP, int nGprsPort, string pGprsID)
        {
            // Both branches pass 0 for this argument and the fixed value 57600 right after pCom.
            // dataDA, dataOE and the GPRS arguments reach only the static SDK.
            int staticIpMode = 0;

            if (UseDynamic)
            {
                return BX_SDK_Dynamic.AddScreen_Dynamic(nControlType, nScreenNo, nSendMode, nWidth, nHeight, nScreenType, nPixelMode, pCom,
                57600, pSocketIP, nSocketPort, staticIpMode,
                0, pBarcode, pNetworkID, pServerIP, nServerPort, pServerAccessUser, pServerAccessPassword,
                @"C:\curCommandData.dat");
            }

            return BX_SDK_Static.AddScreen(nControlType, nScreenNo, nSendMode, nWidth, nHeight, nScreenType, nPixelMode, dataDA, dataOE,
                       0, 0, 0, pCom, 57600, pSocketIP, nSocketPort, staticIpMode, 
                       0, pBarcode, pNetworkID, pServerIP, nServerPort, pServerAccessUser, pServerAccessPassword,
                       "", 0, pGprsIP, nGprsPort, pGprsID, @"C:\ScreenStatus.ini");
        }
        public static int DeleteScreen(int nScreenNo)
        {
            if (UseDynamic)
            {
                return BX_SDK_Dynamic.DeleteScreen_Dynamic(nScreenNo);
            }
            else
            {
                return BX_SDK_Static.DeleteScreen(nScreenNo);
            }
        }
        public static int AddScreenProgram(int nScreenNo)
        {
            if (UseDynamic)
            {
                // The dynamic side has no program step, so this returns 0 without calling
                // anything.
                return 0;
            }
            else
            {
                return BX_SDK_Static.AddScreenProgram(nScreenNo, 0, 0, 65535, 11, 26, 2099, 11, 26, 1, 1, 1, 1, 1, 1, 1, 0, 0, 23, 59);
            }
        }
        public static int DeleteScreenProgram(int nScreenNo)
        {
            if (UseDynamic)
            {
                // Removes dynamic areas 0 through 4 one by one, logging each result and returning
                // 0 whatever those results are; areas with higher IDs are left in place.
                for (int i = 0; i < 5; i++)
                {
                    int result = BX_SDK_Dynamic.DeleteScreenDynamicArea(nScreenNo, i);
                    Console.WriteLine("删除区域:" + result);
                }
                return 0;
            }
            else
            {
                return BX_SDK_Static.DeleteScreenProgram(nScreenNo, 0);
            }
        }
        public static int AddScreenProgramBmpTextArea(int nScreenNo, int nDYAreaID, int nX, int nY, int nWidth, int nHeight)
        {
            if (UseDynamic)
            {
                // nDYAreaID is used only here; the static branch always targets program 0 and
                // ignores the ID.
                return BX_SDK_Dynamic.AddScreenDynamicArea(nScreenNo, nDYAreaID, 0, 10, 1, "", 1,
                    nX, nY, nWidth, nHeight, 0xff, 0x17, 0xff, 7, 3, 4);
            }
            else
            {
                return BX_SDK_Static.AddScreenProgramBmpTextArea(nScreenNo, 0, nX, nY, nWidth, nHeight);
            }
        }
        public static int AddScreenProgramAreaBmpTextText(int nScreenNo, int nAreaOrd, string pText, int nShowSingle, int nAlignment, string pFontName, int nFontSize, int nBold, int nFontColor, int nStunt, int nRunSpeed, int nShowTime)
        {
            // Null, empty or whitespace-only text is replaced by ".", so the SDK never receives a
            // blank string; for example "  " becomes ".".
            if (string.IsNullOrWhiteSpace(pText))
            {
                pText = ".";
            }

            if (UseDynamic)
            {
                // nAlignment is not passed on the dynamic path.
                return BX_SDK_Dynamic.AddScreenDynamicAreaText(nScreenNo, nAreaOrd, pText, nShowSingle, pFontName,
                    nFontSize, nBold, nFontColor, nStunt, nRunSpeed, nShowTime);
            }
            else
            {
                return BX_SDK_Static.AddScreenProgramAreaBmpTextText(nScreenNo, 0, nAreaOrd, pText, nShowSingle, nAlignment, pFontName, nFontSize, nBold, nFontColor, nStunt, nRunSpeed, nShowTime);
            }
        }
        public static int AddScreenProgramAreaBmpTextFile(int nScreenNo, int nAreaOrd, string pFileName, int nShowSingle, int nAlignment, string pFontName, int nFontSize, int nBold, int nFontColor, int nStunt, int nRunSpeed, int nShowTime)
        {
            if (UseDynamic)
            {
                return BX_SDK_Dynamic.AddScreenDynamicAreaFile(nScreenNo, nAreaOrd, pFileName, nShowSingle, pFontName,
                       nFontSize, nBold, nFontColor, nStunt, nRunSpeed, nShowTime);
            }
            else
            {
                return BX_SDK_Static.AddScreenProgramAreaBmpTextFile(nScreenNo, 0, nAreaOrd, pFileName, nShowSingle, nAlignment, pFontName, nFontSize, nBold, nFontColor, nStunt, nRunSpeed, nShowTime);
            }
        }
        public static int UpdateParams(int nScreenNo)
        {
            if (UseDynamic)
            {
                // No parameter update exists for the dynamic side, so success is reported without
                // a call.
                return 0;
            }
            else
            {

                return BX_SDK_Static.SendScreenInfo(nScreenNo, 41471, 0);
            }
        }
        public static int SendAreaInfoCommand(int nScreenNo, List<int> nDYAreaIDs, List<int> deleteAreaIDs)
        {
            if (UseDynamic)
            {
                string deleteAreaIDList = "";
                int result = 0;
                int error = 0;

                // Builds a comma-separated ID list, so [2, 5, 7] becomes "2,5,7"; an empty list
                // leaves the string empty and no delete command is sent.
                for (int j = 0; j < deleteAreaIDs.Count; j++)
                {
                    if (j == deleteAreaIDs.Count - 1)
                    {
                        deleteAreaIDList += deleteAreaIDs[j];
                    }
                    else
                    {
                        deleteAreaIDList += deleteAreaIDs[j] + ","; 
                    }
                }

                if (deleteAreaIDList != "")
                {
                    result = BX_SDK_Dynamic.SendDeleteDynamicAreasCommand(nScreenNo, 0, deleteAreaIDList);
                    // The short pauses space out the consecutive commands sent to the same screen.
                    Thread.Sleep(10);
                }

                deleteAreaIDList = "";

                for (int i = 0; i < nDYAreaIDs.Count; i++)
                {
                    int count = 3;
                    // Each area is sent up to three times, retrying only while the result is 0xFE,
                    // with 10 ms between attempts; any other result ends the loop.
                    while (count > 0)
                    {
                        result = BX_SDK_Dynamic.SendDynamicAreasInfoCommand(nScreenNo, 0, nDYAreaIDs[i].ToString());
                        if (result != 0xFE)
                        {
                            break;
                        }
                        count--;
                        Thread.Sleep(10);
                    }
                    // error keeps the last nonzero result across areas, so per-area results 0, 3,
                    // 0 return 3. The delete command's result never reaches the return value.
                    if (result != 0) error = result;
                    Thread.Sleep(10);
                }

                return error;
            }
            else
            {
                int result = 0;

                // The static path ignores both ID lists and resends the whole screen info. It
                // makes up to three attempts with no delay, stopping at the first result other
                // than 0xFE, and returns the last result.
                for (int k = 3; k > 0; k--)
                {
                    result = BX_SDK_Static.SendScreenInfo(nScreenNo, 0xA1F0, 0);
                    if (result != 0xFE)
                    {
                        break;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Writes each SDK message to the console; nProgress is ignored.
        /// </summary>
        private static void CallBackMethod(string szMessage, int nProgress)
        {
            Console.WriteLine(szMessage);
        }
    }
}
