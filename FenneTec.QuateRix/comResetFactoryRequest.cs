/*
 * Carries one MAC address string as JSON through JsonHelper. Decoding copies it from a temporary
 * decoded instance and leaves it unchanged on an exact empty buffer.
 */
using NewG3.Framework.Helper;
using System.Runtime.Serialization;
using System;

namespace FenneTec.QuateRix
{
    [DataContract]
    public class comResetFactoryRequest : EntityBase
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
                comResetFactoryRequest aobj = JsonHelper.Decode<comResetFactoryRequest>(inBuffer);
                this.mac = aobj.mac;
            }
        }


        /// <summary>
        /// 仅当MAC地址为 这个指定的MAC地址时候. 才去重置出厂, 才去恢复出厂
        /// 
        /// 否则是 不恢复出厂的
        /// </summary>
        [DataMember]
        public string mac
        {
            // Stored as received; this class neither checks its format nor changes its case or
            // separators.
            get;
            set;
        }
    }
}
