/*
 * Names one operation on a published information item for a given device and moves those three
 * values to and from a string through JsonHelper. UnSerialization copies them from a temporary
 * decoded instance onto this one.
 */
using System.Runtime.Serialization;

namespace FenneTec.QuateRix 
{
    /// <summary>
    /// 信息下发操作对象
    /// </summary>
    [System.Serializable]
    [System.Runtime.Serialization.DataContract]
    public class comInfoOperate : EntityBase
    {
        /// <summary>
        /// 设备ＩＤ
        /// </summary>
        [DataMember]
        public uint deviceId { get; set; }

        /// <summary>
        /// 信息ＩＤ
        /// </summary>
        [DataMember]
        public string infoId { get; set; }

        /// <summary>
        /// 操作类型
        /// </summary>
        [DataMember]
        public int operateType { get; set; }
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }
        public override void UnSerialization(ref string inBuffer)
        {
            // Only a non-empty buffer is decoded; "" leaves deviceId, infoId and operateType
            // unchanged.
            if (inBuffer != "")
            {
                comInfoOperate o = NewG3.Framework.Helper.JsonHelper.Decode<comInfoOperate>(inBuffer);
                this.deviceId = o.deviceId;
                this.infoId = o.infoId;
                this.operateType = o.operateType;
            }
        }
    }
}
