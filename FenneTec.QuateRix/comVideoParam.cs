/*
 * Groups a main and a sub comStreamParam and converts the pair to and from a string through
 * JsonHelper.
 */
using NewG3.Framework.Helper;
using System.Runtime.Serialization;

namespace FenneTec.QuateRix
{
    /// <summary>
    /// 视频参数
    /// </summary>
    [DataContract]
    [System.Serializable]
    public class comVideoParam : EntityBase
    {
        public override void SerializationToBinary(out string outBuffer)
        {
            // Both stream objects are encoded as nested parts of the one string.
            outBuffer = JsonHelper.Encode(this);
        }

        public override void UnSerialization(ref string inBuffer)
        {
            if (inBuffer != "")
            {
                // Decoding builds whole comStreamParam objects inside the temporary. They are
                // taken over by reference, not merged into the existing stream objects, so earlier
                // stream instances held elsewhere keep their old values.
                FenneTec.QuateRix.comVideoParam tmp = JsonHelper.Decode< FenneTec.QuateRix.comVideoParam>(inBuffer);
                this.mainStreamParam = tmp.mainStreamParam;
                this.subStreamParam = tmp.subStreamParam;
            }
        }

        #region 属性

        /// <summary>
        /// 主码流参数
        /// </summary>
        [DataMember]
        public comStreamParam mainStreamParam { get; set; }
	

        /// <summary>
        /// 子码流参数
        /// </summary>
        [DataMember]
        public comStreamParam subStreamParam { get; set; }
	
		
        #endregion
    }
}
