using LorlaDex.Entities.EnterOutManage.Trustee;

namespace LorlaDex.UseCases.EnterOutManage
{
    /// <summary>
    /// 取消托管的界面接口
    /// </summary>
    public interface IViewCancelTrustee
    {
        /// <summary>
        /// 取消确认
        /// </summary>
        /// <param name="info">请求托管信息</param>
        void CancelTrusteeConfirm(RequestTrusteeConfirmInfo info);
    }
}
