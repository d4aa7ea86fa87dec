/*
 * Names the device and the capture channel for a photo capture request, and round-trips both
 * through JsonHelper by copying decoded values onto the existing object.
 */
using System;
using System.Runtime.Serialization;
using FenneTec.QuateRix;
using NewG3.Framework.Helper;

namespace FenneTec.QuateRix
{
    [Serializable]
    [DataContract]
    public class comCapturePhotoParam : EntityBase
    {
        /// <summary>
        /// 设备编号
        /// </summary>
        [DataMember]
        public uint deviceId { set; get; }

        /// <summary>
        /// 抓拍通道
        /// </summary>
        [DataMember]
        public int channel { set; get; }

        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = JsonHelper.Encode<comCapturePhotoParam>(this);
        }
        public override void UnSerialization(ref string inBuffer)
        {
            // An empty buffer leaves deviceId and channel unchanged; otherwise both are replaced
            // from one decoded object.
            if (inBuffer != "")
            {
                comCapturePhotoParam tmpData = JsonHelper.Decode<comCapturePhotoParam>(inBuffer);

                this.channel = tmpData.channel;
                this.deviceId = tmpData.deviceId;
            }
        }
    }
}
