/*
 * Shape of a device event record, carried as JSON through JsonHelper: credential number and type,
 * device id, event time, event type and record id. Decoding parses into a temporary instance and
 * copies all six properties onto this object. An exact empty buffer leaves them unchanged.
 */
using NewG3.Framework.Helper;
using System.Runtime.Serialization;

namespace FenneTec.QuateRix
{
    /// <summary>
    /// UnSerialization decodes as comRecordBase and copies only these six values. A derived type
    /// that relies on it must copy its own extra properties itself.
    /// </summary>
    [DataContract]
    public class comRecordBase : EntityBase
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
            if (!string.Equals("", inBuffer))
            {
                comRecordBase aobj = JsonHelper.Decode<comRecordBase>(inBuffer);
                this.credentialNo = aobj.credentialNo;
                this.credentialType = aobj.credentialType;
                this.deviceId = aobj.deviceId;
                // eventTime is a comUtcTime taken over as the decoded object holds it, with no
                // time-zone handling here.
                this.eventTime = aobj.eventTime;
                this.eventType = aobj.eventType;
                this.recordId = aobj.recordId;
            }
        }


        /// <summary>
        ///证件号
        /// </summary>
        [DataMember]
        public string credentialNo
        {
            get;
            set;
        }

        /// <summary>
        /// 证件类型
        /// </summary>
        [DataMember]
        public int credentialType
        {
            get;
            set;
        }

        /// <summary>
        /// 说话分机编号、设备编号
        /// </summary>
        [DataMember]
        public uint deviceId
        {
            get;
            set;
        }

        /// <summary>
        /// 事件时间
        /// </summary>
        [DataMember]
        public comUtcTime eventTime
        {
            get;
            set;
        }

        /// <summary>
        /// 事件类型
        /// </summary>
        [DataMember]
        public int eventType
        {
            get;
            set;
        }

        /// <summary>
        /// 编号
        /// </summary>
        [DataMember]
        public int recordId
        {
            get;
            set;
        }
    }
}
