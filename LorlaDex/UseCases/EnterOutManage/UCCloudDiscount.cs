/*
 * Registers cloud discount coupons through the IDiscountManager resolved from the dependency
 * container and reduces its integer result to success or failure.
 */
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.Utility;

namespace LorlaDex.UseCases.EnterOutManage
{
    public class UCCloudDiscount
    {
        private IDiscountManager m_CloudDiscount;

        public UCCloudDiscount()
        {
            m_CloudDiscount = EnvironmentInfo.Dependency.ResolveType<IDiscountManager>();
        }
        /// <summary>
        /// 登记优惠券
        /// </summary>
        /// <param name="discount"></param>
        /// <returns></returns>
        public bool AddDiscountRec(CloudDiscount discount)
        {
            // A positive result means success; 0 or a negative value means failure.
            int result = m_CloudDiscount.AddCloudDiscount(discount);
            if (result > 0)
            {
                return true;
            }

            return false;
        }
    }
}
