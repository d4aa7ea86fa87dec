/*
 * Holds one monthly-card charge standard: a card type, a charging window split into hour and
 * minute strings, an integer fee, a status flag and a list of holiday entries. It turns itself
 * into a string and back through JsonHelper. SerializationToBinary encodes the whole object.
 * UnSerialization decodes a string into a temporary instance and copies its eight properties onto
 * this one, so a caller can refill an existing object in place.
 */
using System.Collections.Generic;
using NewG3.Framework.Helper;
using System.Runtime.Serialization;

namespace FenneTec.QuateRix
{
    /// <summary>
    /// 月卡 费用计算标准
    /// </summary>
    [DataContract]
    public class JsMonthCardChargeStandard : EntityBase
    {
        /// <summary>
        /// 收费起始时间
        /// </summary>
        [DataMember]
        public string BeginHour { get; set; }

        /// <summary>
        /// 收费起始时间
        /// </summary>
        [DataMember]
        public string BeginMinute { get; set; }

        /// <summary>
        /// 卡类型
        /// </summary>
        [DataMember]
        public string CardType { get; set; }

        /// <summary>
        /// 收费结束时间
        /// </summary>
        [DataMember]
        public string EndHour { get; set; }

        /// <summary>
        /// 收费结束时间
        /// </summary>
        [DataMember]
        public string EndMinute { get; set; }

        /// <summary>
        /// 费用
        /// </summary>
        [DataMember]
        public int Fee { get; set; }

        /// <summary>
        /// 节假日免费时间段
        /// </summary>
        [DataMember]
        public IList<ChargeHoliday> Holidays { get; set; }

        /// <summary>
        /// 状态：0--生效，1--不生效
        /// </summary>
        [DataMember]
        public int Status { get; set; }

        public override void SerializationToBinary(out string outBuffer)
        {
            // The whole object, holiday list included, is encoded in one call, and the resulting
            // string is handed back through outBuffer.
            outBuffer = JsonHelper.Encode(this);
        }

        public override void UnSerialization(ref string inBuffer)
        {
            // An empty buffer leaves every property as it was. A null buffer is not caught by this
            // check and goes on to Decode.
            if (inBuffer != "")
            {
                // Decoding goes into a separate instance first, so this object is only changed
                // once Decode has returned.
                JsMonthCardChargeStandard tmp = JsonHelper.Decode<JsMonthCardChargeStandard>(inBuffer);
                this.BeginHour = tmp.BeginHour;
                this.BeginMinute = tmp.BeginMinute;
                this.CardType = tmp.CardType;
                this.EndHour = tmp.EndHour;
                this.EndMinute = tmp.EndMinute;
                this.Fee = tmp.Fee;
                // The decoded holiday list is taken over by reference, not rebuilt element by
                // element.
                this.Holidays = tmp.Holidays;
                this.Status = tmp.Status;
            }
        }
    }
}
