/*
 * Represents one time range as start and end strings at minute precision and converts it to and
 * from a string through JsonHelper. comInfoPublish, comLoudSpeakParam, comPeakTimeInfo and
 * comPeriod hold it for their periods.
 */
using System;

namespace FenneTec.QuateRix
{
    /// <summary>
    /// 时间段
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class comMinutePeriod : EntityBase
    {
        public comMinutePeriod()
        {
        }

        /// <summary>
        /// 分钟级的时间 时分 举例8:10
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string end { get; set; }

        /// <summary>
        /// 分钟级的时间 时分 举例8:10
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string start { get; set; }

        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }

        public override void UnSerialization(ref string inBuffer)
        {
            // Empty input keeps start and end unchanged; otherwise both strings are copied as they
            // are, without parsing or checking that start comes before end.
            if (inBuffer != "")
            {
                comMinutePeriod o = NewG3.Framework.Helper.JsonHelper.Decode<comMinutePeriod>(inBuffer);
                this.start = o.start;
                this.end = o.end;
            }
        }
    }
}
