/*
 * Binds one person number to one physical card number and converts the pair to and from a string
 * via JsonHelper; UnSerialization copies both from a temporarily decoded instance.
 */
using System.Runtime.Serialization;

namespace FenneTec.QuateRix 
{
    /// <summary>
    /// 人员绑定的卡号
    /// </summary>
    [System.Serializable]
    [System.Runtime.Serialization.DataContract]
    public class comPersonCardInfo:EntityBase
    {
        /// <summary>
        /// 人员编号
        /// </summary>
        [DataMember]
        public string personNo { get; set; }

        /// <summary>
        /// 卡片号码
        /// </summary>
        [DataMember]
        public string physicalCardNo { get; set; }
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }
        public override void UnSerialization(ref string inBuffer)
        {
            // With an empty buffer both numbers stay as they were; otherwise both are replaced
            // together.
            if (inBuffer != "")
            {
                comPersonCardInfo o = NewG3.Framework.Helper.JsonHelper.Decode<comPersonCardInfo>(inBuffer);
                this.personNo = o.personNo;
                this.physicalCardNo = o.physicalCardNo;
            }
        }
    }
}
