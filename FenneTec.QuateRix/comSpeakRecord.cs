/*
 * Logs one speech session: start and end times, the from and to device ids, the operator's name
 * and number, a picture file string and a string record id. It is encoded whole through
 * JsonHelper. It is decoded by copying all eight properties from a temporary decoded instance, and
 * an exact empty buffer leaves them unchanged.
 */
using NewG3.Framework.Helper;
using System.Runtime.Serialization;
using System;

namespace FenneTec.QuateRix
{
    [Serializable]
    [DataContract]
    public class comSpeakRecord : EntityBase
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
                comSpeakRecord aobj = JsonHelper.Decode<comSpeakRecord>(inBuffer);
                // startTime and endTime are copied independently, so an end earlier than the start
                // is kept as received.
                this.startTime = aobj.startTime;
                this.endTime = aobj.endTime;
                this.fromDeviceId = aobj.fromDeviceId;
                this.operateName = aobj.operateName;
                this.operateNo = aobj.operateNo;
                this.pictureFile = aobj.pictureFile;
                this.recordId = aobj.recordId;
                this.toDeviceId = aobj.toDeviceId;

            }
        }

        /// <summary>
        /// 结束时间
        /// </summary>
        [DataMember]
        public comUtcTime endTime
        {
            get;
            set;
        }

        /// <summary>
        /// 出口编码
        /// </summary>
        [DataMember]
        public uint fromDeviceId
        {
            // Unsigned, like the other device ids in this namespace.
            get;
            set;
        }

        /// <summary>
        /// 操作员姓名
        /// </summary>
        [DataMember]
        public string operateName
        {
            get;
            set;
        }

        /// <summary>
        /// 操作员编码
        /// </summary>
        [DataMember]
        public string operateNo
        {
            get;
            set;
        }

        /// <summary>
        /// 照片文件
        /// </summary>
        [DataMember]
        public string pictureFile
        {
            get;
            set;
        }

        /// <summary>
        /// 记录编历
        /// </summary>
        [DataMember]
        public string recordId
        {
            // A string here, while comRecordBase.recordId is an int, so the two record ids cannot
            // be assigned to each other without conversion.
            get;
            set;
        }

        /// <summary>
        /// 开始时间
        /// </summary>
        [DataMember]
        public comUtcTime startTime
        {
            get;
            set;
        }

        /// <summary>
        /// 进口编码
        /// </summary>
        [DataMember]
        public uint toDeviceId
        {
            get;
            set;
        }
    }
}
