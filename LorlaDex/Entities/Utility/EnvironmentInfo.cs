/*
 * Holds process-wide settings read once from appSettings, together with the log and the dependency
 * container. Each property starts from its key through Setting, falling back to the given default,
 * and any code can reassign it later through the public setter. Static property initializers run
 * in textual order before the static constructor body. So Log is still null while they run and is
 * created only at the end; Setting does not use Log.
 */
using LorlaDex.Entities.Utility.Log;
using LorlaDex.Infrastructures.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;

namespace LorlaDex.Entities.Utility
{
    /// <summary>
    /// 盒子的运行环境：程序配置文件（exe 旁的 .config 的 appSettings）里的设置、日志、依赖容器
    /// </summary>
    public static class EnvironmentInfo
    {
        /// <summary>
        /// Created once in the static constructor and cannot be replaced from outside.
        /// </summary>
        public static LogOperator Log { get; private set; }

        /// <summary>
        /// Not assigned here; it stays null until set from outside.
        /// </summary>
        public static ContainerManager Dependency { get; set; }

        #region 盒子
        /// <summary>
        /// A missing or empty "BoxID" yields 1, while "BoxID" = "12" yields 12.
        /// </summary>
        public static uint BoxID { get; set; } = Setting("BoxID", 1u);
        public static string BoxName { get; set; } = Setting("BoxName", "盒子");
        /// <summary> 盒子类型（EnumClientType） </summary>
        public static int BoxType { get; set; } = Setting("BoxType", 0);
        public static string IP { get; set; } = Setting("IP", "127.0.0.1");
        public static string Mac { get; set; } = Setting("Mac", "00:00:00:00:00:01");
        public static string Version { get; set; } = Setting("Version", "1.0.0.0");
        /// <summary> 数据库连接串 </summary>
        public static string ConnectString { get; set; } = Setting("ConnectString", "");
        #endregion

        #region 通讯
        /// <summary>
        /// These initializers run once, when the class is first used. A value the converter cannot
        /// parse, such as "abc" or "70000" for a ushort port, throws, and the type then fails to
        /// initialize.
        /// </summary>
        public static ushort ClientPort9021 { get; set; } = Setting("ClientPort9021", (ushort)9021);
        public static ushort ClientPort9023 { get; set; } = Setting("ClientPort9023", (ushort)9023);
        public static ushort ClientPort19027 { get; set; } = Setting("ClientPort19027", (ushort)19027);
        /// <summary>
        /// Booleans go through the boolean converter, so "true" and "False" both parse regardless
        /// of case.
        /// </summary>
        public static bool IsStrartBroadcastPort { get; set; } = Setting("IsStrartBroadcastPort", false);
        /// <summary> 下发控制机的等待秒数 </summary>
        public static int SendDataTimeOut { get; set; } = Setting("SendDataTimeOut", 5);
        public static string UploadUrl { get; set; } = Setting("UploadUrl", "");
        public static string DownloadUrl { get; set; } = Setting("DownloadUrl", "");
        /// <summary> webapi 签名密钥 </summary>
        public static string Singn { get; set; } = Setting("Singn", "");
        #endregion

        #region 相机
        /// <summary> 相机网络库（EldetiaNetAPI）登录相机的账号、密码 </summary>
        public static string CameraUser { get; set; } = Setting("CameraUser", "");
        public static string CameraPassword { get; set; } = Setting("CameraPassword", "");
        #endregion

        #region 对讲
        /// <summary> 自研对讲的媒体转发网关：地址、端口、运行模式（启动时交给 ZalbeTorSDKTool.InitTalkSDK） </summary>
        public static string MediaGatewayAddress { get; set; } = Setting("MediaGatewayAddress", "");
        public static int MediaGatewayPort { get; set; } = Setting("MediaGatewayPort", 0);
        public static int TalkRunMode { get; set; } = Setting("TalkRunMode", 0);
        #endregion

        #region 业务开关
        public static bool IsEnabledSdk { get; set; } = Setting("IsEnabledSdk", false);
        public static bool EnabledCloudSeat { get; set; } = Setting("EnabledCloudSeat", false);
        public static bool UnMannedMode { get; set; } = Setting("UnMannedMode", false);
        public static bool OnLineRequest { get; set; } = Setting("OnLineRequest", false);
        public static bool EnableOnlineCalc { get; set; } = Setting("EnableOnlineCalc", false);
        public static bool EnablePlateColorCalcFees { get; set; } = Setting("EnablePlateColorCalcFees", false);
        public static bool GetPayQrCodeLinkFromCenter { get; set; } = Setting("GetPayQrCodeLinkFromCenter", false);
        public static bool IsCountMonthCar { get; set; } = Setting("IsCountMonthCar", false);
        public static bool IsPadConfirmOpenGate { get; set; } = Setting("IsPadConfirmOpenGate", false);
        public static bool IsPoliceFree { get; set; } = Setting("IsPoliceFree", false);
        public static bool IsStackModel { get; set; } = Setting("IsStackModel", false);
        public static bool IsTraceLocalBill { get; set; } = Setting("IsTraceLocalBill", false);
        public static bool WaitCloudPayFlag { get; set; } = Setting("WaitCloudPayFlag", false);
        public static int WaitCloudPayModel { get; set; } = Setting("WaitCloudPayModel", 0);
        public static int WaitPayWaitSecondsUnManned { get; set; } = Setting("WaitPayWaitSecondsUnManned", 60);
        public static int HaveNoCarWaitSeconds { get; set; } = Setting("HaveNoCarWaitSeconds", 10);
        public static int WithHoldMode { get; set; } = Setting("WithHoldMode", 0);
        public static int MulitMonthOverTempModel { get; set; } = Setting("MulitMonthOverTempModel", 0);
        public static int NumOverDayNeedWarning { get; set; } = Setting("NumOverDayNeedWarning", 7);
        public static int NumOverMonthNeedWarning { get; set; } = Setting("NumOverMonthNeedWarning", 30);
        /// <summary> 大车套餐 </summary>
        public static int BigCarSetMealId { get; set; } = Setting("BigCarSetMealId", 0);
        #endregion

        static EnvironmentInfo()
        {
            // The log folder comes from "LogFolder", default "Log", under the program directory.
            // An absolute value replaces the base directory, because Path.Combine returns the
            // second path when it is rooted.
            Log = new LogOperator(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Setting("LogFolder", "Log")));
        }

        /// <summary> 连接中心的客户端端口 </summary>
        public static List<ushort> GetAllClientPort()
        {
            // Returns only the 9021 and 9023 ports; ClientPort19027 is not included.
            return new List<ushort> { ClientPort9021, ClientPort9023 };
        }

        /// <summary>
        /// A missing or empty key returns defaultValue unchanged. Otherwise the TypeDescriptor
        /// converter for T parses the text with invariant culture, so the result doesn't depend on
        /// the machine's locale. For example, Setting("SendDataTimeOut", 5) with the value "8"
        /// returns 8.
        /// </summary>
        private static T Setting<T>(string key, T defaultValue)
        {
            string value = ConfigurationManager.AppSettings[key];
            // An empty string counts as unset, so a string setting cannot be overridden to "" when
            // its default is non-empty.
            return string.IsNullOrEmpty(value) ? defaultValue : (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(value);
        }
    }
}
