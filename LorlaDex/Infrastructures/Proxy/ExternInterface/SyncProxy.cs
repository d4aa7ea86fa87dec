/*
 * Wraps each center request as a command code plus a JSON body in a CRequest. It sends the request
 * synchronously through the shared PRIREBEXNetParkBox instance to the server IP that instance
 * reports, on EnvironmentInfo.ClientPort9021. Call turns the reply text into the expected type and
 * Send returns the raw text. Both yield null when the reply is missing or unsuccessful, or when
 * sending throws. UploadEvent alone falls back to queuing the serialized request in task_data
 * under "Event_UP" for a later resend.
 */
using FenneTec.PRIREBEXHead;
using FenneTec.PRIREBEXNetParkBox;
using FenneTec.QuateRix;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.Task;
using LorlaDex.Entities.Utility;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LorlaDex.Infrastructures.Proxy.ExternInterface
{
    /// <summary>
    /// 与中心同步业务：请求内容与应答内容都是 JSON 文本（ContextNew），经设备 SDK 送中心的 9021 端口
    /// </summary>
    public class SyncProxy : ISyncProxy
    {
        /// <summary>
        /// One command code per operation, written into the request head; each must match the code
        /// the center expects.
        /// </summary>
        public const ushort ApplyParkLotCmd = 0x8C0;
        public const ushort AreaParkingPlaceCmd = 0x8C1;
        public const ushort OnlineCalcCmd = 0x8C2;
        public const ushort LockCarOutCmd = 0x8C3;
        public const ushort OnlineBillPayCmd = 0x8C4;
        public const ushort FacePayCmd = 0x8C5;
        public const ushort ChangeQrcodeCmd = 0x8C6;
        public const ushort GetCarNoInfoCmd = 0x8C7;
        public const ushort UpdateCarNoInfoCmd = 0x8C8;
        public const ushort UploadEventCmd = 0x8C9;

        /// <summary>
        /// Fetched once per proxy; supplies both the server address and the transport.
        /// </summary>
        private readonly PRIREBEXNetParkBox m_protocol = PRIREBEXNetParkBox.Instance();

        public void ApplyParkLotToCenter(InPortInfo inPortInfo)
        {
            Send(ApplyParkLotCmd, inPortInfo);
        }

        public List<AreaRemainInfo> AreaParkingPlaceRequest(uint deviceId)
        {
            return Call<List<AreaRemainInfo>>(AreaParkingPlaceCmd, deviceId);
        }

        public OnlineCalcSupport CheckSupportOnlineCalc(string credentialNo)
        {
            return Call<OnlineCalcSupport>(OnlineCalcCmd, credentialNo);
        }

        public void NotifyLockCarOut(NotifyLockCarOut notifyLockCarOut)
        {
            Send(LockCarOutCmd, notifyLockCarOut);
        }

        public PayResult OnlineBillPayRequest(UploadOrderParam uploadOrderParam)
        {
            return Call<PayResult>(OnlineBillPayCmd, uploadOrderParam);
        }

        public FacePayReply FacePayRequest(FacePayRequest facePayRequest)
        {
            return Call<FacePayReply>(FacePayCmd, facePayRequest);
        }

        public ChangeQrcodeResponse ChangeQrcodeRequest(ChangeQrcodeRequest request)
        {
            return Call<ChangeQrcodeResponse>(ChangeQrcodeCmd, request);
        }

        public CarNoInfo GetCarNoInfo(string text)
        {
            return Call<CarNoInfo>(GetCarNoInfoCmd, text);
        }

        public bool UpdateCarNoInfo(CarNoInfo carNoInfo)
        {
            // True whenever the center replies with success, even with an empty body, because Send
            // returns "" rather than null in that case.
            return Send(UpdateCarNoInfoCmd, carNoInfo) != null;
        }

        /// <summary> 事件上传（rec_event）；送不到的记入同步任务，由上传线程重发 </summary>
        public void UploadEvent(EventInfo eventInfo)
        {
            // Builds the request separately so that the same CRequest can be serialized into the
            // backlog when sending fails.
            CRequest request = Request(UploadEventCmd, eventInfo);
            if (Send(request) == null)
            {
                string req;
                request.SerializationToBinary(out req);
                // The type name ends in "_UP", the suffix that
                // TaskDataManager.ReadRecordCountNoUpload counts.
                EnvironmentInfo.Dependency.ResolveType<ITaskDataManager>().AddData(req, "Event_UP", eventInfo.EventID, 0);
            }
        }

        /// <summary> 送中心并取应答内容；中心未应答或应答失败时为空 </summary>
        private T Call<T>(ushort cmd, object content) where T : class
        {
            string text = Send(cmd, content);
            // An empty reply is handled like a failure and also gives null.
            return string.IsNullOrEmpty(text) ? null : JsonConvert.DeserializeObject<T>(text);
        }

        /// <summary> 送中心；成功时为应答的 JSON 文本（可为空串），中心未应答或应答失败时为 null </summary>
        private string Send(ushort cmd, object content)
        {
            return Send(Request(cmd, content));
        }

        private CRequest Request(ushort cmd, object content)
        {
            // Reads the server IP on every request, so a changed address takes effect on the next
            // call.
            return new CRequest(PRIREBEXCommonHead.Head(cmd), m_protocol.getServerIP(), EnvironmentInfo.ClientPort9021)
            {
                ContextNew = JsonConvert.SerializeObject(content)
            };
        }

        private string Send(CRequest request)
        {
            try
            {
                CResponse response = m_protocol.SendToCenter(request);
                if (response == null || response.Result != (int)JSIPNTResult.JSIPNT_RET_SUCCESS)
                {
                    return null;
                }
                // Uses ContextNew only when it is a string; any other value yields "", meaning
                // success with no content.
                return response.ContextNew as string ?? "";
            }
            catch (Exception ex)
            {
                // Logs the command code in hex, then swallows the exception so callers get the
                // same null as for an unanswered request.
                EnvironmentInfo.Log.WriteErrorLog("与中心同步失败:" + request.HeadPara.cmd.ToString("X"), ex);
                return null;
            }
        }
    }
}
