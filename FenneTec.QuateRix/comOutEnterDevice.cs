/*
 * Links one device ID to an entrance or exit number and converts the link to and from a string via
 * JsonHelper.
 */
namespace FenneTec.QuateRix 
{
    /// <summary>
    /// 出入口设备
    /// </summary>
    [System.Serializable]
    [System.Runtime.Serialization.DataContract]
    public class comOutEnterDevice : EntityBase
    {
        /// <summary>
        /// 设备ID
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public uint deviceId { get; set; }

        /// <summary>
        /// 出入口编号
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int outEnterId { get; set; }
        public override void SerializationToBinary(out string outBuffer)
        {
            // The link is handed to JsonHelper.Encode, and its text is returned through outBuffer.
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }
        public override void UnSerialization(ref string inBuffer)
        {
            // An empty buffer leaves both IDs unchanged; a non-empty one replaces both from the
            // decoded copy.
            if (inBuffer!="")
            {
                comOutEnterDevice o = NewG3.Framework.Helper.JsonHelper.Decode<comOutEnterDevice>(inBuffer);
                this.deviceId = o.deviceId;
                this.outEnterId = o.outEnterId;
            }
        }
    }
}
