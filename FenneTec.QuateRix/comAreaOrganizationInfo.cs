/*
 * Pairs an area number with a department number, both strings, and round-trips the pair through
 * JsonHelper, copying decoded values onto the existing object instead of replacing it.
 */
using System;
using System.Runtime.Serialization;
using FenneTec.QuateRix;
using NewG3.Framework.Helper;

namespace FenneTec.QuateRix
{
    [Serializable]
    [DataContract]
    public class comAreaOrganizationInfo : EntityBase
    {
        /// <summary>
        /// 区域编号
        /// </summary>
        [DataMember]
        public String areaNo { set; get; }

        /// <summary>
        /// 部门编号
        /// </summary>
        [DataMember]
        public String deptNo { set; get; }

        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = JsonHelper.Encode<comAreaOrganizationInfo>(this);
        }
        public override void UnSerialization(ref string inBuffer)
        {
            // Both numbers are assigned from the same decoded object, so after a non-empty buffer
            // they always come from one payload.
            if (inBuffer != "")
            {
                comAreaOrganizationInfo tmpData = JsonHelper.Decode<comAreaOrganizationInfo>(inBuffer);

                this.areaNo = tmpData.areaNo;
                this.deptNo = tmpData.deptNo;
            }
        }
    }
}
