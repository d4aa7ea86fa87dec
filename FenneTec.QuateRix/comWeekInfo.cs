/*
 * Stores seven boolean day flags, day0 to day6, used as the week pattern of
 * comVistorAppointmentInfo. It converts them to and from a string through JsonHelper.
 */
using NewG3.Framework.Helper;
using System.Runtime.Serialization;

namespace FenneTec.QuateRix
{
    /// <summary> 一周信息
    /// </summary>
    public class comWeekInfo : EntityBase
    {
        /// <summary>
        /// Days are numbered 0 to 6. Which weekday each number stands for is left to the code that
        /// reads these flags.
        /// </summary>
        [DataMember]
        public bool day0 { get; set; }

        [DataMember]
        public bool day1 { get; set; }

        [DataMember]
        public bool day2 { get; set; }

        [DataMember]
        public bool day3 { get; set; }

        [DataMember]
        public bool day4 { get; set; }

        [DataMember]
        public bool day5 { get; set; }

        [DataMember]
        public bool day6 { get; set; }

        #region IXmlNode 成员

        /// <summary>
        /// 设置静态对象序列化与反序列化
        /// </summary>
        /// <param name=" outBuffer "></param>
        public override void SerializationToBinary(out string outBuffer)
        {
            // All seven flags are encoded into a single string.
            outBuffer = JsonHelper.Encode(this);
        }

        /// <summary>
        /// 反序列化静态对应
        /// </summary>
        /// <param name=" inBuffer "></param>
        public override void UnSerialization(ref string inBuffer)
        {
            // An empty buffer leaves all seven flags unchanged. Otherwise each flag is overwritten
            // by the decoded value, so a day set to true before can come back false.
            if (inBuffer != "")
            {
                comWeekInfo tmp = JsonHelper.Decode<comWeekInfo>(inBuffer);
                this.day0 = tmp.day0;
                this.day1 = tmp.day1;
                this.day2 = tmp.day2;
                this.day3 = tmp.day3;
                this.day4 = tmp.day4;
                this.day5 = tmp.day5;
                this.day6 = tmp.day6;
            }
        }

        #endregion IXmlNode 成员
    }
}
