/*
 * Sends a discount-ticket query to the center through the PRIREBEXNetParkBox singleton. When the
 * reply succeeds, it copies the ticket number, state, value and type into the caller's Discount.
 */
using FenneTec.QuateRix;
using FenneTec.PRIREBEXEntityConvert.ParkBox;
using FenneTec.PRIREBEXNetParkBox;
using FenneTec.PRIREBEXParkEntities.ParkBox;
using LorlaDex.Adapters.EntityConvert;
using LorlaDex.Entities.EnterOutManage;

namespace LorlaDex.Infrastructures.Proxy.ExternInterface
{
    public class DiscountProxy : IDiscountProxy
    {
        /// <summary>
        /// 查询折扣券状态
        /// </summary>
        /// <returns>0成功1失败</returns>
        public int UseCloudDiscount(QueryDiscount qryDiscount, Discount discount)
        {
            prkQueryDiscountRequest prkDiscountRequest = cvtQueryDiscount.ConvertToprkQueryDiscountRequest(qryDiscount);
            CRequest request = cvtProtocol865.cvtToRequest(prkDiscountRequest, m_protocol.getServerIP());
            CResponse response = m_protocol.SendToCenter(request);
            prkDiscountTicketState prk = cvtProtocol865.cvtFromResponse(response);
            // Only a response code of 20299 with a converted body counts as success. Otherwise the
            // method returns -1 and leaves discount unchanged.
            if (prk != null && response.Result == 20299)
            {
                discount.TicketNO = prk.discountNo;
                discount.State = prk.state;
                // Divides the integer value by 100 as a decimal, so 250 becomes 2.50.
                discount.DiscountValue = prk.value / 100M;
                discount.DiscountType = (EnumDiscountType)prk.type;
                return 0;
            }
            else
                return -1;
        }

        private PRIREBEXNetParkBox m_protocol = PRIREBEXNetParkBox.Instance();
    }
}
