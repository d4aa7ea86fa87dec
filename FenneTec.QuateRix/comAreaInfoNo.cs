/*
 * Wraps a single area number string; it is encoded with JsonHelper and decoded back into an
 * existing instance.
 */
using System;
using System.Runtime.Serialization;
using FenneTec.QuateRix;
using NewG3.Framework.Helper;

namespace FenneTec.QuateRix
{
    [Serializable]
    [DataContract]
    public class comAreaInfoNo : EntityBase
    {
        /// <summary>
        /// 区域编号
        /// </summary>
        [DataMember]
        public String areaNo { set; get; }

        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = JsonHelper.Encode<comAreaInfoNo>(this);
        }
        public override void UnSerialization(ref string inBuffer)
        {
            // Only a non-empty buffer is decoded; its areaNo then replaces the current one.
            if (inBuffer != "")
            {
                comAreaInfoNo tmpData = JsonHelper.Decode<comAreaInfoNo>(inBuffer);

                this.areaNo = tmpData.areaNo;
            }
        }
    }
}
