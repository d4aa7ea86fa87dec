/*
 * Snapshot of a total and a used amount as unsigned ints, round-tripped as JSON through
 * JsonHelper. Decoding copies both values from a temporary decoded instance, and an exact empty
 * buffer leaves them unchanged.
 */
using NewG3.Framework.Helper;
using System.Runtime.Serialization;
using System;

namespace FenneTec.QuateRix
{
    [DataContract]
    [Serializable]
    public class comRamStatusSnap : EntityBase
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
                comRamStatusSnap aobj = JsonHelper.Decode<comRamStatusSnap>(inBuffer);
                this.total = aobj.total;
                // Nothing here keeps use at or below total. Both are copied as received, in
                // whatever unit the sender used.
                this.use = aobj.use;
            }
        }

        /// <summary>
        /// 总容量
        /// </summary>
        [DataMember]
        public uint total { get; set; }

        /// <summary>
        /// 已用容量
        /// </summary>
        [DataMember]
        public uint use { get; set; }
    }
}
