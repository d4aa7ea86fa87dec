/*
 * Reports one device's upgrade. It holds the device id, the old version as a string and the new
 * one as a comCustomerVersion, the reason, status and strategy codes, and the download start,
 * download end and upgrade times. It moves to and from a string through JsonHelper.
 * UnSerialization decodes into a temporary and copies all nine properties. oldVersion is a string
 * while newVersion is a structured object, so comparing them needs a conversion on one side.
 */
using NewG3.Framework.Helper;
using System.Runtime.Serialization;

namespace FenneTec.QuateRix
{
    /// <summary> 设备升级情况
    /// </summary>
    [DataContract]
    [System.Serializable]
    public class comVersionUpdateInfo : EntityBase
    {
        /// <summary>
        ///设备标识码
        /// </summary>
        [DataMember]
        public uint deviceId { get; set; }

        /// <summary>
        ///下载完成时间
        /// </summary>
        [DataMember]
        public comUtcTime downloadEndTime { get; set; }

        /// <summary>
        ///开始下载时间
        /// </summary>
        [DataMember]
        public comUtcTime downloadStartTime { get; set; }

        /// <summary>
        ///新版本
        /// </summary>
        [DataMember]
        public comCustomerVersion newVersion { get; set; }

        /// <summary>
        ///旧版本
        /// </summary>
        [DataMember]
        public string oldVersion { get; set; }

        /// <summary>
        ///升级原因
        /// </summary>
        [DataMember]
        public string reason { get; set; }

        /// <summary>
        ///0：未升级、1：升级中、2：升级成功、3：升级失败
        /// </summary>
        [DataMember]
        public int status { get; set; }

        /// <summary>
        ///升级方式
        /// </summary>
        [DataMember]
        public int strategy { get; set; }

        /// <summary>
        ///升级时间
        /// </summary>
        [DataMember]
        public comUtcTime upgradeTime { get; set; }

        /// <summary>
        /// 设置静态对象序列化与反序列化
        /// </summary>
        /// <param name=" outBuffer "></param>
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = JsonHelper.Encode(this);
        }

        /// <summary>
        /// 反序列化静态对应
        /// </summary>
        /// <param name="inBuffer"> </param>
        public override void UnSerialization(ref string inBuffer)
        {
            // Empty input keeps the previous report. Status and times are not checked against each
            // other, so a decoded status 2 with no download end time is accepted.
            if (inBuffer != "")
            {
                comVersionUpdateInfo tmp = JsonHelper.Decode<comVersionUpdateInfo>(inBuffer);
                this.deviceId = tmp.deviceId;
                // newVersion and the three comUtcTime values are taken by reference from the
                // decoded temporary.
                this.newVersion = tmp.newVersion;
                this.oldVersion = tmp.oldVersion;
                this.reason = tmp.reason;
                this.upgradeTime = tmp.upgradeTime;
                this.status = tmp.status;
                this.strategy = tmp.strategy;
                this.downloadEndTime = tmp.downloadEndTime;
                // The nine assignments are independent, so their order here has no effect on the
                // result.
                this.downloadStartTime = tmp.downloadStartTime;
            }
        }
    }
}
