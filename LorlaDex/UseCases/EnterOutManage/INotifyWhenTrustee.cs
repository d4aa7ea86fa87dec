using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.CredentialManage;

namespace LorlaDex.UseCases.EnterOutManage
{
    /// <summary>
    /// describe:通知消息接口类（便捷设备托管状态下的通知）
    /// </summary>
    public interface INotifyWhenTrustee
    {
        /// <summary>
        /// 显示消息
        /// </summary>
        /// <param name="enumMsgType">消息类型</param>
        /// <param name="msg">消息内容</param>
        void ShowMsgWhenTrustee(EnumMsgType enumMsgType, string msg);
        /// <summary>
        /// 显示车牌
        /// </summary>
        /// <param name="ip">IP地址</param>
        /// <param name="vehicle">车辆车牌</param>
        void ShowPlateWhenTrustee(string ip, Vehicle vehicle);
        /// <summary>
        /// 图片墙界面“出入场记录”显示记录
        /// </summary>
        /// <param name="interfaceInfo">记录</param>
        void ShowRecordSafetyWhenTrustee(MonitorInterfaceInfo interfaceInfo);
    }
}
