/*
 * Describes one information item to publish to a device, covering its content or file, validity
 * dates, looping, playback periods and weekly schedule, and converts it to and from a string
 * through JsonHelper. UnSerialization decodes the text into a temporary comInfoPublish and assigns
 * all fourteen of its properties onto this instance, so every field is overwritten in one pass.
 * Reference-typed members such as the periods array end up pointing at the decoded object's
 * instances.
 */
namespace FenneTec.QuateRix 
{
    /// <summary>
    /// 信息发布对象
    /// </summary>
    [System.Serializable]
    [System.Runtime.Serialization.DataContract]
    public class comInfoPublish : EntityBase
    {
        /// <summary>
        /// 设备ＩＤ
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public uint deviceId { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public comUtcTime endDate { get; set; }

        /// <summary>
        /// 上传时，为本地文件路径；下载时，为服务器上路径
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string filePath { get; set; }

        /// <summary>
        /// 标题或内容
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string infoContent { get; set; }

        /// <summary>
        /// 信息ＩＤ
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string infoId { get; set; }

        /// <summary>
        /// 信息模式(0:指定监视开始播放)
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int infoMode { get; set; }

        /// <summary>
        /// 信息类型
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int infoType { get; set; }

        /// <summary>
        /// 循环次数
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int loopCount { get; set; }

        /// <summary>
        /// 循环起始时间
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string loopStartTime { get; set; }

        /// <summary>
        /// 信息发布时间段
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public comMinutePeriod[] periods { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public comUtcTime startDate { get; set; }

        /// <summary>
        /// 设备类型
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int to { get; set; }

        /// <summary>
        /// 一周内星期一到星期日的时间段 0表示时间段内不播放信息  1表示时间段内播放信息
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public FenneTec.QuateRix.comWeekInfo weeks { get; set; }
        /// <summary>
        /// interval has no documented unit; this class only stores it and carries it through
        /// UnSerialization like the other ints.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int interval { get; set; }
        public override void SerializationToBinary(out string outBuffer)
        {
            // The whole instance, including the periods array and the weeks and date members, is
            // handed to JsonHelper.Encode, and its text comes back in outBuffer.
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }
        public override void UnSerialization(ref string inBuffer)
        {
            // An empty buffer is a no-op; null is not equal to "" and still reaches Decode.
            if (inBuffer != "")
            {
                comInfoPublish o = NewG3.Framework.Helper.JsonHelper.Decode<comInfoPublish>(inBuffer);
                this.deviceId = o.deviceId;
                this.endDate = o.endDate;
                this.startDate = o.startDate;
                this.filePath = o.filePath;
                this.infoContent = o.infoContent;
                this.infoId = o.infoId;
                this.infoMode = o.infoMode;
                this.infoType = o.infoType;
                this.loopCount = o.loopCount;
                this.loopStartTime = o.loopStartTime;
                // Whichever way this check goes, the assignment below makes periods refer to the
                // decoded object's own array, so a null periods in the decoded object leaves this
                // one null too.
                if (this.periods == null && o.periods != null)
                {
                    this.periods = new comMinutePeriod[o.periods.Length];
                }
                this.periods = o.periods;
                this.to = o.to;
                this.weeks = o.weeks;
                this.interval = o.interval;
            }
        }
    }
}
