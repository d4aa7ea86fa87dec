/*
 * Combines a list of minute periods with weekday information and converts them to and from a
 * string through JsonHelper. The class has no DataContract attribute even though its properties
 * carry DataMember.
 */
namespace FenneTec.QuateRix 
{
    /// <summary>
    /// 自定义时间段信息
    /// </summary>
    public class comPeriod : EntityBase
    {
        /// <summary>
        /// 时间段
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public FenneTec.QuateRix.comMinutePeriod[] periodList { get; set; }

        /// <summary>
        /// 星期
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public FenneTec.QuateRix.comWeekInfo week { get; set; }
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }
        public override void UnSerialization(ref string inBuffer)
        {
            // Empty input is skipped.
            if (inBuffer != "")
            {
                comPeriod o = NewG3.Framework.Helper.JsonHelper.Decode<comPeriod>(inBuffer);
                this.week = o.week;
                // After the following assignment periodList is the decoded object's array itself;
                // a null there gives null here.
                if (this.periodList == null && o.periodList != null)
                {
                    this.periodList = new comMinutePeriod[o.periodList.Length];
                }
                this.periodList = o.periodList;
            }
        }
    }
}
