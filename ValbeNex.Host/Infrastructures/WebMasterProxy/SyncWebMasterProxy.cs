/*
 * Forwards a request to the central server over the shared TCP client and turns the reply into a
 * response. An IWork resolved by ServiceID converts the request and handles the reply. The
 * request's IP comes from EnvironmentInfo.JalviTixIP, which WebMasterService.Start assigns, so
 * Start runs first.
 */
using System;
using FenneTec.QuateRix;
using NewG3.Framework.Helper;
using ValbeNex.Entities.Common;
using ValbeNex.Entities.Core;
using ValbeNex.Entities.Core.Interface;
using ValbeNex.Entities.PRIREBEXModel;

namespace ValbeNex.Infrastructures.WebMasterProxy
{
    public class SyncWebMasterProxy : ISyncWebMasterProxy
    {
        public ResponseArgs SendToServer(RequestArgs requestArgs)
        {
            ResponseArgs result=null;
            try
            {
                LogHelper.Debug("SendToClient:ServiceID=====>" + requestArgs.ServiceID.ToString());
                IWork work = EngineContext.Current.Resolve<IWork>(requestArgs.ServiceID);
                RequestArgs convertedRequestArgs = work.ConvertDataToServer(requestArgs);
                // A null conversion returns a failed response at once and never touches the
                // network.
                if (convertedRequestArgs == null)
                {
                    ResponseArgs errorResponse = new ResponseArgs();
                    errorResponse.Success = false;
                    errorResponse.Message = "发送数据为空！";
                    return errorResponse;
                }
                LogHelper.Debug("SendToClient:ServiceID=====>"+ NewG3.Framework.Helper.JsonHelper.Encode(convertedRequestArgs));
                CResponse cResponse = new CResponse();
                // If Value is not a CRequest, the cast yields null, setting IP throws, and the
                // catch returns null.
                CRequest cRequest = convertedRequestArgs.Value as CRequest;
                cRequest.IP = EnvironmentInfo.JalviTixIP;
                cResponse = WebMasterService.TcpServer.SendToCenter(cRequest);
                LogHelper.Debug("SendToClient接收数据: =>ip" + convertedRequestArgs.IP + " 内容：" + NewG3.Framework.Helper.JsonHelper.Encode(cResponse));
                result = work.ClientCallBack(cResponse);
            }
            catch (Exception e)
            {
                // Any failure here is only logged, whether in resolving, converting, sending or
                // the callback, and the caller then receives null instead of an error response.
                LogHelper.Exception(e);
            }
            return result;
        }
    }
}
