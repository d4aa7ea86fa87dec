/*
 * Carries the name of a captured photo as one string and restores it onto an existing instance
 * from a JsonHelper-encoded string.
 */
using System;
using System.Runtime.Serialization;
using FenneTec.QuateRix;
using NewG3.Framework.Helper;

namespace FenneTec.QuateRix
{
    [Serializable]
    [DataContract]
    public class comCapturePhotoName : EntityBase
    {
        /// <summary>
        /// 照片名称
        /// </summary>
        [DataMember]
        public string name { set; get; }

        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = JsonHelper.Encode<comCapturePhotoName>(this);
        }
        public override void UnSerialization(ref string inBuffer)
        {
            // Only a non-empty buffer is decoded, and then only name is copied over.
            if (inBuffer != "")
            {
                comCapturePhotoName tmpData = JsonHelper.Decode<comCapturePhotoName>(inBuffer);

                this.name = tmpData.name;
            }
        }
    }
}
