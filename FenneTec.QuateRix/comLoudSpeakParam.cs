/*
 * Holds the settings for two intercom talk channels, each with a hardware ID, an audio port and an
 * allowed talk period, and converts them to and from a string via JsonHelper. UnSerialization
 * decodes into a temporary object and copies all six properties onto this one.
 */
using System.Runtime.Serialization;

namespace FenneTec.QuateRix 
{
    /// <summary>
    /// 视频对讲参数信息
    /// </summary>
    [System.Serializable]
    [System.Runtime.Serialization.DataContract]
    public class comLoudSpeakParam:FenneTec.QuateRix.EntityBase
    {
        /// <summary>
        /// 可讲话时间段1
        /// </summary>
        [DataMember]
        public comMinutePeriod period1 { get; set; }

        /// <summary>
        /// 可讲话时间段2
        /// </summary>
        [DataMember]
        public comMinutePeriod period2 { get; set; }

        /// <summary>
        /// 设备的硬件ID
        /// </summary>
        [DataMember]
        public string talkId1 { get; set; }

        /// <summary>
        /// 设备的硬件ID
        /// </summary>
        [DataMember]
        public string talkId2 { get; set; }

        /// <summary>
        /// 音频的端口号
        /// </summary>
        [DataMember]
        public int talkPort1 { get; set; }

        /// <summary>
        /// 音频的端口号
        /// </summary>
        [DataMember]
        public int talkPort2 { get; set; }
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }
        public override void UnSerialization(ref string inBuffer)
        {
            // Empty input is ignored and the current values are kept; a null buffer is not caught
            // here and goes on to Decode.
            if (inBuffer != "")
            {
                comLoudSpeakParam o = NewG3.Framework.Helper.JsonHelper.Decode<comLoudSpeakParam>(inBuffer);
                // period1 and period2 are comMinutePeriod objects assigned by reference, so this
                // instance takes over the decoded objects instead of updating its existing ones.
                this.period1 = o.period1;
                this.period2 = o.period2;
                this.talkId1 = o.talkId1;
                this.talkId2 = o.talkId2;
                this.talkPort1 = o.talkPort1;
                this.talkPort2 = o.talkPort2;
            }
        }
    }
}
