/*
 * Carries one dual-host business item: a business type string, an extra data string, and the IP
 * and code of the host. It converts the item to and from a string with JsonHelper.
 */
using System;
using System.Runtime.Serialization;
using NewG3.Framework.Helper;


namespace FenneTec.QuateRix
{
    /// <summary>
    /// 双击业务结构,双机主备业务
    /// </summary>
    [DataContract]
    [System.Serializable]
    public class comTrusteeshipBizParam: EntityBase
    {
        /// <summary>
        /// 支持的双机业务类型
        /// </summary>
        [DataMember]
        public string businessType { get; set; }

        /// <summary>
        /// 业务额外数据
        /// </summary>
        [DataMember]
        public string data { get; set; }
       
        /// <summary>
        /// 主机 IP
        /// </summary>
        [DataMember]
        public string trusteeIP { get; set; }

        /// <summary>
        /// 主机编码
        /// </summary>
        [DataMember]
        public string trusteeNo { get; set; }

        /// <summary>
        /// The object is encoded as a whole, and the string is returned through outBuffer.
        /// </summary>
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = JsonHelper.Encode(this);
        }

        public override void UnSerialization(ref string inBuffer)
        {
            // Empty input leaves all four properties unchanged. Any other string is decoded into a
            // temporary, and its values then overwrite these.
            if (inBuffer != "")
            {
                comTrusteeshipBizParam tmp = JsonHelper.Decode<comTrusteeshipBizParam>(inBuffer);
                this.businessType = tmp.businessType;
                this.data = tmp.data;
               
                // The host IP and code are copied as strings; nothing here checks the IP's format.
                this.trusteeIP = tmp.trusteeIP;
                this.trusteeNo = tmp.trusteeNo;
            }
        }
    }
}
