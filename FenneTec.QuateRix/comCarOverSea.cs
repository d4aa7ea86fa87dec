/*
 * Top of a three-level vehicle recognition payload: a small picture count plus a list of
 * comCarOverSeaInfoArr, each holding a big picture and its recognized comCarOverSeaCarnum plates.
 * The whole tree is decoded in one JsonHelper call.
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
    public class comCarOverSea : EntityBase
    {
        /// <summary>
        /// 小图数据
        /// </summary>
        [DataMember]
        public int smallPicCount { set; get; }

        [DataMember]
        public List<comCarOverSeaInfoArr> comCarOverSeaInfo { set; get; }

        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = JsonHelper.Encode<comCarOverSea>(this);
        }
        public override void UnSerialization(ref string inBuffer)
        {
            if (inBuffer != "")
            {
                comCarOverSea tmpData = JsonHelper.Decode<comCarOverSea>(inBuffer);

                this.smallPicCount = tmpData.smallPicCount;
                // The list is taken by reference from the decoded object; nested items are not
                // re-decoded through their own UnSerialization here.
                this.comCarOverSeaInfo = tmpData.comCarOverSeaInfo;
            }
        }
    }
}
