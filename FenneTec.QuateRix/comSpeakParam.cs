/*
 * Configures speech for an extension: its id, server address and type, two target addresses, a
 * video type and two time periods. It moves as JSON through JsonHelper. It is decoded by copying
 * eight properties from a temporary decoded instance.
 */
using NewG3.Framework.Helper;
using System.Runtime.Serialization;
using System;

namespace FenneTec.QuateRix
{
    [Serializable]
    [DataContract]
    public class comSpeakParam : EntityBase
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
            // Unlike the other decoders in this namespace, this one has no empty-buffer guard. It
            // always calls Decode and then overwrites all eight properties from the result.
            comSpeakParam aobj = JsonHelper.Decode<comSpeakParam>(inBuffer);
            this.period1 = aobj.period1;
            this.period2 = aobj.period2;
            this.speakId = aobj.speakId;
            this.speakTo1 = aobj.speakTo1;
            this.speakTo2 = aobj.speakTo2;
            // Server and target addresses are plain strings; nothing here parses or validates them
            // as IPs.
            this.speakServer = aobj.speakServer;
            this.speakServerType = aobj.speakServerType;
            this.speakVideoType = aobj.speakVideoType;
        }

        /// <summary>
        /// 时段1
        /// </summary>
        [DataMember]
        public comMinutePeriod period1
        {
            get;
            set;
        }

        /// <summary>
        /// 时段2
        /// </summary>
        [DataMember]
        public comMinutePeriod period2
        {
            get;
            set;
        }

        /// <summary>
        /// 说话分机编码
        /// </summary>
        [DataMember]
        public string speakId
        {
            get;
            set;
        }

        /// <summary>
        /// 说话服务器IP
        /// </summary>
        [DataMember]
        public string speakServer
        {
            get;
            set;
        }

        /// <summary>
        /// 被说话机IP
        /// </summary>
        [DataMember]
        public string speakTo1
        {
            get;
            set;
        }

        /// <summary>
        /// 被说话机IP
        /// </summary>
        [DataMember]
        public string speakTo2
        {
            get;
            set;
        }

        /// <summary>
        /// 服务器类型
        /// </summary>
        [DataMember]
        public int speakServerType
        {
            // speakServerType and speakVideoType are bare ints with no enum or range check.
            get;
            set;
        }

        /// <summary>
        /// 视频类型
        /// </summary>
        [DataMember]
        public int speakVideoType
        {
            get;
            set;
        }
    }
}
