/*
 * Holds a day string and a month string as a data contract; it does not derive from EntityBase and
 * has no serialization methods of its own.
 */
using System.Runtime.Serialization;
using FenneTec.QuateRix;

namespace FenneTec.QuateRix
{
    [DataContract]
    public class ChargeHoliday
    {
        /// <summary>
        /// 星期几
        /// </summary>
        [DataMember]
        public string Day { set; get; }

        /// <summary>
        /// 月份数组
        /// </summary>
        [DataMember]
        public string Month { set; get; }
    }
}
