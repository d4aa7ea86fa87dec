/*
 * Sends trustee requests, trustee cancellations and trustee business data to a central server over
 * the PRIREBEX protocol and turns each reply into an integer result. All three operations follow
 * the same path. Each builds a header and stamps the product type, addresses the request to the
 * server IP held by the shared protocol instance, attaches a parameter object and calls
 * SendToCenter. It then unwraps comResultItemStatus and comTrusteeshipResponse to parse the result
 * string. Cancellation also notifies the UCTrustee use case once a parsed reply arrives.
 */
namespace LorlaDex.Infrastructures.Proxy.ExternInterface
{
    using System;
    using LorlaDex.Entities.EnterOutManage.Trustee;
    using LorlaDex.Entities.Utility;
    using LorlaDex.UseCases.EnterOutManage;

    using FenneTec.QuateRix;
    using FenneTec.PRIREBEXHead;
    using FenneTec.PRIREBEXNetParkBox;
    public class TrusteeProxy : ITrusteeProxy
    {
        /// <summary>
        /// Written into every outgoing header's producttype field, so all three requests carry the
        /// same product identifier.
        /// </summary>
        private const byte ProductType = 16;

        /// <summary>
        /// One protocol instance obtained when the object is created and reused by every call; the
        /// server IP is read from it per request.
        /// </summary>
        private PRIREBEXNetParkBox m_protocol = PRIREBEXNetParkBox.Instance();

        public int RequestTrustee(TrusteeInfo info)
        {
            // Fallback result returned when there is no response, no context, or the payload is
            // not a comTrusteeshipResponse inside a comResultItemStatus.
            int result = 2;
            CRequest request = new CRequest();
            PRIREBEX_HEAD_Para head = PRIREBEXCommonHead.Head77E();
            head.producttype = ProductType;
            request.HeadPara = head;
            request.IP = m_protocol.getServerIP();
            request.Port = PRIREBEXGlobalConfiguration.port8021();
            // This five-second timeout is set only on this request; the cancel and business calls
            // leave Timeout at whatever CRequest starts with.
            request.Timeout = 5f;
            comTrusteeshipRequst param = new comTrusteeshipRequst();
            param.trusteeIP = info.TrusteeIP;
            param.trusteeNo = info.TrusteeNo;
            param.reason = info.Reason;
            param.operName = info.OperName;
            param.operNo = info.OperNo;
            param.beTrusteeIP = info.BeTrusteeIP;
            request.Context = param;
            CResponse response = m_protocol.SendToCenter(request);
            if (response != null && response.Context != null)
            {
                comResultItemStatus status = response.Context as comResultItemStatus;
                if (status != null)
                {
                    comTrusteeshipResponse trusteeResponse = status.context as comTrusteeshipResponse;
                    if (trusteeResponse != null)
                    {
                        // A non-numeric result string makes int.Parse throw, and nothing in this
                        // method catches it.
                        result = int.Parse(trusteeResponse.result);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Sends the same trustee fields as RequestTrustee under a different header, then confirms
        /// the cancellation through the UCTrustee use case.
        /// </summary>
        public int CancelTrustee(TrusteeInfo info)
        {
            int result = 2;
            CRequest request = new CRequest();
            PRIREBEX_HEAD_Para head = PRIREBEXCommonHead.Head77F();
            head.producttype = ProductType;
            request.HeadPara = head;
            request.IP = m_protocol.getServerIP();
            request.Port = PRIREBEXGlobalConfiguration.port8021();
            comTrusteeshipRequst param = new comTrusteeshipRequst();
            param.trusteeIP = info.TrusteeIP;
            param.trusteeNo = info.TrusteeNo;
            param.reason = info.Reason;
            param.operName = info.OperName;
            param.operNo = info.OperNo;
            param.beTrusteeIP = info.BeTrusteeIP;
            request.Context = param;
            CResponse response = m_protocol.SendToCenter(request);
            if (response != null && response.Context != null)
            {
                comResultItemStatus status = response.Context as comResultItemStatus;
                if (status != null)
                {
                    comTrusteeshipResponse trusteeResponse = status.context as comTrusteeshipResponse;
                    if (trusteeResponse != null)
                    {
                        result = int.Parse(trusteeResponse.result);
                        // The confirmation runs for any parsed result, not only a particular
                        // value; it takes the operator fields from the trustee info UCTrustee
                        // currently holds and stamps the local time from DateTime.Now.ToString().
                        RequestTrusteeConfirmInfo confirmInfo = new RequestTrusteeConfirmInfo();
                        UCTrustee ucTrustee = EnvironmentInfo.Dependency.ResolveType<UCTrustee>();
                        TrusteeInfo trusteeInfo = ucTrustee.GetTrusteeInfo();
                        confirmInfo.OperNo = trusteeInfo.ReveiveableOperNo;
                        confirmInfo.OperName = trusteeInfo.ReveiveableOperName;
                        confirmInfo.OperTime = DateTime.Now.ToString();
                        ucTrustee.CancelTrusteeConfirm(confirmInfo);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Forwards a business payload for a trustee; info.Data is JSON-encoded into a single
        /// string field.
        /// </summary>
        public int RequestTrusteeBussiness(TrusteeBussinessInfo info)
        {
            int result = 2;
            CRequest request = new CRequest();
            PRIREBEX_HEAD_Para head = PRIREBEXCommonHead.Head771();
            head.producttype = ProductType;
            request.HeadPara = head;
            request.IP = m_protocol.getServerIP();
            // Uses the client port from EnvironmentInfo rather than the global port8021 used by
            // the other two calls.
            request.Port = EnvironmentInfo.ClientPort9021;
            comTrusteeshipBizParam param = new comTrusteeshipBizParam();
            param.businessType = info.BussinessType;
            param.data = JsonHelper.Encode<object>(info.Data);
            // The trustee IP is always this machine's EnvironmentInfo.IP, not a value taken from
            // info.
            param.trusteeIP = EnvironmentInfo.IP;
            param.trusteeNo = info.TrusteeNo;
            request.Context = param;
            CResponse response = m_protocol.SendToCenter(request);
            if (response != null && response.Context != null)
            {
                comResultItemStatus status = response.Context as comResultItemStatus;
                if (status != null)
                {
                    comTrusteeshipResponse trusteeResponse = status.context as comTrusteeshipResponse;
                    if (trusteeResponse != null)
                    {
                        result = int.Parse(trusteeResponse.result);
                    }
                }
            }
            return result;
        }
    }
}
