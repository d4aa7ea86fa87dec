/*
 * Describes a request to hand business over from one host to another. It holds the IPs of both
 * sides, the host code, the operator's name and number, and a reason. Like the other entities, it
 * encodes itself whole through JsonHelper and refills itself from a decoded temporary, copying all
 * six properties.
 */
using System;
using System.Runtime.Serialization;
using NewG3.Framework.Helper;

namespace FenneTec.QuateRix
{
    /// <summary>
    /// 委托请求
    /// </summary>
    [DataContract]
    [System.Serializable]
    public class comTrusteeshipRequst:EntityBase
    {
        /// <summary>
        /// 被委托人
        /// </summary>
        [DataMember]
        public string beTrusteeIP { get; set; }
        /// <summary>
        /// 操作人姓名
        /// </summary>
        [DataMember]
        public string operName { get; set; }
        /// <summary>
        /// 操作人编号
        /// </summary>
        [DataMember]
        public string operNo { get; set; }

        /// <summary>
        /// 委托业务原因
        /// </summary>
        [DataMember]
        public string reason { get; set; }
       
        /// <summary>
        /// 委托人
        /// </summary>
        [DataMember]
        public string trusteeIP { get; set; }
        

        /// <summary>
        /// 主机编码
        /// </summary>
        [DataMember]
        public string trusteeNo { get; set; }



        /// <summary>
        /// Produces the string form of the request in one call. No property is checked or left out
        /// first, so null fields are passed to Encode as they are.
        /// </summary>
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = JsonHelper.Encode(this);
        }

        public override void UnSerialization(ref string inBuffer)
        {
            // An empty buffer is treated as no data and changes nothing.
            if (inBuffer != "")
            {
                comTrusteeshipRequst tmp = JsonHelper.Decode<comTrusteeshipRequst>(inBuffer);
                this.beTrusteeIP = tmp.beTrusteeIP;
                this.operName = tmp.operName;
                this.operNo = tmp.operNo;
                this.reason = tmp.reason;
                // Both IP fields are plain strings copied as decoded, so the two sides are not
                // compared or validated here.
                this.trusteeIP = tmp.trusteeIP;
                this.trusteeNo = tmp.trusteeNo;
            }
        }
    }
}
