/*
 * Records one manual notification that an operator sent to an information device, covering who
 * sent it, when, the content and the picture file, and converts it to and from a string via
 * JsonHelper. UnSerialization decodes into a temporary instance and then copies its eight
 * properties onto this one, field by field.
 */
using System.Runtime.Serialization;

namespace FenneTec.QuateRix 
{
    /// <summary>
    /// 人工信息通知记录
    /// </summary>
    [System.Serializable]
    [System.Runtime.Serialization.DataContract]
    public class comManualInfoRecord : EntityBase
    {
        /// <summary>
        /// 通知的信息
        /// </summary>
        [DataMember]
        public string content { get; set; }

        /// <summary>
        /// 信息设备ID
        /// </summary>
        [DataMember]
        public uint deviceId { get; set; }

        /// <summary>
        /// 操作员姓名
        /// </summary>
        [DataMember]
        public string operateName { get; set; }

        /// <summary>
        /// 操作员的工号
        /// </summary>
        [DataMember]
        public string operateNo { get; set; }

        /// <summary>
        /// 上传的图片格式为"YYYYMMDD_HH24MISS_模块id_序列号_监视点id_错误类型.jpg".
        /// </summary>
        [DataMember]
        public string pictureFile { get; set; }

        /// <summary>
        /// 记录ID
        /// </summary>
        [DataMember]
        public string recordId { get; set; }

        /// <summary>
        /// 通知时间
        /// </summary>
        [DataMember]
        public comUtcTime time { get; set; }

        /// <summary>
        /// 信息发布设备类型
        /// </summary>
        [DataMember]
        public FenneTec.enmInfoType type { get; set; }
        public override void SerializationToBinary(out string outBuffer)
        {
            // Encodes this whole record with JsonHelper.Encode and returns the text through
            // outBuffer.
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }
        public override void UnSerialization(ref string inBuffer)
        {
            // An empty buffer leaves the record untouched; null is not equal to "" and goes on to
            // Decode.
            if (inBuffer != "")
            {
                comManualInfoRecord o = NewG3.Framework.Helper.JsonHelper.Decode<comManualInfoRecord>(inBuffer);
                this.recordId = o.recordId;
                this.operateNo = o.operateNo;
                this.operateName = o.operateName;
                this.time = o.time;
                this.content = o.content;
                this.type = o.type;
                this.deviceId = o.deviceId;
                // pictureFile is copied as plain text; nothing here checks it against the naming
                // pattern given on the property.
                this.pictureFile = o.pictureFile;
            }
        }
    }
}
