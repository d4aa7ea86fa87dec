/*
 * Pairs a device id with a loosely typed Params payload and moves the pair to and from a string
 * through JsonHelper.
 */
using NewG3.Framework.Helper;
using System;
using System.Runtime.Serialization;

namespace FenneTec.QuateRix
{
    [DataContract]
    [Serializable]
    public class comManagerParam : EntityBase
    {
        [DataMember]
        public UInt32 deviceId { get; set; }
        /// <summary>
        /// Params is typed as object, so its runtime type after decoding depends on how JsonHelper
        /// builds untyped values. Code reading it has to check the type before casting.
        /// </summary>
        [DataMember]
        public object Params { get; set; }

       /// <summary>
        /// 设置静态对象序列化与反序列化
        /// </summary>
        /// <param name=" outBuffer "></param>
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = JsonHelper.Encode(this);
        }

        /// <summary>
        /// 反序列化静态对应
        /// </summary>
        /// <param name=" inBuffer "></param>
        public override void UnSerialization(ref string inBuffer)
        {
			if (inBuffer != "")
			{
				// Both properties are replaced from the decoded temporary whenever the buffer is
				// not empty.
				comManagerParam tmp = JsonHelper.Decode<comManagerParam>(inBuffer);
				this.deviceId = tmp.deviceId;
				this.Params = tmp.Params;
			}
        }
    }
}
