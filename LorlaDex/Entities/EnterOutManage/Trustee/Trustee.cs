/*
 * Trustee data. Requests and cancellations go through ITrusteeProxy as TrusteeInfo, business
 * payloads as TrusteeBussinessInfo, and the confirmation reply comes back as
 * RequestTrusteeConfirmInfo. The last two classes carry gate-opening data addressed to a
 * controller by a uint DeviceId.
 */
using LorlaDex.Entities.CredentialManage;
using System;

namespace LorlaDex.Entities.EnterOutManage.Trustee
{
    public interface ITrusteeProxy
    {
        /// <summary>
        /// Each call returns an int status chosen by the implementation.
        /// </summary>
        int CancelTrustee(TrusteeInfo info);
        int RequestTrustee(TrusteeInfo info);
        int RequestTrusteeBussiness(TrusteeBussinessInfo info);
    }

    public class RequestTrusteeConfirmInfo
    {
        public string OperTime { get; set; }
        public int Result { get; set; }
        public string OperNo { get; set; }
        public string OperName { get; set; }
    }

    public class TrusteeBussinessInfo
    {
        public string BussinessType { get; set; }
        /// <summary>
        /// Data is untyped, so the receiver must cast it according to BussinessType.
        /// </summary>
        public object Data { get; set; }
        public string TrusteeNo { get; set; }
    }

    public class TrusteeInfo
    {
        /// <summary>
        /// Both sides of a trusteeship are identified by IP strings, and the operator on each side
        /// by number and name.
        /// </summary>
        public string BeTrusteeIP { get; set; }
        public string OperName { get; set; }
        public string OperNo { get; set; }
        public string Reason { get; set; }
        public DateTime ReveiveableTime { get; set; }
        public string TrusteeIP { get; set; }
        public string TrusteeNo { get; set; }
        public bool TrusteeStatus { get; set; }
        public string ReveiveableOperNo { get; set; }
        public string ReveiveableOperName { get; set; }
    }

    public class OpenGateByPersonFromCenter
    {
        public string CredentialNo { get; set; }
        public EnumCredentialType CredentialType { get; set; }
        public DateTime EventTime { get; set; }
        public string OperNo { get; set; }
        public int PlateColor { get; set; }
        public uint DeviceId { get; set; }
    }

    public class VisitOpen
    {
        public string BeVisitName { get; set; }
        public string OperNo { get; set; }
        public string VisitPlate { get; set; }
        public string VisitName { get; set; }
        public uint DeviceId { get; set; }
        public string VisitPhone { get; set; }
    }
}
