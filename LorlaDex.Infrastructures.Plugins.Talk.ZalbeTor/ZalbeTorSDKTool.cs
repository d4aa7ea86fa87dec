/*
 * Wraps each native talk SDK call in a static method that casts the raw int result to an enum and
 * logs any managed exception instead of throwing. When a call throws, the method returns a preset
 * default: Fail for initialisation and callback registration, and SystemError for starting and
 * stopping a talk. GetEnumDescription can turn these results into readable text.
 */
using LorlaDex.Entities.Utility;
using System;
using System.ComponentModel;

namespace LorlaDex.Infrastructures.Plugins.Talk.ZalbeTor
{
    /// <summary>
    /// SDK初始化枚举
    /// </summary>
    public enum EnumInitSDKStatus
    {
        Fail = -1,
        Success = 0,
        Successed = 1,
    }
    /// <summary>
    /// 对讲回调函数状态枚举
    /// </summary>
    public enum EnumCallBackStatus
    {
        Fail = -1,
        Success = 0,
    }

    /// <summary>
    /// SDK对讲枚举
    /// </summary>
    public enum EnumSDKTalkStatus
    {
        /// <summary>
        /// Talk results are cast straight from native return codes, so the numbers must not change;
        /// member order does not matter.
        /// </summary>
        [Description("参数错误")]
        ParaError = -1,
        [Description("成功")]
        Success = 0,
        [Description("设备正在对讲中")]
        Talking = -2,
        [Description("系统出错")]
        SystemError = -3,
    }
    /// <summary>
    /// SDK状态返回值
    /// </summary>
    public enum SDKStatusCode
    {
        /// <summary>
        /// Some codes, such as 1005 and 1008 to 1010, are not listed. Casting one gives an unnamed
        /// value, and GetEnumDescription returns its error string for it.
        /// </summary>
        [Description("对讲正常")]
        Normal = 1001,
        [Description("对讲进行中")]
        Talking = 1002,
        [Description("请求超时")]
        Timeout = 1003,
        [Description("通信异常")]
        Exception = 1004,
        [Description("没有收到视频流")]
        Nonvideo = 1006,
        [Description("没有收到音频流")]
        Nonaudio = 1007,
        [Description("设备离线")]
        DevOffline = 1011,
        [Description("设备不存在")]
        DevNonexist = 1012,
    }

    public class ZalbeTorSDKTool
    {

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="mediaGatewayAddress"></param>
        /// <param name="mediaGatewayPort"></param>
        /// <param name="RunMode"></param>
        /// <returns></returns>
        public static EnumInitSDKStatus InitTalkSDK(string mediaGatewayAddress, int mediaGatewayPort, int RunMode) 
        {
            // The result stays Fail if the native call throws, for example when the DLL or its
            // entry point cannot be found.
            EnumInitSDKStatus res = EnumInitSDKStatus.Fail;
            try
            {
                // The cast does not check the value, so a native return of 2 becomes an unnamed
                // EnumInitSDKStatus instead of an error.
                res = (EnumInitSDKStatus)ZalbeTorSDKImport.startMediaMainProc(mediaGatewayAddress, mediaGatewayPort, RunMode);
            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteErrorLog("自研对讲SDK:" + ex.Message);
            }
            return res;
        }

        /// <summary>
        /// 开始对讲
        /// </summary>
        /// <param name="deviceID"></param>
        /// <param name="hPlayHwd"></param>
        /// <param name="linkMode"></param>
        /// <param name="HasAudio"></param>
        /// <param name="HasVideo"></param>
        /// <returns></returns>
        public static EnumSDKTalkStatus StartTalk(string deviceID, IntPtr hPlayHwd, int linkMode, bool HasAudio, bool HasVideo)
        {
            // The same SystemError is returned when the call throws, so callers cannot tell a
            // native system error from a managed failure.
            EnumSDKTalkStatus res = EnumSDKTalkStatus.SystemError;
            try
            {
                res = (EnumSDKTalkStatus)ZalbeTorSDKImport._invite(deviceID, hPlayHwd, linkMode, HasAudio, HasVideo);
            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteErrorLog("自研对讲SDK:" + ex.Message);
            }
            return res;
        }

        /// <summary>
        /// 对讲回调
        /// </summary>
        /// <param name="cb"></param>
        /// <param name="hPlayHwd"></param>
        /// <returns></returns>
        public static EnumCallBackStatus SDKStatusCallBack(VIDEO_TALK_STATUS_CB cb, IntPtr hPlayHwd)
        {
            EnumCallBackStatus res = EnumCallBackStatus.Fail;
            try
            {
                // The caller must keep the cb delegate referenced for as long as native code may
                // call it, because passing it here does not keep it alive.
                res = (EnumCallBackStatus)ZalbeTorSDKImport.SetSDKStatusCb(cb, hPlayHwd);
            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteErrorLog("自研对讲SDK:" + ex.Message);
            }

            return res;
        }

        /// <summary>
        /// 停止对讲
        /// </summary>
        /// <param name="deviceID"></param>
        /// <returns></returns>
        public static EnumSDKTalkStatus StopTalk(string deviceID)
        {
            EnumSDKTalkStatus res = EnumSDKTalkStatus.SystemError;
            try
            {
                res = (EnumSDKTalkStatus)ZalbeTorSDKImport.bye(deviceID);
            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteErrorLog("自研对讲SDK:" + ex.Message);
            }

            return res;
        }
    }
}
