/*
 * Describes an entry by sealId, sealName, sealCustomName, sealType, sealTempId and placeType,
 * together with its time rules. The rules are one minute period, one week definition and an
 * optional array of extra comSealPriod periods that pair the same two kinds of values. Both
 * classes move as JSON through JsonHelper. Each decodes into a temporary instance and copies its
 * properties onto the current one, and an exact empty buffer leaves everything unchanged.
 */
using NewG3.Framework.Helper;
using System.Runtime.Serialization;
using System;

namespace FenneTec.QuateRix
{
    /// <summary>
    /// Decoding copies all nine properties, externPriod last, so a property added here needs its
    /// own copy line.
    /// </summary>
    [Serializable]
    [DataContract]
    public class comSealInfo : EntityBase
    {
        /// <summary>
        /// 通讯对象序列化
        /// </summary>
        /// <param name="outBuffer"></param>
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = JsonHelper.Encode(this);
        }

        /// <summary>
        /// 对象反序列化
        /// </summary>
        /// <param name="inBuffer"></param>
        public override void UnSerialization(ref string inBuffer)
        {
            if (!string.Equals("", inBuffer))
            {
                comSealInfo aobj = JsonHelper.Decode<comSealInfo>(inBuffer);
                this.sealId = aobj.sealId;
                this.sealName = aobj.sealName;
                this.sealCustomName = aobj.sealCustomName;
                this.sealType = aobj.sealType;
                // minutePeriod and week are taken over whole from the decoded instance, with no
                // merge with the values already held.
                this.minutePeriod = aobj.minutePeriod;
                this.week = aobj.week;
                this.sealTempId = aobj.sealTempId;
                this.placeType = aobj.placeType;
                if (aobj.externPriod != null && aobj.externPriod.Length > 0)
                {
                    this.externPriod = new comSealPriod[aobj.externPriod.Length];
                }
                this.externPriod = aobj.externPriod;
            }
        }

        /// <summary>
        /// 额外时段
        /// </summary>
        [DataMember]
        public comSealPriod[] externPriod { get; set; }

        /// <summary>
        /// 时间段
        /// </summary>
        [DataMember]
        public comMinutePeriod minutePeriod { get; set; }

        /// <summary>
        /// 自定义蓝牙名称
        /// </summary>
        [DataMember]
        public string sealCustomName { get; set; }

        /// <summary>
        /// 蓝牙编号
        /// </summary>
        [DataMember]
        public int sealId { get; set; }

        /// <summary>
        /// 蓝牙名称
        /// </summary>
        [DataMember]
        public string sealName { get; set; }

        /// <summary>
        /// 门禁时段编号
        /// </summary>
        [DataMember]
        public uint sealTempId { get; set; }


        /// <summary>
        /// 蓝牙类型
        /// </summary>
        [DataMember]
        public int sealType { get; set; }

        /// <summary>
        /// 一周时段
        /// </summary>
        [DataMember]
        public comWeekInfo week { get; set; }

        /// <summary>
        /// 使用人所在地类型
        /// </summary>
        [DataMember]
        public int placeType { get; set; }
    }

    /// <summary>
    /// One extra time window, pairing a comMinutePeriod with a comWeekInfo just like the main
    /// period of comSealInfo. comSealInfo.UnSerialization does not call this class's
    /// UnSerialization, so the array elements are used as the decoder built them.
    /// </summary>
    [Serializable]
    [DataContract]
    public class comSealPriod : EntityBase
    {
        /// <summary>
        /// 通讯对象序列化
        /// </summary>
        /// <param name="outBuffer"></param>
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = JsonHelper.Encode(this);
        }

        /// <summary>
        /// 对象反序列化
        /// </summary>
        /// <param name="inBuffer"></param>
        public override void UnSerialization(ref string inBuffer)
        {
            if (!string.Equals("", inBuffer))
            {
                comSealPriod aobj = JsonHelper.Decode<comSealPriod>(inBuffer);
                // Both parts are copied; neither is checked against the other.
                this.minutePeriod = aobj.minutePeriod;
                this.week = aobj.week;
            }
        }

        /// <summary>
        /// 时间段
        /// </summary>
        [DataMember]
        public comMinutePeriod minutePeriod { get; set; }
        /// <summary>
        /// 一周时段
        /// </summary>
        [DataMember]
        public comWeekInfo week { get; set; }
    }
}
