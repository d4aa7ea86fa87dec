/*
 * Holds a type code, a MAC string, a masterIp string and an integer port. It round-trips them
 * through JsonHelper by decoding into a temporary and copying all four fields back.
 */
using NewG3.Framework.Helper;
using System;
using System.Runtime.Serialization;

namespace FenneTec.QuateRix
{
    [DataContract]
    [Serializable]
    public class comNetManagerIp : EntityBase
    {
        [DataMember]
        public int type { get; set; }
        [DataMember]
        public string mac { get; set; }
        [DataMember]
        public string masterIp { get; set; }
        /// <summary>
        /// Port is a plain int, so values outside 0 to 65535, such as 70000 or -1, are stored
        /// without complaint.
        /// </summary>
        [DataMember]
        public int port { get; set; }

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
				// An empty buffer leaves all four values unchanged.
				if (inBuffer != "")
				{
					comNetManagerIp tmp = JsonHelper.Decode<comNetManagerIp>(inBuffer);
					this.type = tmp.type;
					this.mac = tmp.mac;
					this.masterIp = tmp.masterIp;
					this.port = tmp.port;
				}
      }
    }
}
