/*
 * Records one patrol event from a device: its numeric id, its name, an integer action time and an
 * integer record type, round-tripped through JsonHelper by copying decoded values onto the
 * existing instance.
 */
using System;
using System.Runtime.Serialization;
using FenneTec.QuateRix;
using NewG3.Framework.Helper;

namespace FenneTec.QuateRix
{
    /// <summary>
    /// 巡更通行事件
    /// </summary>
    [Serializable]
    [DataContract]
    public class comJsqEventInfo : EntityBase
    {
        #region 属性
        /// <summary>
        /// 设备号
        /// </summary>
        [DataMember]
        public UInt32 deviceId { get; set; }
        /// <summary>
        /// 设备名称
        /// </summary>
        [DataMember]
        public String deviceName { get; set; }
        /// <summary>
        /// 活动时间
        /// </summary>
        [DataMember]
        public int actionTime { get; set; }
        /// <summary>
        /// 记录类型
        /// </summary>
        [DataMember]
        public int recordType { get; set; }
        #endregion

        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = JsonHelper.Encode<comJsqEventInfo>(this);
        }

        public override void UnSerialization(ref string inBuffer)
        {
            // An empty buffer keeps every member; otherwise all four are replaced from one decoded
            // object.
            if (inBuffer != "")
            {
                comJsqEventInfo tmpData = JsonHelper.Decode<comJsqEventInfo>(inBuffer);

                this.deviceId = tmpData.deviceId;
                this.deviceName = tmpData.deviceName;
                // actionTime stays an int and is copied without conversion; nothing here turns it
                // into a date or time.
                this.actionTime = tmpData.actionTime;
                this.recordType = tmpData.recordType;
            }
        }
    }
}
