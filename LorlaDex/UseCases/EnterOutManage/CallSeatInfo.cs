/*
 * Carries the call-seat data that UCTrustee.NotifyCenterCallSeat fills in and sends as the Data of
 * a "CallSeat" trustee business request.
 */
using System;

namespace LorlaDex.UseCases.EnterOutManage
{
    /// <summary>
    /// 托管中心呼叫座席信息
    /// </summary>
    public class CallSeatInfo
    {
        public string VoipId { get; set; }

        public uint DeviceId { get; set; }

        public string Picture { get; set; }

        public string RecordId { get; set; }

        public string Plate { get; set; }

        public int PlateColor { get; set; }

        public DateTime EventTime { get; set; }

        public string EventReson { get; set; }

        public int Source { get; set; }
    }
}
