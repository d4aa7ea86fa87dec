/*
 * Handles requests that the centre pushes to the box. The registrar names each adapter after a
 * command code, so the adapter for a message can be resolved by that code and its Process called.
 * The two direct adapters read a typed entity from Context. The others share CenterNoticeAdapter,
 * which decodes the JSON text in ContextNew into a notice object, passes it to one use-case method
 * and turns the boolean result into the answer. A successful request answers 0 and a failed one
 * -1, whether the value is read from Result or through CheckResponseStatus.
 */
using Autofac;
using FenneTec.QuateRix;
using LorlaDex.Entities.CredentialManage;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.EnterOutManage.Trustee;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.Utility;
using LorlaDex.UseCases.EnterOutManage;
using Newtonsoft.Json;
using System;

namespace LorlaDex.Adapters.CenterService
{
    /// <summary>
    /// 中心发来的请求的适配器，按命令号注册给设备 SDK。
    /// 8D0–8DE 是中心推给盒子的通知（内容为 JSON 文本，放在 ContextNew），代码里没有写明协议号，是这里定的（见 README）
    /// </summary>
    public class CenterServerRegistrar
    {
        public void Register(ContainerBuilder builder)
        {
            // Each adapter is registered under its command code as text, for example "775" for
            // remote gate control; if one name were registered twice, Autofac would resolve the
            // last registration.
            builder.RegisterType<TrusteeBussinessAdapter>().Named<PRIREBEXAdapterBase>("771");
            builder.RegisterType<RemoteOperateAdapter>().Named<PRIREBEXAdapterBase>("775");
            builder.RegisterType<TrusteeConfirmAdapter>().Named<PRIREBEXAdapterBase>("8D0");
            builder.RegisterType<CancelTrusteeConfirmAdapter>().Named<PRIREBEXAdapterBase>("8D1");
            builder.RegisterType<VisitorAppointmentAdapter>().Named<PRIREBEXAdapterBase>("8D2");
            builder.RegisterType<AddSlotBookAdapter>().Named<PRIREBEXAdapterBase>("8D3");
            builder.RegisterType<DeleteSlotBookAdapter>().Named<PRIREBEXAdapterBase>("8D4");
            builder.RegisterType<WithHoldAdapter>().Named<PRIREBEXAdapterBase>("8D5");
            builder.RegisterType<PlaceShareAdapter>().Named<PRIREBEXAdapterBase>("8D6");
            builder.RegisterType<AreaParkingPlaceAdapter>().Named<PRIREBEXAdapterBase>("8D7");
            builder.RegisterType<InPortResultAdapter>().Named<PRIREBEXAdapterBase>("8D8");
            builder.RegisterType<OnlineCalcStateAdapter>().Named<PRIREBEXAdapterBase>("8D9");
            builder.RegisterType<CloudDiscountAdapter>().Named<PRIREBEXAdapterBase>("8DA");
            builder.RegisterType<CloudPaymentAdapter>().Named<PRIREBEXAdapterBase>("8DB");
            builder.RegisterType<PlateUnLockAdapter>().Named<PRIREBEXAdapterBase>("8DC");
            builder.RegisterType<VIPPassAdapter>().Named<PRIREBEXAdapterBase>("8DD");
            builder.RegisterType<ChargingStandardAdapter>().Named<PRIREBEXAdapterBase>("8DE");
        }
    }

    /// <summary>
    /// 远程坐席（托管）的业务：交给它所指车道的用例（入口或出口），只交一次
    /// </summary>
    public class TrusteeBussinessAdapter : PRIREBEXAdapterBase
    {
        public override QuateRix Process(QuateRix request)
        {
            // Only a Context of type comTrusteeshipBizParam is accepted; any other type, or null,
            // gets Result -1 with no status item.
            comTrusteeshipBizParam param = request.Context as comTrusteeshipBizParam;
            if (param == null)
            {
                return new CResponse { Result = -1, ResultDescription = "托管业务内容为空" };
            }
            // The box's own ID is filled in as the trustee number, and the payload is passed on as
            // the centre sent it.
            TrusteeBussinessInfo info = new TrusteeBussinessInfo { BussinessType = param.businessType, Data = param.data, TrusteeNo = EnvironmentInfo.BoxID.ToString() };
            // Exactly one use case gets the business: enter-side types go to UCRequestEnter, and
            // all others, including unrecognised types, go to UCRequestOut.
            if (IsEnterBussiness(info))
            {
                EnvironmentInfo.Dependency.ResolveType<UCRequestEnter>().ProcessTrusteeBussiness(info);
            }
            else
            {
                EnvironmentInfo.Dependency.ResolveType<UCRequestOut>().ProcessTrusteeBussiness(info);
            }
            // Success is answered once the use-case call returns.
            return new CResponse { Result = (int)JSIPNTResult.JSIPNT_RET_SUCCESS, Context = new comResultItemStatus { status = enmRESULT.SUCCESS } };
        }

        /// <summary> 入口的业务；人工放行与纠正车牌按所指控制机的出入类型（同 UCRemoteOperate） </summary>
        private static bool IsEnterBussiness(TrusteeBussinessInfo info)
        {
            switch (info.BussinessType)
            {
                case "PadEnterOpen":
                case "EnterOpen":
                case "VisitOpen":
                    return true;
                case "OpenGateByPersonFromCenter":
                case "CorrectPlate":
                    // For these two types the target device is named inside Data, so its JSON is
                    // parsed to find the controller. Example: a device of type BothEnterOut routes
                    // to the enter use case, while an unknown device ID routes to exit.
                    OpenGateByPersonFromCenter open = JsonConvert.DeserializeObject<OpenGateByPersonFromCenter>(info.Data.ToString());
                    Entities.Maintainance.ParkingController controller = open == null ? null
                        : EnvironmentInfo.Dependency.ResolveType<IDeviceInfoManager>().GetByDeviceId(open.DeviceId);
                    return controller != null && (controller.EnterOutType == EnumDeviceEntryType.Enter || controller.EnterOutType == EnumDeviceEntryType.BothEnterOut);
                default:
                    return false;
            }
        }
    }

    /// <summary>
    /// 中心远程开闸
    /// </summary>
    public class RemoteOperateAdapter : PRIREBEXAdapterBase
    {
        public override QuateRix Process(QuateRix request)
        {
            comRemoteOperate operate = request.Context as comRemoteOperate;
            // Short-circuit: a missing or wrongly typed Context skips the use case and answers -1.
            bool result = operate != null && EnvironmentInfo.Dependency.ResolveType<UCRemoteOperate>().RemoteOperate(new RemoteControlInfo
            {
                Command = operate.command,
                DeviceID = operate.deviceId,
                From = operate.from,
                OperateMode = operate.operateMode,
                OperatorNO = operate.operatorNo,
                PersonNO = operate.personNo,
                TrascationID = operate.trascationId
            });
            return new CResponse { Result = result ? 0 : -1, Context = new comResultItemStatus { status = result ? enmRESULT.SUCCESS : -1 } };
        }
    }

    /// <summary>
    /// 中心推给盒子的通知：ContextNew 的 JSON 转成 T 交给用例，用例成功即应答成功
    /// </summary>
    public abstract class CenterNoticeAdapter<T> : PRIREBEXAdapterBase where T : class
    {
        public override QuateRix Process(QuateRix request)
        {
            // Starts as failure so that leaving through the catch block reports -1.
            bool result = false;
            try
            {
                // A ContextNew that is not a string is treated as empty text; a null result or
                // malformed JSON ends as failure without calling Handle.
                T data = JsonConvert.DeserializeObject<T>(request.ContextNew as string ?? "");
                result = data != null && Handle(data);
            }
            catch (Exception ex)
            {
                // Exceptions from parsing or from the handler are logged and reported to the
                // centre as -1 instead of reaching the caller.
                EnvironmentInfo.Log.WriteErrorLog(ex);
            }
            // Every notice is logged with the adapter's class name and its outcome.
            EnvironmentInfo.Log.WriteInfoLog(string.Format("中心通知 {0}：{1}", GetType().Name, result ? "成功" : "失败"));
            return new CResponse { Result = result ? (int)JSIPNTResult.JSIPNT_RET_SUCCESS : -1, Context = new comResultItemStatus { status = result ? enmRESULT.SUCCESS : -1 } };
        }

        /// <summary>
        /// Implementations return true only when the notice was applied; that value alone decides
        /// the answer.
        /// </summary>
        protected abstract bool Handle(T data);

        /// <summary>
        /// Resolves the use case from the container on each call, so adapters keep no references
        /// between notices.
        /// </summary>
        protected static TUseCase UseCase<TUseCase>()
        {
            return EnvironmentInfo.Dependency.ResolveType<TUseCase>();
        }
    }

    /// <summary> 坐席确认托管（用例返回 true 表示托管申请已超时，未处理） </summary>
    public class TrusteeConfirmAdapter : CenterNoticeAdapter<RequestTrusteeConfirmInfo>
    {
        protected override bool Handle(RequestTrusteeConfirmInfo data)
        {
            // The negation makes a timed-out request (use case returns true) answer -1 to the
            // centre, and a handled one answer 0.
            return !UseCase<UCTrustee>().RequestTrusteeConfirm(data);
        }
    }

    /// <summary> 坐席解除托管 </summary>
    public class CancelTrusteeConfirmAdapter : CenterNoticeAdapter<RequestTrusteeConfirmInfo>
    {
        protected override bool Handle(RequestTrusteeConfirmInfo data)
        {
            UseCase<UCTrustee>().CancelTrusteeConfirm(data);
            // Always reports success once the use case returns.
            return true;
        }
    }

    /// <summary> 访客预约 </summary>
    public class VisitorAppointmentAdapter : CenterNoticeAdapter<VisitorAppointmentInfo>
    {
        protected override bool Handle(VisitorAppointmentInfo data)
        {
            return UseCase<UCVisitorAppointment>().AddAppointment(data);
        }
    }

    /// <summary> 车位预约 </summary>
    public class AddSlotBookAdapter : CenterNoticeAdapter<SlotBook>
    {
        protected override bool Handle(SlotBook data)
        {
            return UseCase<UCParkingPlaceBook>().AddBook(data);
        }
    }

    /// <summary> 车位预约驶出 </summary>
    public class DeleteSlotBookAdapter : CenterNoticeAdapter<SlotBook>
    {
        protected override bool Handle(SlotBook data)
        {
            return UseCase<UCParkingPlaceBook>().DeleteBook(data);
        }
    }

    /// <summary> 无感代扣信息 </summary>
    public class WithHoldAdapter : CenterNoticeAdapter<WithHoldInfo>
    {
        protected override bool Handle(WithHoldInfo data)
        {
            return UseCase<UCWithHold>().UpdateWithHoldInfo(data);
        }
    }

    /// <summary> 车位共享订单 </summary>
    public class PlaceShareAdapter : CenterNoticeAdapter<PlaceShareInfo>
    {
        protected override bool Handle(PlaceShareInfo data)
        {
            UCPlaceShare placeShare = UseCase<UCPlaceShare>();
            // Tries to add first and updates only when adding returns false, so an order that is
            // already present gets updated; the notice succeeds if either call succeeds.
            return placeShare.AddPlaceShare(data) || placeShare.UpdatePlaceShare(data);
        }
    }

    /// <summary> 区域剩余车位：存库、通知界面，并由下载线程下发入口控制机（833） </summary>
    public class AreaParkingPlaceAdapter : CenterNoticeAdapter<AreaParkingPlaceStatisticsInfo>
    {
        protected override bool Handle(AreaParkingPlaceStatisticsInfo data)
        {
            return UseCase<UCAreaParkingPlace>().UpdateParkingPlaceStatistics(data);
        }
    }

    /// <summary> 满位申请入场的结果（rec_in_port，入口等待时读取） </summary>
    public class InPortResultAdapter : CenterNoticeAdapter<InPortInfo>
    {
        protected override bool Handle(InPortInfo data)
        {
            // Acknowledged as success once Add returns.
            UseCase<IInPortInfoManager>().Add(data);
            return true;
        }
    }

    /// <summary> 实时计费状态 </summary>
    public class OnlineCalcStateAdapter : CenterNoticeAdapter<OnlineCalcState>
    {
        protected override bool Handle(OnlineCalcState data)
        {
            return UseCase<UCOnlineCalc>().UpdateOnlineCalcState(data);
        }
    }

    /// <summary> 云端优惠券 </summary>
    public class CloudDiscountAdapter : CenterNoticeAdapter<CloudDiscount>
    {
        protected override bool Handle(CloudDiscount data)
        {
            return UseCase<UCCloudDiscount>().AddDiscountRec(data);
        }
    }

    /// <summary> 云支付：中心收到的缴费记为已同步的云支付账单，出口等待缴费时反查（TraceCloudBill）到它 </summary>
    public class CloudPaymentAdapter : CenterNoticeAdapter<Bill>
    {
        protected override bool Handle(Bill data)
        {
            return UseCase<UCEnterOutRecord>().SaveSyncChargeRecord(data);
        }
    }

    /// <summary> 车牌解锁：出口等待中的任务号与锁车信息 </summary>
    public class PlateUnLockAdapter : CenterNoticeAdapter<PlateUnLockAdapter.UnLockNotice>
    {
        /// <summary>
        /// Shape of the notice JSON: the waiting exit task's ID and the lock details, matched by
        /// property name.
        /// </summary>
        public class UnLockNotice
        {
            public string TaskID { get; set; }

            public PlateLockInfo LockInfo { get; set; }
        }

        protected override bool Handle(UnLockNotice data)
        {
            return UseCase<UCRequestOut>().UnLock(data.TaskID, data.LockInfo);
        }
    }

    /// <summary> VIP 车辆通行：所指车道上的车牌 </summary>
    public class VIPPassAdapter : CenterNoticeAdapter<VIPPassAdapter.VIPPassNotice>
    {
        public class VIPPassNotice
        {
            public uint DeviceId { get; set; }

            public string Plate { get; set; }
        }

        protected override bool Handle(VIPPassNotice data)
        {
            // An unknown DeviceId answers -1 without calling the VIP use case.
            Entities.Maintainance.ParkingController controller = UseCase<IDeviceInfoManager>().GetByDeviceId(data.DeviceId);
            // The pass is built as a plate credential with both plate fields set from the notice,
            // a fresh record serial number, the controller's own enter/out type, the current time
            // and the gate marked closed.
            return controller != null && UseCase<UCVIPVehicleRequestPass>().VIPVehicleRequestPass(new VehiclePassInfo
            {
                SerialNo = UseCase<UCEnterOutRecord>().GetRecordID(),
                Controller = controller,
                CredentialNo = data.Plate,
                CredentialType = EnumCredentialType.车牌,
                Vehicle = new Vehicle { Plate = data.Plate, OriginalPlate = data.Plate, Logo = "", VehicleColor = "" },
                EventTime = DateTime.Now,
                EnterOutType = (int)controller.EnterOutType,
                OpenGateStatus = EnumOpenGateStatus.关闭
            });
        }
    }

    /// <summary> 收费标准通知：ConfigFilePath 为收费标准文件的地址，下载后登记 </summary>
    public class ChargingStandardAdapter : CenterNoticeAdapter<ChargingStandardInfo>
    {
        protected override bool Handle(ChargingStandardInfo data)
        {
            return UseCase<UCChargingStandard>().AddChargingStandardInfo(data);
        }
    }
}
