/*
 * Returns the outcome of an appointment as three strings: the appointment number, the visitor id
 * and the visitor card number, encoded and decoded through JsonHelper in the same copy-into-this
 * pattern as the other entities.
 */
using System;
using System.Runtime.Serialization;
using FenneTec.QuateRix;
using NewG3.Framework.Helper;

namespace FenneTec.QuateRix
{
    [Serializable]
    [DataContract]
    public class comAppointmentResult : EntityBase
    {
        [DataMember]
        public string appointmentNo { set; get; }

        /// <summary>
        /// 访客Id
        /// </summary>
        [DataMember]
        public string visitorId { set; get; }

        /// <summary>
        /// 访客卡Id
        /// </summary>
        [DataMember]
        public string cardFaceNo { set; get; }


        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = JsonHelper.Encode<comAppointmentResult>(this);
        }
        public override void UnSerialization(ref string inBuffer)
        {
            // With a non-empty buffer all three members are overwritten together; with an empty
            // one the object keeps its previous values.
            if (inBuffer != "")
            {
                comAppointmentResult tmpData = JsonHelper.Decode<comAppointmentResult>(inBuffer);

                this.appointmentNo = tmpData.appointmentNo;
                this.visitorId = tmpData.visitorId;
                this.cardFaceNo = tmpData.cardFaceNo;
            }
        }
    }
}
