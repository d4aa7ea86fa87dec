/*
 * Carries a temporary-card charge standard as plain strings: card type, a parameter string, fee
 * name and number, and a JavaScript text. JsonHelper turns it into a string and back.
 * UnSerialization decodes into a temporary and copies all five properties onto the current
 * instance.
 */
using NewG3.Framework.Helper;
using System.Runtime.Serialization;

namespace FenneTec.QuateRix
{
    /// <summary>
    /// 临时卡费用计算标准
    /// </summary>
    [DataContract]
    public class JsTempCardChargeStandard : EntityBase
    {
        /// <summary>
        /// 卡类型
        /// </summary>
        [DataMember]
        public string CardType { get; set; }

        /// <summary>
        /// 计费参数
        /// </summary>
        [DataMember]
        public string Para { get; set; }

        /// <summary>
        /// 费用名称
        /// </summary>
        [DataMember]
        public string FeeName { get; set; }

        /// <summary>
        /// 费用编码
        /// </summary>
        [DataMember]
        public string FeeNO { get; set; }

        /// <summary>
        /// Script text is kept as a plain string, and nothing in this class runs it or checks it.
        /// </summary>
        [DataMember]
        public string JavaScript { get; set; }

        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = JsonHelper.Encode(this);
        }

        public override void UnSerialization(ref string inBuffer)
        {
            // Only the exact empty string skips decoding. Anything else, null included, is passed
            // to Decode.
            if (inBuffer != "")
            {
                JsTempCardChargeStandard tmp = JsonHelper.Decode<JsTempCardChargeStandard>(inBuffer);
                this.CardType = tmp.CardType;
                this.Para = tmp.Para;
                this.FeeName = tmp.FeeName;
                this.FeeNO = tmp.FeeNO;
                this.JavaScript = tmp.JavaScript;
            }
        }
    }
}
