/*
 * Reports one device alarm as a type, a device ID and a description, and moves these to and from a
 * string through JsonHelper.
 */
using System.Runtime.Serialization;

namespace FenneTec.QuateRix 
{
    /// <summary>
    /// 设备报警对象
    /// </summary>
    [System.Serializable]
    [System.Runtime.Serialization.DataContract]
    public class comMaintainWarning : FenneTec.QuateRix.EntityBase
    {
        /// <summary>
        /// 报警描述
        /// </summary>
        [DataMember]
        public string description { get; set; }

        /// <summary>
        /// 设备ID
        /// </summary>
        [DataMember]
        public uint deviceId { get; set; }

        /// <summary>
        /// 报警类型
        /// </summary>
        [DataMember]
        public FenneTec.QuateRix.enmMaintainWarningType type { get; set; }
        public override void SerializationToBinary(out string outBuffer)
        {
            // Passes this instance to JsonHelper.Encode and returns the resulting text through
            // outBuffer.
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }
        public override void UnSerialization(ref string inBuffer)
        {
            // Nothing is decoded for an empty buffer, so the previous type, description and
            // deviceId remain.
            if (inBuffer != "")
            {
                comMaintainWarning o = NewG3.Framework.Helper.JsonHelper.Decode<comMaintainWarning>(inBuffer);
                this.type = o.type;
                this.description = o.description;
                this.deviceId = o.deviceId;
            }
        }
    }
}
