/*
 * Answers a snapshot request by reading this machine's server information through MachineHelper
 * and copying it into a comDeviceStatusSnap that carries the requesting device id. The result is
 * returned JSON-encoded inside a CResponse. Process builds the reply, and ConvertData does the
 * field-by-field copy, converting the numeric values to unsigned 32-bit integers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenneTec.QuateRix;
using NewG3.Framework.Helper;
using ValbeNex.Entities.Model;

namespace ValbeNex.Adapters.WebMaster.Down
{
    public class DownEquipmentSnapshotAdapter : PRIREBEXAdapterBase
    {
        public override QuateRix Process(QuateRix request)
        {
            CResponse response = new CResponse();
            // When Context is not a comDeviceIdInfo, `as` gives null. The read of model.deviceId
            // then throws inside the try, so the reply carries Result 20039 and no snapshot.
            comDeviceIdInfo model = request.Context as comDeviceIdInfo;

            comResultItemStatus re = new comResultItemStatus();
            // The status is set up front so the encoded body and response.Result carry the same
            // value. Any exception overwrites Result with 20039 and leaves ContextNew unset.
            re.status = 20299;
            try
            {
                LogHelper.Debug("接收到下发获取快照指令");
                comDeviceStatusSnap convertModel = new comDeviceStatusSnap();
                ProjectServerSnapshot projectServerSnapshot = Entities.Comm.MachineHelper.GetProjectServerInfo();
                ConvertData(projectServerSnapshot, convertModel);
                convertModel.deviceId = model.deviceId;

                re.message = "OK";
                re.context = convertModel;
                // The reply body goes out as a JSON string in ContextNew rather than as an object
                // in Context.
                response.ContextNew = FenneTec.QuateRix.JsonHelper.Encode(re);
                response.Result = re.status;
            }
            catch (Exception exception)
            {
                response.Result = 20039;
                LogHelper.Exception("DownEquipmentSnapshotAdapter Exception:", exception);
            }
            return response;
        }

        /// <summary>
        /// Convert.ToUInt32 throws OverflowException for negative or too-large values, and Process
        /// turns that into a 20039 reply. A null fdiskInfo collection also throws in the foreach.
        /// </summary>
        public void ConvertData(ProjectServerSnapshot projectServerSnapshot, comDeviceStatusSnap model)
        {
            model.cpuInfo = new comCpuStatusSnap();
            model.cpuInfo.model = projectServerSnapshot.cpuInfo.model;
            model.cpuInfo.nucleus = Convert.ToUInt32(projectServerSnapshot.cpuInfo.nucleus);
            model.cpuInfo.percent = projectServerSnapshot.cpuInfo.percent;
            model.menInfo = new comRamStatusSnap();
            model.menInfo.total = Convert.ToUInt32(projectServerSnapshot.menInfo.total);
            model.menInfo.use = Convert.ToUInt32(projectServerSnapshot.menInfo.use);
            model.serverName = projectServerSnapshot.serverName;
            model.ip = projectServerSnapshot.ip;
            model.dir = projectServerSnapshot.dir;

            List<comStorageStatusSnap> fdiskInfos = new List<comStorageStatusSnap>();
            foreach (var item in projectServerSnapshot.fdiskInfo)
            {
                var storage = new comStorageStatusSnap();
                // Math.Abs runs first, so a reported use of -5 is stored as 5 instead of failing
                // the conversion; total has no such step.
                storage.use = Convert.ToUInt32(Math.Abs(item.use));
                storage.dir = item.dir;
                storage.total = Convert.ToUInt32(item.total);
                fdiskInfos.Add(storage);
            }
            model.fdiskInfo = fdiskInfos.ToArray();
            model.remark = "车场智能盒子运行快照";
            model.serverType = Convert.ToUInt32(projectServerSnapshot.serverType);
            model.systemType = projectServerSnapshot.systemType;
        }
    }
}
