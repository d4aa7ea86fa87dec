/*
 * Wraps a single int count of records for JSON transport through JsonHelper. Decoding copies the
 * count from a temporary decoded instance, and an exact empty buffer leaves it unchanged.
 */
using NewG3.Framework.Helper;
using System.Runtime.Serialization;

namespace FenneTec.QuateRix
{
    [DataContract]
    public class comRecordCount : EntityBase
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
                comRecordCount aobj = JsonHelper.Decode<comRecordCount>(inBuffer);
                this.recordCount = aobj.recordCount;
            }
        }


        /// <summary>
        /// 设备中记录的数量.  主要是出入记录的数量
        /// </summary>
        [DataMember]
        public int recordCount
        {

            // Signed int with no range check, so a negative value from the sender is kept as is.
            get;
            set;
        }

    }
}
