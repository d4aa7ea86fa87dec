/*
 * Tells a card-reading device, identified by device and reader ID, to upload a file, and converts
 * that notice to and from a string through JsonHelper. Unlike most of these types it carries
 * DataContract without Serializable.
 */
using System.Runtime.Serialization;

namespace FenneTec.QuateRix 
{
    /// <summary>
    /// 需要读卡设备上传文件通知
    /// </summary>
    [DataContract]
    public class comNeedUpdateNotify : EntityBase
    {
        /// <summary>
        /// 设备ID
        /// </summary>
        [DataMember]
        public uint deviceId { get; set; }

        /// <summary>
        /// 上传时，为本地文件路径
        /// </summary>
        [DataMember]
        public string filePath { get; set; }

        /// <summary>
        /// 读卡器Id
        /// </summary>
        [DataMember]
        public int readerId { get; set; }
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }
        public override void UnSerialization(ref string inBuffer)
        {
            // An empty buffer is skipped; otherwise filePath, deviceId and readerId are taken from
            // the decoded copy.
            if (inBuffer != "")
            {
                comNeedUpdateNotify o = NewG3.Framework.Helper.JsonHelper.Decode<comNeedUpdateNotify>(inBuffer);
                this.filePath = o.filePath;
                this.deviceId = o.deviceId;
                this.readerId = o.readerId;
            }
        }
    }
}
