/*
 * Holds one operation log entry: which device and module were acted on, by which operator, when,
 * at what level and with what content. It also converts the entry to and from a string via
 * JsonHelper. UnSerialization reads the text into a temporary comOperateLog and copies all nine
 * properties across, so this instance keeps its identity while taking on the decoded values.
 */
using System;
using System.Runtime.Serialization;

namespace FenneTec.QuateRix
{
    /// <summary>
    /// 操作日志对象
    /// </summary>
    [Serializable]
    [DataContract]
    public class comOperateLog : EntityBase
    {
        /// <summary>
        /// 操作的设备ID
        /// </summary>
        [DataMember]
        public uint deviceId { get; set; }

        /// <summary>
        /// 操作的设备名称
        /// </summary>
        [DataMember]
        public string deviceName { get; set; }

        /// <summary>
        /// 事件记录时间，格式为YYYYMMDD_HH24MISS
        /// </summary>
        [DataMember]
        public comUtcTime eventTime { get; set; }

        /// <summary>
        /// 主键
        /// </summary>
        [DataMember]
        public string id { get; set; }

        /// <summary>
        /// 事件类容
        /// </summary>
        [DataMember]
        public string logContent { get; set; }

        /// <summary>
        /// 事件管理等级
        /// </summary>
        [DataMember]
        public int logLevel { get; set; }

        /// <summary>
        /// 模块类型描述 停车模块ParkModule 收费模块ElecModule
        /// </summary>
        [DataMember]
        public string module { get; set; }

        /// <summary>
        /// 用户姓名
        /// </summary>
        [DataMember]
        public string operateName { get; set; }

        /// <summary>
        /// 用户号
        /// </summary>
        [DataMember]
        public string operateNo { get; set; }

        public override void SerializationToBinary(out string outBuffer)
        {
            // JsonHelper.Encode receives the whole entry, and its returned text goes out through
            // outBuffer.
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }
        public override void UnSerialization(ref string inBuffer)
        {
            // The empty-string test puts the literal first but behaves the same as inBuffer != "":
            // only "" is skipped, and null still reaches Decode.
            if ("" != inBuffer)
            {
                comOperateLog o = NewG3.Framework.Helper.JsonHelper.Decode<comOperateLog>(inBuffer);
                this.deviceId = o.deviceId;
                this.deviceName = o.deviceName;
                this.eventTime = o.eventTime;
                this.id = o.id;
                this.logContent = o.logContent;
                // logLevel and module are copied without range or value checks, so any integer or
                // string in the decoded copy is accepted.
                this.logLevel = o.logLevel;
                this.module = o.module;
                this.operateName = o.operateName;
                this.operateNo = o.operateNo;
            }
        }
    }
}
