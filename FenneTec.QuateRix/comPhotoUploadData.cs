/*
 * Carries photo bytes, with a channel and a length, as JSON by mirroring the byte array into the
 * string strPhotoData. Encoding fills that string from data just before calling JsonHelper.Encode.
 * Decoding takes the string back and rebuilds data from it with the same Encoding.Default.
 */
using NewG3.Framework.Helper;
using System.Runtime.Serialization;
using System;
using System.Text;

namespace FenneTec.QuateRix
{
    [DataContract]
    public class comPhotoUploadData : EntityBase
    {

        /// <summary>
        /// 通讯对象序列化
        /// </summary>
        /// <param name="outBuffer"></param>
        public override void SerializationToBinary(out string outBuffer)
        {
            // data must be set before encoding, because Encoding.GetString throws on a null array.
            // This call also overwrites strPhotoData as a side effect.
            strPhotoData = Encoding.Default.GetString(this.data);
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
                comPhotoUploadData aobj = JsonHelper.Decode<comPhotoUploadData>(inBuffer);
                this.channel = aobj.channel;
                this.dataLength = aobj.dataLength;
                this.strPhotoData = aobj.strPhotoData;

                // data is rebuilt from strPhotoData rather than read from the decoded instance.
                // dataLength is copied as sent and is not recomputed from the rebuilt array.
                this.data = Encoding.Default.GetBytes(strPhotoData);
            }
        }

        [DataMember]
        public byte channel { get; set; }

        public byte[] data { get; set; }

        [DataMember]
        public uint dataLength { get; set; }

        [DataMember]
        public string strPhotoData { get; set; }
    }
}
