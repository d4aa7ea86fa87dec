/*
 * Pairs a person's no with an int credentialNo and round-trips the pair as JSON through
 * JsonHelper. Decoding copies both values from a temporary decoded instance, and an exact empty
 * buffer leaves both unchanged.
 */
using NewG3.Framework.Helper;
using System.Runtime.Serialization;

namespace FenneTec.QuateRix
{
    public class comPersonSpecialVoucherInfo : EntityBase
    {
        /// <summary>
        /// 通讯对象序列化
        /// </summary>
        /// <param name="outBuffer"></param>
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = JsonHelper.Encode(this);
        }

        /// <summary>
        /// 对象反序列化
        /// </summary>
        /// <param name="inBuffer"></param>
        public override void UnSerialization(ref string inBuffer)
        {
            if (!string.Equals("", inBuffer))
            {
                comPersonSpecialVoucherInfo aobj = JsonHelper.Decode<comPersonSpecialVoucherInfo>(inBuffer);
                // Both properties are copied here, so a property added to this class needs its own
                // copy line.
                this.personNo = aobj.personNo;
                this.credentialNo = aobj.credentialNo;
            }
        }

        /// <summary>
		/// 编号
		/// </summary>
		[DataMember]
        public int credentialNo
        {
            get;
            set;
        }

        /// <summary>
		/// 人的编号
		/// </summary>
		[DataMember]
        public string personNo
        {
            get;
            set;
        }
    }
}
