/*
 * Records an operator taking over a shift, with the handover time, name and staff number, and
 * converts that record to and from a string via JsonHelper.
 */
using System;
using System.Runtime.Serialization;

namespace FenneTec.QuateRix 
{
    /// <summary>
    /// 操作员接班
    /// </summary>
    [Serializable]
    [DataContract]
    public class comOperatorOnduty : EntityBase
    {
        /// <summary>
        /// 当前登录操作员接班时间
        /// </summary>
        [DataMember]
        public comUtcTime ondutyTime { get; set; }

        /// <summary>
        /// 接班操作员姓名
        /// </summary>
        [DataMember]
        public string operatorName { get; set; }

        /// <summary>
        /// 接班操作员工号
        /// </summary>
        [DataMember]
        public string operatorNo { get; set; }
        public override void SerializationToBinary(out string outBuffer)
        {
            // Returns the text that JsonHelper.Encode gives for this record.
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }
        public override void UnSerialization(ref string inBuffer)
        {
            // Only a non-empty buffer is decoded; ondutyTime, operatorName and operatorNo are then
            // all taken from the decoded copy together.
            if (inBuffer != "")
            {
                comOperatorOnduty o = NewG3.Framework.Helper.JsonHelper.Decode<comOperatorOnduty>(inBuffer);
                this.ondutyTime = o.ondutyTime;
                this.operatorName = o.operatorName;
                this.operatorNo = o.operatorNo;
            }
        }
    }
}
