/*
 * Reports one storage device by id, name and type, with total and remaining capacity as ints,
 * carried as JSON through JsonHelper. Decoding copies all five properties from a temporary decoded
 * instance. An exact empty buffer leaves them unchanged.
 */
using NewG3.Framework.Helper;
using System.Runtime.Serialization;

namespace FenneTec.QuateRix
{
    [DataContract]
    public class comStorageDevice : EntityBase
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
                comStorageDevice aobj = JsonHelper.Decode<comStorageDevice>(inBuffer);
                this.deviceName = aobj.deviceName;
                this.deviceId = aobj.deviceId;
                // Capacities are copied as received. Nothing keeps capacityLeft at or below
                // capacityTotal or rejects negative values.
                this.capacityTotal = aobj.capacityTotal;
                this.capacityLeft = aobj.capacityLeft;
                // deviceType is a bare int; values outside the four documented codes pass through.
                this.deviceType = aobj.deviceType;
            }
        }

        /// <summary>
        /// 剩余容量MB
        /// </summary>
        [DataMember]
        public int capacityLeft {get;set;}

        /// <summary>
        /// 总容量MB
        /// </summary>
        [DataMember]
        public int capacityTotal { get; set; }

        /// <summary>
        /// 设备ID
        /// </summary>
        [DataMember]
        public uint deviceId { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [DataMember]
        public string deviceName { get; set; }

        /// <summary>
        /// 存储设备类型.  0表示硬盘， 1: usb, 2 sd卡, 3 未识别
        /// </summary>
        [DataMember]
        public int deviceType { get; set; }
    }
}
