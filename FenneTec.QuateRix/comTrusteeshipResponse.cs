/*
 * Holds the answer to a dual-host request: operator name and code, a comUtcTime for when the
 * result was produced, and a result string. All of it moves to and from a string through
 * JsonHelper.
 */
using System;
using System.Runtime.Serialization;
using NewG3.Framework.Helper;

namespace FenneTec.QuateRix
{
    /// <summary>
    /// 双机主备请求应答
    /// </summary>
    [DataContract]
    [System.Serializable]
    public class comTrusteeshipResponse : EntityBase
    {
        /// <summary>
        /// 操作人姓名
        /// </summary>
        [DataMember]
        public string operName { get; set; }
        /// <summary>
        /// 操作人编码 
        /// </summary>
        [DataMember]
        public string operNo { get; set; }
        /// <summary>
        /// 操作结果时间
        /// </summary>
        [DataMember]
        public comUtcTime operTime { get; set; }
        /// <summary>
        /// 操作结果
        /// </summary>
        [DataMember]
        public string result { get; set; }
        
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = JsonHelper.Encode(this);
        }

        public override void UnSerialization(ref string inBuffer)
        {
            // Empty input keeps the previous response.
            if (inBuffer != "")
            {
                comTrusteeshipResponse tmp = JsonHelper.Decode<comTrusteeshipResponse>(inBuffer);
                this.result = tmp.result;
                this.operName = tmp.operName;
                this.operNo = tmp.operNo;
                // operTime is taken by reference from the decoded temporary rather than rebuilt.
                this.operTime = tmp.operTime;
            }
        }
    }
   
}
