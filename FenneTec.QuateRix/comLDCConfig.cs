/*
 * Holds a single lens distortion correction strength and converts it to and from a string via
 * JsonHelper; UnSerialization copies strength from a temporarily decoded instance.
 */
namespace FenneTec.QuateRix 
{
    /// <summary>
    /// 畸变校正配置信息
    /// </summary>
    [System.Serializable]
    [System.Runtime.Serialization.DataContract]
    public class comLDCConfig : FenneTec.QuateRix.EntityBase
    {
        public int strength { get; set; }
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }
        public override void UnSerialization(ref string inBuffer)
        {
            // An empty buffer leaves strength unchanged.
            if (inBuffer != "")
            {
                comLDCConfig o = NewG3.Framework.Helper.JsonHelper.Decode<comLDCConfig>(inBuffer);
                this.strength = o.strength;
            }
        }
    }
}
