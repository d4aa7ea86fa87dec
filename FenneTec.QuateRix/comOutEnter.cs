/*
 * Names one entrance or exit by its numeric ID and name and converts the pair to and from a string
 * through JsonHelper.
 */
namespace FenneTec.QuateRix 
{
    /// <summary>
    /// 出入口对象
    /// </summary>
    [System.Serializable]
    [System.Runtime.Serialization.DataContract]
    public class comOutEnter:FenneTec.QuateRix.EntityBase
    {
        /// <summary>
        /// 出入口名称
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string name { get; set; }

        /// <summary>
        /// 出入口编号
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public uint outEnterId { get; set; }
        public override void SerializationToBinary(out string outBuffer)
        {
            // Returns the text that JsonHelper.Encode produces for this pair.
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }
        public override void UnSerialization(ref string inBuffer)
        {
            // Empty input is ignored; otherwise name and outEnterId are replaced from the decoded
            // instance.
            if (inBuffer!="")
            {
                comOutEnter o = NewG3.Framework.Helper.JsonHelper.Decode<comOutEnter>(inBuffer);
                this.name = o.name;
                this.outEnterId = o.outEnterId;
            }
        }
    }
}
