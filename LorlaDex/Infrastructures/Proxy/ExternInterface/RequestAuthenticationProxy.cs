/*
 * Converts an authentication request into the PRIREBEX protocol form and sends it to the center on
 * ClientPort9021. It then maps the center's reply back into an AuthenticationResult.
 */
namespace LorlaDex.Infrastructures.Proxy.ExternInterface
{
    using FenneTec.QuateRix;
    using FenneTec.PRIREBEXEntityConvert.ParkBox;
    using FenneTec.PRIREBEXNetParkBox;
    using FenneTec.PRIREBEXParkEntities.ParkBox;
    using LorlaDex.Entities.EnterOutManage;
    using LorlaDex.Entities.Utility;

    public class RequestAuthenticationProxy : IRequstAuthenticationProxy
    {
        /// <summary>
        /// 请求验证
        /// </summary>
        /// <returns></returns>
        public AuthenticationResult RequestAuthentication(RequestAuthentication request)
        {
            prkRequestAuthentication prkReqAuth = new prkRequestAuthentication()
            {
                transactionId = request.TransactionId,
                credentialType = request.CredentialType,
                credentialNo = request.CredentialNo,
                time = new comUtcTime(request.EventTime.ToString()),//请求时间
                deviceId = request.DeviceId.ToString(),//设备ID
                deviceName = request.DeviceName,
                pictureFilePath = request.PictureFilePath,
                carNo = request.CarNo,
                timestamp = request.TimeStamp,
                vehicleInfo = new comVehicleInfo() 
                    { plateNo = request.CarNo, plateColor = (enmPlateColor)request.PlateColor },
            };

            CRequest jsRequest = cvtProtocol868.cvtToRequest(prkReqAuth, m_protocol.getServerIP());
            // Overrides whatever port the converter set, so this request always travels on
            // ClientPort9021.
            jsRequest.Port = EnvironmentInfo.ClientPort9021;
            CResponse response = m_protocol.SendToCenter(jsRequest);
            prkAuthenticationResult prk = cvtProtocol868.cvtFromResponse(response);
            if (prk != null && response.Result == 20299)
            {
                AuthenticationResult result = new AuthenticationResult()
                {
                    TransactionId = prk.transactionId,
                    Status = prk.status,
                    OpenFlag = prk.openFlag,
                    Message = prk.message,
                    TimeStamp = prk.timestamp,
                };
                return result;
            }
            else
            {
                // Any conversion failure or response code other than 20299 produces Status 1, with
                // every other field left at its default.
                return new AuthenticationResult() { Status = 1 };
            }
        }

        private PRIREBEXNetParkBox m_protocol = PRIREBEXNetParkBox.Instance();
    }
}
