using System;
using System.Runtime.InteropServices;

namespace LorlaDex.Infrastructures.Plugins.Talk.ZalbeTor
{
    /// <summary>
    /// Thin P/Invoke bindings. Every entry uses Cdecl, so the native exports must match it or the
    /// stack is corrupted. Strings are marshalled as ANSI by default and bool as a four-byte BOOL.
    /// The raw int results are cast to enums in ZalbeTorSDKTool.
    /// </summary>
    public class ZalbeTorSDKImport
    {
        /// <summary>
        /// 自研转发网关初始化
        /// </summary>
        /// <param name="mediaGatewayAddress"></param>
        /// <param name="mediaGatewayPort"></param>
        /// <param name="RunMode"></param>
        /// <returns></returns>
        [DllImport("SVLANMediaCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int startMediaMainProc(string mediaGatewayAddress, int mediaGatewayPort, int RunMode);

        /// <summary>
        /// 自研对讲开始--可视对讲
        /// </summary>
        /// <param name="pDevId"></param>
        /// <param name="hPlayHwd"></param>
        /// <param name="linkMode"></param>
        /// <param name="bHasAudio"></param>
        /// <param name="bHasVideo"></param>
        /// <returns></returns>
        [DllImport("SVLANMediaCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int _invite(string pDevId, IntPtr hPlayHwd, int linkMode, bool bHasAudio, bool bHasVideo);

        /// <summary>
        /// 自研对讲---对讲接口回调函数
        /// </summary>
        /// <param name="cb"></param>
        /// <param name="hPlayHwd"></param>
        /// <returns></returns>
        [DllImport("SVLANMediaCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetSDKStatusCb(VIDEO_TALK_STATUS_CB cb, IntPtr hPlayHwd);

        /// <summary>
        /// 自研对讲结束
        /// </summary>
        /// <param name="pDevId"></param>
        /// <returns></returns>
        [DllImport("SVLANMediaCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int bye(string pDevId);
    }
}
