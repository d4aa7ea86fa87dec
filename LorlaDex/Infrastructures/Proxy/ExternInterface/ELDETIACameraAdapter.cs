/*
 * Wraps the native ELDETIA plate-recognition camera API in a single static facade. The static
 * constructor reads VideoDisabled; when it equals "1", every native call is skipped and the
 * methods report success. Otherwise the network layer is initialized once and a state callback is
 * registered. Connect logs in, adjusts recognition parameters, sets upload mode and opens a
 * channel; Close, LogOut and Dispose undo those steps.
 */
namespace LorlaDex.Infrastructures.Proxy.ExternInterface
{
    using LorlaDex.Entities.Utility;
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    internal static class ELDETIACameraAdapter
    {
        static Dictionary<string, bool> m_DicStatus = new Dictionary<string, bool>();
        /// <summary>
        /// Holding the delegate in a static field keeps it from being garbage-collected while
        /// native code can still call it.
        /// </summary>
        private static NetStateNotifyCB cbNetPtr;
        private static bool _videoDisabled = false;
        static ELDETIACameraAdapter()
        {
            // Any value other than exactly "1", including an absent setting, leaves video enabled.
            _videoDisabled = LorlaDexConfiguration.Get("VideoDisabled") == "1";

            if (_videoDisabled)
                return;

            if (ELDETIARecAPI.JSSTD_CPR_InitNet())
            {
                cbNetPtr = new NetStateNotifyCB(NetStateNotify);
                ELDETIARecAPI.JSSTD_CPR_SetNetStateNotify(cbNetPtr);
            }
        }


        /// <summary>
        /// 连接状态回调函数
        /// </summary>
        /// <param name="dwLoginID">用户ID</param>
        /// <param name="dwState">状态</param>
        public static void NetStateNotify(int dwLoginID, short dwState)
        {

        }



        /// <summary>
        /// 连接摄相设置，开启通道
        /// </summary>
        /// <param name="ipAddressEx">摄相地址</param>
        /// <param name="channelID"></param>
        /// <param name="handler"></param>
        /// <param name="loginID"></param>
        public static bool Connect(string ipAddressEx, int channelID, IntPtr handler, out int loginID)
        {
            loginID = 0;
            // When video is disabled it returns true with loginID 0, and no status entry is
            // recorded.
            if (_videoDisabled)
                return true;

            //1 初始化
            int loginIDD = 0;
            int nUserData = 0;

            //2 登录（账号、密码取设置 CameraUser、CameraPassword）
            IntPtr ip = Marshal.StringToBSTR(ipAddressEx), user = Marshal.StringToBSTR(EnvironmentInfo.CameraUser), password = Marshal.StringToBSTR(EnvironmentInfo.CameraPassword);
            bool logined = ELDETIARecAPI.JSSTD_CPR_Login(1, ip, 10502, user, password, out loginIDD, out nUserData);
            Marshal.FreeBSTR(ip); Marshal.FreeBSTR(user); Marshal.FreeBSTR(password);
            if (!logined)
            { return false; }
            loginID = loginIDD;
            // Allocating maskRect before GetCprParam gives the by-ref struct its array to fill.
            // The current parameters are read and written back with only flagStreamMode changed,
            // so other settings are preserved.
            tagCprParam cprParam = new tagCprParam();
            cprParam.maskRect = new myRect[4];
            ELDETIARecAPI.JSSTD_CPR_GetCprParam(loginIDD, ref cprParam);
            cprParam.flagStreamMode = 1;
            ELDETIARecAPI.JSSTD_CPR_SetCprParam(loginIDD, ref cprParam);

            // Entries are only ever added as true, and a repeat connect to the same address leaves
            // the existing entry alone.
            if (!m_DicStatus.ContainsKey(ipAddressEx))
            { m_DicStatus.Add(ipAddressEx, true); }

            //5. 设置上传模式
            ELDETIARecAPI.JSSTD_CPR_SetUploadMode(loginIDD, 2);//设置上传结果（识别模式）

            //6. 打开通道
            ELDETIARecAPI.JSSTD_CPR_OpenChannel(loginIDD, channelID, (int)handler);
            return true;
        }

        public static bool Close(string ipAddressEx, int channelID, int loginID, IntPtr handler)
        {
            if (_videoDisabled)
                return true;
            return ELDETIARecAPI.JSSTD_CPR_CloseChannel(loginID, channelID, (int)handler);
        }

        /// <summary>
        /// 返回摄像机连接状态
        /// </summary>
        /// <param name="ipAddressEx"></param>
        /// <returns></returns>
        public static bool GetConnectStatus(string ipAddressEx)
        {
            // Unknown addresses return false. When video is disabled, Connect records nothing, so
            // this always returns false in that mode.
            if (!m_DicStatus.ContainsKey(ipAddressEx))
            { return false; }
            return m_DicStatus[ipAddressEx];
        }

        /// <summary>
        /// 释放用户登录
        /// </summary>
        /// <param name="loginID"></param>
        /// <returns></returns>
        public static bool LogOut(int loginID)
        {
            if (_videoDisabled)
                return true;
            return ELDETIARecAPI.JSSTD_CPR_Logout(loginID);
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public static void Dispose()
        {
            if (_videoDisabled)
                return;
            ELDETIARecAPI.JSSTD_CPR_ReleaseNet();//程序退出时释放网络资源
        }
    }
}
