/*
 * Describes an administrative division by name, its own number and its parent's number as strings,
 * and round-trips it through JsonHelper; UnSerialization updates the existing instance in place
 * rather than returning a new one.
 */
using System;
using System.Runtime.Serialization;
using FenneTec.QuateRix;
using NewG3.Framework.Helper;

namespace FenneTec.QuateRix
{
    [Serializable]
    [DataContract]
    public class comAdministrativeDivisionInfo : EntityBase
    {
        /// <summary>
        /// 行政区名称
        /// </summary>
        [DataMember]
        public string name { set; get; }

        /// <summary>
        /// 行政区编号
        /// </summary>
        [DataMember]
        public string no { set; get; }

        /// <summary>
        /// 上级行政区编号
        /// </summary>
        [DataMember]
        public string parentNo { set; get; }


        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = JsonHelper.Encode<comAdministrativeDivisionInfo>(this);
        }
        public override void UnSerialization(ref string inBuffer)
        {
            // Decoding goes into a temporary whose name, no and parentNo are then copied over, so
            // code already holding this object sees the new values; an empty buffer changes
            // nothing.
            if (inBuffer != "")
            {
                comAdministrativeDivisionInfo tmpData = JsonHelper.Decode<comAdministrativeDivisionInfo>(inBuffer);

                this.name = tmpData.name;
                this.no = tmpData.no;
                this.parentNo = tmpData.parentNo;
            }
        }
    }
}
