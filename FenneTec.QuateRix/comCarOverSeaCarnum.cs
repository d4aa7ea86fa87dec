/*
 * One recognized plate inside comCarOverSeaInfoArr: the raw plate text, a small picture as a
 * string, a plate kind, an enmPlateColor and a confidence value, encoded and decoded through
 * JsonHelper.
 */
using System;
using System.Runtime.Serialization;
using FenneTec.QuateRix;
using NewG3.Framework.Helper;

namespace FenneTec.QuateRix
{
    [Serializable]
    [DataContract]
    public class comCarOverSeaCarnum : EntityBase
    {
        /// <summary>
        /// 原始车牌
        /// </summary>
        [DataMember]
        public string carnum { set; get; }

        /// <summary>
        /// 小图数据
        /// </summary>
        [DataMember]
        public string smallPic { set; get; }

        /// <summary>
        /// 车牌种类
        /// </summary>
        [DataMember]
        public int type { set; get; }

        /// <summary>
        /// 车牌颜色
        /// </summary>
        [DataMember]
        public enmPlateColor carNumColor { set; get; }

        /// <summary>
        /// 置信度
        /// </summary>
        [DataMember]
        public int trust { set; get; }

        /// <summary>
        /// Produces one string holding all five members, including the smallPic string in full.
        /// </summary>
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = JsonHelper.Encode<comCarOverSeaCarnum>(this);
        }
        public override void UnSerialization(ref string inBuffer)
        {
            // An empty buffer changes nothing; otherwise all five members are replaced from one
            // decoded object.
            if (inBuffer != "")
            {
                comCarOverSeaCarnum tmpData = JsonHelper.Decode<comCarOverSeaCarnum>(inBuffer);

                this.carnum = tmpData.carnum;
                this.smallPic = tmpData.smallPic;
                this.type = tmpData.type;
                this.carNumColor = tmpData.carNumColor;
                // trust is copied as an int with no range check or scaling here.
                this.trust = tmpData.trust;
            }
        }
    }
}
