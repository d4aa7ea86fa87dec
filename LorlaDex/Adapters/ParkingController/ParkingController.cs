/*
 * Handles the controller's vehicle-pass event. The registrar binds the adapter to the command
 * string. The adapter then turns each event into a pass record and hands it to one of three use
 * cases: visitor appointment, entry or exit. The lane type comes from the matched controller,
 * while entry versus exit comes from the event's own entryExitType.
 */
using Autofac;
using FenneTec.QuateRix;
using LorlaDex.Entities.CredentialManage;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.Utility;
using LorlaDex.UseCases.EnterOutManage;
using System;

namespace LorlaDex.Adapters.ParkingController
{
    /// <summary>
    /// 控制机发来的业务请求的适配器，按命令号注册给设备 SDK
    /// </summary>
    public class ParkControllerBIZRegistrar
    {
        /// <summary> 车辆通行事件：comBizNodeInfo，entryExitType 0 入场、1 出场 </summary>
        public const string VehicleEventCmd = "8B0";

        public void Register(ContainerBuilder builder)
        {
            // Resolving by the name "8B0" yields a VehiclePassAdapter, and Autofac's default
            // lifetime gives a new instance per resolve.
            builder.RegisterType<VehiclePassAdapter>().Named<PRIREBEXAdapterBase>(VehicleEventCmd);
        }
    }

    /// <summary>
    /// 车辆到达车道：转成通行信息交给入口或出口用例
    /// </summary>
    public class VehiclePassAdapter : PRIREBEXAdapterBase
    {
        public override QuateRix Process(QuateRix request)
        {
            comBizNodeInfo node = request.Context as comBizNodeInfo;
            // Find returns the first controller that matches by sender IP or by deviceId, in list
            // order. With a null node the ID test is false, so only the IP can match.
            Entities.Maintainance.ParkingController controller = EnvironmentInfo.Dependency.ResolveType<IDeviceInfoManager>()
                .GetAllParkingControllers().Find(c => c.IP == request.IP || c.ID == node?.deviceId);
            // Both values are needed below, so the -1 reply skips logging and every use case.
            if (node == null || controller == null)
            {
                return new CResponse { Result = -1, ResultDescription = "未知的控制机或事件" };
            }
            // An event without vehicle info falls back to the credential number, which is then
            // used as plate, credential number and original plate alike.
            string plate = node.vehicleInfo == null ? node.credentialNo : node.vehicleInfo.plateNo;
            // Any entryExitType other than 0 counts as an exit. For exits ParkEventType is the
            // enum's zero value, AllowLeaveCaseOne. PlateColor is 0 when vehicle info is absent.
            VehiclePassInfo passInfo = new VehiclePassInfo
            {
                SerialNo = EnvironmentInfo.Dependency.ResolveType<UCEnterOutRecord>().GetRecordID(),
                CredentialType = EnumCredentialType.车牌,
                CredentialNo = plate,
                Controller = controller,
                Vehicle = new Vehicle { Plate = plate, OriginalPlate = plate, PlateColor = node.vehicleInfo == null ? 0 : (int)node.vehicleInfo.plateColor, Logo = "", VehicleColor = "" },
                EventTime = DateTime.Now,
                EnterOutType = (int)controller.EnterOutType,
                OpenGateStatus = EnumOpenGateStatus.关闭,
                ParkEventType = node.entryExitType == 0 ? EnumParkEventType.Enter : default(EnumParkEventType)
            };
            EnvironmentInfo.Log.WriteInfoLog(string.Format("控制机 {0} 车辆{1}：{2}", controller.IP, node.entryExitType == 0 ? "入场" : "出场", plate));
            // Only entries look up an appointment. When one is found the visitor path runs and
            // passInfo goes unused.
            VisitorAppointmentInfo appointment = node.entryExitType == 0 ? EnvironmentInfo.Dependency.ResolveType<UCVisitorAppointment>().GetAppointmentByCarNO(plate) : null;
            if (appointment != null)
            {
                // 中心推来预约的访客车：按预约访客入场
                EnvironmentInfo.Dependency.ResolveType<UCRequestEnter>().AppVisitorRequestEnter(appointment, controller);
            }
            else if (node.entryExitType == 0)
            {
                EnvironmentInfo.Dependency.ResolveType<UCRequestEnter>().EventInvokor(passInfo);
            }
            else
            {
                EnvironmentInfo.Dependency.ResolveType<UCRequestOut>().EventInvokor(passInfo);
            }
            // The reply reports success once a use case has been called and carries nothing back
            // from that call.
            return new CResponse { Result = (int)JSIPNTResult.JSIPNT_RET_SUCCESS, Context = new comResultItemStatus { status = enmRESULT.SUCCESS } };
        }
    }
}
