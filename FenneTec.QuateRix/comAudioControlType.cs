/*
 * Wraps a single enmAudioControlType value so it can be sent as a JsonHelper-encoded string and
 * restored onto an existing instance.
 */
using System;
using System.Runtime.Serialization;
using FenneTec.QuateRix;
using NewG3.Framework.Helper;

namespace FenneTec.QuateRix
{
    [Serializable]
    [DataContract]
    public class comAudioControlType : EntityBase
    {
        /// <summary>
        /// 中控端设置音频控制信号
        /// </summary>
        [DataMember]
        public enmAudioControlType type { set; get; }

        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = JsonHelper.Encode<comAudioControlType>(this);
        }
        public override void UnSerialization(ref string inBuffer)
        {
            // An empty buffer keeps the current type; otherwise the decoded enum value replaces it
            // without any range check here.
            if (inBuffer != "")
            {
                comAudioControlType tmpData = JsonHelper.Decode<comAudioControlType>(inBuffer);

                this.type = tmpData.type;
            }
        }
    }
}
