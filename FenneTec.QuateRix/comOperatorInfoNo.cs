/*
 * Wraps a single operator number so it can be passed on its own and converted to and from a string
 * through JsonHelper; UnSerialization copies no from a temporary decoded instance.
 */
using System;
using System.Runtime.Serialization;

namespace FenneTec.QuateRix 
{
    /// <summary>
    /// 操作员信息对象
    /// </summary>
    [Serializable]
    [DataContract]
    public class comOperatorInfoNo : EntityBase
    {
        /// <summary>
        /// 操作员编号
        /// </summary>
        [DataMember]
        public string no { get; set; }
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }
        public override void UnSerialization(ref string inBuffer)
        {
            // Empty input leaves no as it was.
            if (inBuffer != "")
            {
                comOperatorInfoNo o = NewG3.Framework.Helper.JsonHelper.Decode<comOperatorInfoNo>(inBuffer);
                this.no = o.no;
            }
        }
    }
}
