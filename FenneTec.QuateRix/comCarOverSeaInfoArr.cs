/*
 * Pairs one big picture, held as a string, with the list of plates recognized in it, and sits in
 * the list of comCarOverSea; it round-trips through JsonHelper.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using FenneTec.QuateRix;
using NewG3.Framework.Helper;

namespace FenneTec.QuateRix
{
    [Serializable]
    [DataContract]
    public class comCarOverSeaInfoArr : EntityBase
    {
        /// <summary>
        /// 大图数据
        /// </summary>
        [DataMember]
        public string bigPic { set; get; }

        /// <summary>
        /// 识别的车牌
        /// </summary>
        [DataMember]
        public List<comCarOverSeaCarnum> carnumInfo { set; get; }

        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = JsonHelper.Encode<comCarOverSeaInfoArr>(this);
        }
        public override void UnSerialization(ref string inBuffer)
        {
            // With a non-empty buffer bigPic is replaced and carnumInfo takes the decoded list by
            // reference; with an empty one both stay as they were.
            if (inBuffer != "")
            {
                comCarOverSeaInfoArr tmpData = JsonHelper.Decode<comCarOverSeaInfoArr>(inBuffer);

                this.bigPic = tmpData.bigPic;
                this.carnumInfo = tmpData.carnumInfo;
            }
        }
    }
}
