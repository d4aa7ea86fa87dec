using LorlaDex.Entities.CredentialManage;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.UseCases.OperatorManage;

namespace LorlaDex.UseCases.EnterOutManage
{
    /// <summary>
    /// describe:收费界面接口类
    /// </summary>
    public interface IChargeView
    {
        /// <summary>
        /// describe:收费界面通知应收费用
        /// </summary>
        /// <param name="viewInfo">应收费用界面展示类</param>
        void NotifyChargeForm(AccountReveiveableViewInfo viewInfo);
    }
}
