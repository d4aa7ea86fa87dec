using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.CredentialManage;

namespace LorlaDex.UseCases.EnterOutManage
{
    /// <summary>
    /// describe:通知消息接口类（与自动设备或手动设备相关的消息）
    /// </summary>
    public interface INotifyMsg
    {
        /// <summary>
        /// 显示消息
        /// </summary>
        /// <param name="enumMsgType">消息类型</param>
        /// <param name="msg">消息内容</param>
        void ShowMsg(EnumMsgType enumMsgType,string msg);
        /// <summary>
        /// 显示车牌
        /// </summary>
        /// <param name="ip">IP地址</param>
        /// <param name="vehicle">车辆车牌</param>
        void ShowPlate(string ip,Vehicle vehicle);
        /// <summary>
        /// 显示应收费用信息
        /// </summary>
        /// <param name="viewInfo">应收费用界面展示类</param>
        void ShowAccountReceiveableInfo(AccountReveiveableViewInfo viewInfo);
        /// <summary>
        /// 图片墙界面“出入场记录”显示记录
        /// </summary>
        /// <param name="interfaceInfo">记录</param>
        void ShowRecordSafety(MonitorInterfaceInfo interfaceInfo);
        /// <summary>
        /// 取消收费
        /// </summary>
        void Cancel();
        /// <summary>
        /// 发送验证结果
        /// </summary>
        /// <param name="result">验证结果</param>
        void SendValidateResult(ValidationResult result);
    }
}
