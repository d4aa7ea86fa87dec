using System.ComponentModel;
namespace FenneTec.QuateRix
{
    /// <summary>
    /// SUCCESS is 0, so an unset result reads as success. Codes 0 to 4 are general outcomes; codes
    /// from 1001 come from the servers named in each Description, and 1002 to 1004 are unused.
    /// </summary>
    public enum enmResultCodeType
    {
        /// <summary>
        /// 处理成功
        /// </summary>
        [Description("处理成功")]
        SUCCESS=0,
        /// <summary>
        /// 处理失败
        /// </summary>
        [Description("处理失败")]
        FAILED=1,
        /// <summary>
        /// 正忙
        /// </summary>
        [Description("正忙")]
        BUSYING = 2,
        /// <summary>
        /// 拒绝对讲
        /// </summary>
        [Description("拒绝对讲")]
        REFUSED = 3,
        /// <summary>
        /// 超时
        /// </summary>
        [Description("超时")]
        TIMEOUT = 4,
        /// <summary>
        /// 信令服务器返回设备离线
        /// </summary>
        [Description("信令服务器返回设备离线")]
        OFFLINE_IM = 1001,
        /// <summary>
        /// 信令服务器返回设备不存在
        /// </summary>
        [Description("信令服务器返回设备不存在")]
        NOEXISTDEVICE_IM = 1005,
        /// <summary>
        /// MG返回设备离线
        /// </summary>
        [Description("MG返回设备离线")]
        OFFLINE_MG = 1006,
        /// <summary>
        /// MG返回设备不存在
        /// </summary>
        [Description("MG返回设备不存在")]
        NOEXISTDEVICE_MG = 1007,
    }
}
