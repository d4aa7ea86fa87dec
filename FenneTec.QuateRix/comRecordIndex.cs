/*
 * Names a position by device id and int index and moves the pair as JSON through JsonHelper.
 * Decoding copies both from a temporary decoded instance, and an exact empty buffer leaves them
 * unchanged.
 */
using NewG3.Framework.Helper;
using System.Runtime.Serialization;

namespace FenneTec.QuateRix
{
    [DataContract]
    public class comRecordIndex : EntityBase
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
                comRecordIndex aobj = JsonHelper.Decode<comRecordIndex>(inBuffer);
                this.index = aobj.index;
                this.deviceId = aobj.deviceId;
            }
        }

        /// <summary>
        /// 说话分机编号、设备编号
        /// </summary>
        [DataMember]
        public uint deviceId
        {
            // Unsigned, matching deviceId in comRecordBase.
            get;
            set;
        }

        /// <summary>
        /// 索引
        /// </summary>
        [DataMember]
        public int index
        {
            // Plain int; this class checks neither its sign nor any upper bound.
            get;
            set;
        }
    }
}
