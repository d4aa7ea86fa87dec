/*
 * Carries only an organization unit number so it can be sent on its own, and converts it to and
 * from a string via JsonHelper.
 */
using System;
using System.Runtime.Serialization;

namespace FenneTec.QuateRix 
{
    /// <summary>
    /// 组织结构编号
    /// </summary>
    [Serializable]
    [DataContract]
    public class comOrganizationInfoNo : EntityBase
    {
        /// <summary>
        /// 组织结构编号
        /// </summary>
        [DataMember]
        public string no { get; set; }
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }
        public override void UnSerialization(ref string inBuffer)
        {
            // With an empty buffer no keeps its current value; null still reaches Decode.
            if (inBuffer != "")
            {
                comOrganizationInfoNo o = NewG3.Framework.Helper.JsonHelper.Decode<comOrganizationInfoNo>(inBuffer);
                this.no = o.no;
            }
        }
    }
}
