using LorlaDex.Entities.EnterOutManage.Trustee;

namespace LorlaDex.UseCases.EnterOutManage.IView
{
    /// <summary>
    /// describe:托管界面接口
    /// </summary>
    public interface IViewTrustee
    {
        /// <summary>
        /// describe:请求托管确认
        /// </summary>
        /// <param name="info">请求托管确认信息</param>
        void RequestTrusteeConfirm(RequestTrusteeConfirmInfo info);
    }
}
