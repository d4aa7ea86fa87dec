/*
 * Builds an order number by joining the prefix, the current time in the given format, pCode, type
 * and a four-digit random suffix.
 */
using System;
using System.Text;

namespace BraroLix.Framework.Helper
{
    /// <summary>
    /// 订单号生成
    /// </summary>
    public class ExtStringHelper
    {
        /// <summary>
        /// 32位的系统订单号
        /// </summary>
        public static string GetOrderId32(string prefix, string pCode, string type = "1", string format = "yyMMddHHmmssfff")
        {
            System.Threading.Thread.Sleep(1);
            // Seeds from four bytes of a new Guid rather than the clock.
            Random ran = new Random(BitConverter.ToInt32(Guid.NewGuid().ToByteArray(), 0));
            var str = new StringBuilder();
            str.Append(prefix);
            str.Append(DateTime.Now.ToString(format));
            str.Append(pCode);
            str.Append(type);
            // The upper bound is exclusive, so the suffix is 1000 to 9998 and always four digits.
            str.Append(ran.Next(1000, 9999));
            return str.ToString();
        }
    }
}
