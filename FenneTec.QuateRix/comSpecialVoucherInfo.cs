/*
 * Holds a person's credential and sends it as JSON through JsonHelper: its credential string, int
 * number, credential type and state, plus the person's no. Decoding copies all five properties
 * from a temporary decoded instance.
 */
using NewG3.Framework.Helper;
using System.Runtime.Serialization;
using System;

namespace FenneTec.QuateRix
{
    [Serializable]
    [DataContract]
    public class comSpecialVoucherInfo : EntityBase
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
            // Uses != "" rather than string.Equals, with the same effect: only the exact empty
            // string is skipped, and a null buffer still reaches Decode.
            if (inBuffer != "")
            {
                comSpecialVoucherInfo aobj = JsonHelper.Decode<comSpecialVoucherInfo>(inBuffer);
                this.personNo = aobj.personNo;
                this.credentialNo = aobj.credentialNo;
                this.credentialType = aobj.credentialType;
                // credential is taken as a plain string whatever credentialType says; this method
                // does no conversion for the different types.
                this.credential = aobj.credential;
                this.status = aobj.status;
            }
        }
        /// <summary>
		/// 秘钥
		/// </summary>
		[DataMember]
        public string credential { get; set; }

        /// <summary>
		/// 编号
		/// </summary>
		[DataMember]
        public int credentialNo { get; set; }

        /// <summary>
		/// 类型, 0 表示蓝牙adv, 1 表示二维码字符串, 2表示二维码图片
		/// </summary>
		[DataMember]
        public enmCredentialType credentialType { get; set; }

        /// <summary>
		/// 人的编号
		/// </summary>
		[DataMember]
        public string personNo { get; set; }

        /// <summary>
		/// 状态
		/// </summary>
		[DataMember]
        public enmCredentialState status { get; set; }
    }
}
