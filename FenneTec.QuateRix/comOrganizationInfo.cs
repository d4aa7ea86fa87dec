/*
 * Describes one organization unit by number, name and leader, with parentNo linking it to its
 * parent unit by number, and converts it to and from a string through JsonHelper.
 */
using System;
using System.Runtime.Serialization;

namespace FenneTec.QuateRix
{
    /// <summary>
    /// 组织结构信息对象
    /// </summary>
    [Serializable]
    [DataContract]
    public class comOrganizationInfo : EntityBase
    {
        /// <summary>
        /// Parameterless constructor; all four strings start as null until they are assigned or
        /// decoded.
        /// </summary>
        public comOrganizationInfo()
        {
        }

        /// <summary>
        /// 主负责人
        /// </summary>
        [DataMember]
        public string leader { get; set; }

        /// <summary>
        /// 组织机构名称
        /// </summary>
        [DataMember]
        public string name { get; set; }

        /// <summary>
        /// 组织机构编号
        /// </summary>
        [DataMember]
        public string no { get; set; }

        /// <summary>
        /// 上级机构编号
        /// </summary>
        [DataMember]
        public string parentNo { get; set; }

        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }

        public override void UnSerialization(ref string inBuffer)
        {
            // An empty buffer is skipped; otherwise all four fields come from the decoded copy.
            if (inBuffer != "")
            {
                comOrganizationInfo o = NewG3.Framework.Helper.JsonHelper.Decode<comOrganizationInfo>(inBuffer);
                this.leader = o.leader;
                this.no = o.no;
                this.name = o.name;
                this.parentNo = o.parentNo;
            }
        }
    }
}
