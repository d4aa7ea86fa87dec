/*
 * Describes an area by name, number, parent number and remark, with two arrays of comOutEnter
 * entries for how the area is entered and left. SerializationToBinary encodes the whole graph,
 * arrays included, with JsonHelper, and UnSerialization decodes into a temporary and moves its
 * values onto this instance.
 */
using System;
using System.Runtime.Serialization;
using FenneTec.QuateRix;
using NewG3.Framework.Helper;

namespace FenneTec.QuateRix
{
    [Serializable]
    [DataContract]
    public class comAreaInfo : EntityBase
    {
        /// <summary>
        /// 区域名称
        /// </summary>
        [DataMember]
        public String name { set; get; }

        /// <summary>
        /// 区域编号
        /// </summary>
        [DataMember]
        public String areaNo { set; get; }

        /// <summary>
        /// 父区域编号，没有父区域该字段为0
        /// </summary>
        [DataMember]
        public String parentNo { set; get; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public String remark { set; get; }

        /// <summary>
        /// 以进定义
        /// </summary>
        [DataMember]
        public comOutEnter[] enters { set; get; }

        /// <summary>
        /// 以出定义
        /// </summary>
        [DataMember]
        public comOutEnter[] outs { set; get; }

        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = JsonHelper.Encode<comAreaInfo>(this);
        }

        public override void UnSerialization(ref string inBuffer)
        {
            // An empty buffer returns with nothing changed; any other buffer replaces every
            // member, so there is no partial update.
            if (inBuffer != "")
            {
                comAreaInfo tmpData = JsonHelper.Decode<comAreaInfo>(inBuffer);
                this.name = tmpData.name;
                this.areaNo = tmpData.areaNo;
                this.parentNo = tmpData.parentNo;
                this.remark = tmpData.remark;
                if (this.enters == null && tmpData.enters != null)
                {
                    this.enters = new comOutEnter[tmpData.enters.Length];
                }
                // enters ends up as the very array held by the decoded temporary, null if it had
                // none; outs is handled the same way below.
                this.enters = tmpData.enters;
                if (this.outs == null && tmpData.outs != null)
                {
                    outs = new comOutEnter[tmpData.outs.Length];
                }
                this.outs = tmpData.outs;
            }
        }
    }
}
