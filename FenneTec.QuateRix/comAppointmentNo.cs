/*
 * Wraps a single appointment number string so it can travel as a JsonHelper-encoded string and be
 * restored into an existing instance.
 */
using System;
using System.Runtime.Serialization;
using FenneTec.QuateRix;
using NewG3.Framework.Helper;

namespace FenneTec.QuateRix
{
    [Serializable]
    [DataContract]
    public class comAppointmentNo : EntityBase
    {
        /// <summary>
        /// 员工预约号
        /// </summary>
        [DataMember]
        public string appointmentNo { set; get; }


        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = JsonHelper.Encode<comAppointmentNo>(this);
        }
        public override void UnSerialization(ref string inBuffer)
        {
            // An empty buffer keeps the current appointmentNo; otherwise it is replaced by the
            // decoded value.
            if (inBuffer != "")
            {
                comAppointmentNo tmpData = JsonHelper.Decode<comAppointmentNo>(inBuffer);

                this.appointmentNo = tmpData.appointmentNo;
            }
        }
    }
}
