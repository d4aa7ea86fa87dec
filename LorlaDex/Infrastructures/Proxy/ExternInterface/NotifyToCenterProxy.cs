/*
 * Sends device reports to the central server and asks it for new versions, using the shared park
 * box client and the server IP read from it. Each method turns its data into a protocol request
 * and sends it. When a debug-mode or update report gets no response, or a response whose Result is
 * not success, the request is serialized to a binary string and stored with the task data manager
 * under a protocol tag ("721_UP" or "712_UP"). A failed version check is not stored; it just
 * returns null.
 */
using FenneTec.QuateRix;
using FenneTec.PRIREBEXEntityConvert.Common;
using FenneTec.PRIREBEXNetParkBox;
using LorlaDex.Adapters.EntityConvert;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.Task;
using LorlaDex.Entities.Utility;
using LorlaDex.UseCases.Maintainance;

namespace LorlaDex.Infrastructures.Proxy.ExternInterface
{
    public class NotifyToCenterProxy:INotifyToCenterProxy
    {
        private readonly PRIREBEXNetParkBox _proxy;
        private readonly string _centerIp;
        private readonly ITaskDataManager _task;

        /// <summary>
        /// The server IP is read once here, so a later change on the park box client is not seen by
        /// this instance. The task manager must already be registered with
        /// EnvironmentInfo.Dependency when this constructor runs.
        /// </summary>
        public NotifyToCenterProxy()
        {
            _proxy = PRIREBEXNetParkBox.Instance();
            _centerIp = _proxy.getServerIP();
            _task = EnvironmentInfo.Dependency.ResolveType<ITaskDataManager>();
        }

        public bool NotifyChangeDebugModeResult(int mode)
        {
            comDebugModeState debugModeState = new comDebugModeState { state = mode };
            CRequest request = cvtProtocol721.cvtToRequest(debugModeState, _centerIp);
            CResponse res = _proxy.SendToCenter(request);
            // A null response is treated the same as an error result. In both cases the request is
            // saved to the task data manager and is not lost.
            if (res == null || res.Result != (int)JSIPNTResult.JSIPNT_RET_SUCCESS)
            {
                string binStr = "";
                request.SerializationToBinary(out binStr);
                _task.AddData(binStr, "721_UP", "", 0);
            }

            // The success test is done again here, so the caller gets false whenever the request
            // was stored.
            return res != null && res.Result == (int)JSIPNTResult.JSIPNT_RET_SUCCESS;
        }


        public bool NotifyUpdateResult(uint deviceId, UpdateEvent updateEvent)
        {
            comCustomerVersion newVersion = new comCustomerVersion();
            // A Result of 0 sends the full version details (compile time, order and customer). Any
            // other Result sends only the version string, with the other fields left at their
            // defaults.
            if (updateEvent.Result == 0)
            {
                newVersion = new comCustomerVersion()
                {
                    version = updateEvent.Version,
                    compileTime = new comUtcTime(updateEvent.CompileTime),
                    orderId = updateEvent.OrderId,
                    customer = updateEvent.Customer
                };
            }
            else
            {
                newVersion.version = updateEvent.Version;
            }

            comVersionUpdateInfo updateInfo = new comVersionUpdateInfo()
            {
                newVersion = newVersion,
                deviceId = deviceId,
                oldVersion = updateEvent.OldVersion,
                strategy = 1,   //手动
                status = updateEvent.Result,
                reason = updateEvent.Reason,
                upgradeTime = new comUtcTime(updateEvent.Eventtime.ToString("yyyy-MM-dd HH:mm:ss"))
            };

            CRequest request = cvtProtocol712.cvtToRequest(updateInfo, _centerIp);
            // This report goes out through UdpSend, while the other two methods use SendToCenter.
            CResponse res = _proxy.UdpSend(request);
            if (res == null || res.Result != (int)JSIPNTResult.JSIPNT_RET_SUCCESS)
            {
                string binStr = "";
                request.SerializationToBinary(out binStr);
                // The device ID is stored as the record key, so stored update results can be told
                // apart per device.
                _task.AddData(binStr, "712_UP", deviceId.ToString(), 0);
            }
            return res != null && res.Result == (int)JSIPNTResult.JSIPNT_RET_SUCCESS;
        }


        public NeedUpdateNotify CheckNewVersion(DeviceInfo devInfo)
        {
            // Stays null unless a success response arrives and is converted.
            NeedUpdateNotify ret = null;

            comDeviceIdInfo devIdInfo = cvtParkingController.ConvertTocomDeviceIdInfo(devInfo);
            CRequest request = cvtProtocol726.cvtToRequest(devIdInfo, _centerIp);
            CResponse res = _proxy.SendToCenter(request);
            if (res != null && res.Result == (int)JSIPNTResult.JSIPNT_RET_SUCCESS)
            {
                var info = cvtProtocol726.cvtFromResponse(res);

                ret = cvtNeedUpdateNotify.ConvertToNeedUpdateNotify(info);
            }

            return ret;
        }
    }
}
