/*
 * Drives a vehicle's entry through a lane controller. An incoming pass record is authenticated by
 * a chained validation manager and turned into an EnterInfo. The record is then either opened and
 * saved automatically, or parked in EnterBacklogCache until an operator, a pad or the center
 * approves or cancels it. VehicleRequestEnter is the main path; EventInvokor, the visitor entry
 * methods and the full-slot application callback all feed into it, while OfflineRecordSave stores
 * records whose gate was handled elsewhere. Instance state shared between calls includes the
 * per-device failed-pass map, the full-slot waiting list, one stopwatch and a view notifier that
 * follows trustee status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using NewG3.Framework.Helper;
using LorlaDex.Entities.CredentialManage;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.EnterOutManage.ValidationManage;
using LorlaDex.Entities.EnterOutManage.WebApi;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.OperatorManage;
using LorlaDex.Entities.Task;
using LorlaDex.Entities.Utility;
using LorlaDex.UseCases.Maintainance;
using LorlaDex.UseCases.OperatorManage;
using System.Diagnostics;
using LorlaDex.Entities.EnterOutManage.Trustee;

namespace LorlaDex.UseCases.EnterOutManage
{
    /// <summary>
    /// Entry paths finish by calling ProcessEnding with the record ID after a save, an
    /// authentication failure, a pad hand-off or a cancel. Between AskOpenGate and OK or Cancel, a
    /// record waits in EnterBacklogCache under that same ID.
    /// </summary>
    public class UCRequestEnter : UCRequestBase
    {
        #region 成员变量声明

        // 1.外部短语句柄

        /// <summary>
        /// 记录出入场告警存储句柄
        /// </summary>
        private IEnterManager m_enterManage;

        /// <summary>
        /// 骑缝章数据接口
        /// </summary>
        private IOutInfoManager m_outInfoManager;

        /// <summary>
        /// 下位机直接通讯接口
        /// </summary>
        private IParkingControllerProxy m_parkingControllerProxy;

        /// <summary>
        /// 图片处理方式句柄
        /// </summary>
        private IPictureProcessManager m_pictureManager;
        
        /// <summary>
        /// View notifier used for messages, pending-entry cards and monitor rows. The constructor,
        /// the trustee notification and ChangeCloudSeatMode each swap it between two named
        /// registrations, and most callers check it for null before use.
        /// </summary>
        private INotifyMsg m_notifyToView;

        /// <summary>
        /// 计费规则及规则查找句柄
        /// </summary>
        private IPassageRules m_passageRuleManager;

        /// <summary>
        /// 当前操作员查询器
        /// </summary>
        private IOperator m_operator;

        /// <summary>
        /// 人员数据查询处理句柄
        /// </summary>
        private IPersonManager m_Person;

        /// <summary>
        /// 区域泊位记录器
        /// </summary>
        private UCAreaParkingPlace m_AreaParkingPlace;

        /// <summary>
        /// 车位共享接口
        /// </summary>
        private UCPlaceShare m_ucPlaceShare;

        /// <summary>
        /// 请求记录接收队列操作句柄
        /// </summary>
        private UCRequestBuffer m_ucRequestEnterBuffer;

        /// <summary>
        /// 已入场记录查询句柄
        /// </summary>
        private UCEnterOutRecord m_ucEnterOutRecord;

        /// <summary>
        /// 参数管理句柄
        /// </summary>
        private IParkingControllerParamManager m_pcpManager;

        /// <summary>
        /// 显控音控句柄
        /// </summary>
        private UCDisplayAndSound m_ucDisplayAndSound;

        /// <summary>
        /// 访客处理句柄
        /// </summary>
        private UCVisitorPermitThrough m_UCVisitorRequest;

        /// <summary>
        /// 临时车预约句柄
        /// </summary>
        private UCVisitorAppointment m_UCAppoint;

        /// <summary>
        /// VIP车请求及放行句柄
        /// </summary>
        private UCVIPVehicleRequestPass m_VIPRequestPass;

        /// <summary>
        /// 临时车预约管理句柄
        /// </summary>
        private IVisitorManager m_visitorManager;

        /// <summary>
        /// 请求检验接口
        /// </summary>
        private ICheckValidationManager m_checkValidationManager;

        /// <summary>
        /// 入出口设备管理句柄
        /// </summary>
        private IDeviceInfoManager m_parkingControllerManager;

        /// <summary>
        /// 套餐信息管理句柄
        /// </summary>
        private ISetMealManager m_setMealManager;

        /// <summary>
        /// 记录处理完毕时的回调
        /// </summary>
        private Action m_processEndingCallback;

        /// <summary>
        /// 满位申请车位句柄
        /// </summary>
        private UCRequestEnterApplyLot m_requestEnterApply;

        /// <summary>
        /// 托管信息获取句柄
        /// </summary>
        private TrusteeInfo m_trusteeInfo;

        /// <summary>
        /// 托管通用处理句柄
        /// </summary>
        private UCTrustee m_ucTrustee;

        /// <summary>
        /// 备案锁定接口
        /// </summary>
        private IPlateLockManager m_plateLockManager;

        /// <summary>
        /// 车辆通行请求中心待异步发送记录句柄
        /// </summary>
        private ISyncProxy m_syncProxy;

        /// <summary>
        /// 远程接口请求
        /// </summary>
        private IWebApiProxy m_webApiProxy;

        /// <summary>
        /// 凭证管理句柄
        /// </summary>
        private ICredentialManager m_credentialManager;

        /// <summary>
        /// 停车业务记录逻辑管理
        /// </summary>
        private IParkBllLogsManager m_parkBllLogsManager;

        /// <summary>
        /// 事件处理句柄
        /// </summary>
        private UCEvent m_ucEvent;
        /// <summary>
        /// Callback that RefreshView uses to update the pending-entry card when trustee status is
        /// off; it is set through SetCallBack and may stay null.
        /// </summary>
        private System.Action<AccountReveiveableViewInfo, bool> m_refreshViewCallBack;
        /// <summary>
        /// One stopwatch shared by the timing logs of OfflineRecordSave, VehicleRequestEnter,
        /// AutoOpenGate, SaveAndShowRecord and ChangePlate. Any Restart inside a nested call also
        /// resets the reading that the calling method logs afterwards.
        /// </summary>
        private System.Diagnostics.Stopwatch m_stopwatch = new System.Diagnostics.Stopwatch();
        
        /// <summary>
        /// 设备状态业务处理句柄
        /// </summary>
        private UCDeviceStatus m_ucDeviceStatus;

        /// <summary>
        /// Last device snapshot taken by IsHaveCar; it is replaced on every call.
        /// </summary>
        private List<ParkingController> m_lstDevice;
        /// <summary>
        /// Pass records waiting for a full-slot slot application. CheckValid removes any earlier
        /// entry with the same credential number before adding, so there is at most one per number,
        /// and the apply-success handler removes it after re-entry.
        /// </summary>
        private List<VehiclePassInfo> lstFullSlotPassInfo = new List<VehiclePassInfo>();
        /// <summary>
        /// Last pass that failed authentication, keyed by controller ID. VehicleRequestEnter uses
        /// it to drop a no-plate scan on the same device that arrives within HaveNoCarWaitSeconds,
        /// and removes the key after any successful authentication on that device.
        /// </summary>
        private Dictionary<uint, VehiclePassInfo> _dicNgPassInfo = new Dictionary<uint, VehiclePassInfo>();

      
        #endregion

        /// <summary>
        /// 构建实例
        /// </summary>
        /// <param name="enterManage"></param>
        /// <param name="outManager"></param>
        /// <param name="parkingControllerProxy"></param>
        /// <param name="pictureProcessing"></param>
        public UCRequestEnter(IVisitorManager visitorManager, ICredentialManager credentialManager, IPlateLockManager plateLockManager, IEnterManager enterManage, IOutInfoManager outManager, IParkingControllerProxy parkingControllerProxy, IPictureProcessManager pictureProcessing, IPassageRules passageRuleManager, IOperator operators, IParkingControllerParamManager pcpManager, ISyncProxy syncProxy, IDeviceInfoManager prkController, ISetMealManager setMealManager, IPersonManager person, IWebApiProxy webApiProxy, IRequstAuthenticationProxy requestAuthenticationProxy, IParkBllLogsManager parkBllLogsManager,UCAreaParkingPlace areaparkingplace)
        {
            this.m_visitorManager = visitorManager;
            this.m_credentialManager = credentialManager;

            m_outInfoManager = outManager;

            m_webApiProxy = webApiProxy;

            m_plateLockManager = plateLockManager;

            this.m_enterManage = enterManage;

            this.m_parkingControllerProxy = parkingControllerProxy;

            this.m_pictureManager = pictureProcessing;

            this.m_passageRuleManager = passageRuleManager;

            this.m_operator = operators;

            m_syncProxy = syncProxy;

            this.m_parkingControllerManager = prkController;

            this.m_Person = person;

            // The UC* use cases are resolved from the dependency container here, while the
            // interfaces above arrive as constructor arguments.
            this.m_ucEvent = EnvironmentInfo.Dependency.ResolveType<UCEvent>();

            this.m_UCVisitorRequest = EnvironmentInfo.Dependency.ResolveType<UCVisitorPermitThrough>();

            this.m_UCAppoint = EnvironmentInfo.Dependency.ResolveType<UCVisitorAppointment>();

            this.m_VIPRequestPass = EnvironmentInfo.Dependency.ResolveType<UCVIPVehicleRequestPass>();
            this.m_ucPlaceShare = EnvironmentInfo.Dependency.ResolveType<UCPlaceShare>();

            this.m_ucRequestEnterBuffer = EnvironmentInfo.Dependency.ResolveType<UCRequestBuffer>();

            this.m_ucEnterOutRecord = EnvironmentInfo.Dependency.ResolveType<UCEnterOutRecord>();

            this.m_ucDisplayAndSound = EnvironmentInfo.Dependency.ResolveType<UCDisplayAndSound>();

            m_parkBllLogsManager = parkBllLogsManager;

            this.m_pcpManager = pcpManager;

            // Builds the four-link validation chain. LoadCheckValidationManager is virtual and
            // runs inside this constructor, so an override executes before any derived constructor
            // body has run.
            this.m_checkValidationManager = LoadCheckValidationManager();

            this.m_setMealManager = setMealManager;

            this.m_ucTrustee = EnvironmentInfo.Dependency.ResolveType<UCTrustee>();
            // Trustee info is read once here and is refreshed only by the OnTrusteeNotify handler
            // subscribed next. GetEnterInfo, OfflineRecordSave and RefreshView read this cached
            // copy.
            this.m_trusteeInfo = m_ucTrustee.GetTrusteeInfo();
            
            m_ucTrustee.OnTrusteeNotify += this.m_ucTrustee_OnTrusteeNotify;

            m_AreaParkingPlace = areaparkingplace;

            // The notifier follows trustee status: one named registration when trustee status is
            // on, the other when it is off. The notify handler repeats the same choice.
            if (m_trusteeInfo.TrusteeStatus)
            {
                this.m_notifyToView = EnvironmentInfo.Dependency.ResolveType<INotifyMsg>("jalvitix");
            }
            else
            {
                this.m_notifyToView = EnvironmentInfo.Dependency.ResolveType<INotifyMsg>("lorladex");
            }
        }

        /// <summary>
        /// Handler for trustee changes. It re-reads trustee info and re-picks the notifier with the
        /// constructor's rule, so later records get the new TrusteeFlag and operator choice.
        /// </summary>
        private void m_ucTrustee_OnTrusteeNotify()
        {
            m_trusteeInfo = m_ucTrustee.GetTrusteeInfo();
            if (m_trusteeInfo.TrusteeStatus)
            {
                this.m_notifyToView = EnvironmentInfo.Dependency.ResolveType<INotifyMsg>("jalvitix");
            }
            else
            {
                this.m_notifyToView = EnvironmentInfo.Dependency.ResolveType<INotifyMsg>("lorladex");
            }
        }

        /// <summary>
        /// Selects the trustee-side notifier only when cloud seating is enabled and the flag is
        /// true; every other combination falls through to the default registration.
        /// ProcessTrusteeBussiness passes false, so each center message switches back to the
        /// default notifier.
        /// </summary>
        private void ChangeCloudSeatMode(bool isCloudSeatMode)
        {
            if (EnvironmentInfo.EnabledCloudSeat)
            {
                if (isCloudSeatMode)
                {
                    this.m_notifyToView = EnvironmentInfo.Dependency.ResolveType<INotifyMsg>("jalvitix");
                    return;
                }
            }

            this.m_notifyToView = EnvironmentInfo.Dependency.ResolveType<INotifyMsg>("lorladex");
        }

        /// <summary>
        /// Runs when a full-slot slot application succeeds. It finds the waiting pass by credential
        /// number; when no pass is found, nothing happens.
        /// </summary>
        private void m_requestEnterApply_OnApplySuccess(string credentialNo)
        {
            var enterInfo = lstFullSlotPassInfo.FirstOrDefault(x => x.CredentialNo == credentialNo);
            if (enterInfo != null)
            {
                if (m_notifyToView != null)
                {
                    m_notifyToView.ShowMsg(EnumMsgType.Info, string.Format("设备:{0} 车牌:{1} 满位申请车位成功", enterInfo.Controller.Name, enterInfo.CredentialNo));
                }

                // Clearing SoundFlag and setting IsSoltFullAllowEnter lets the repeated
                // authentication carry the full-slot allowance into CheckValidationState.
                // EventTime is reset so the entry time is the moment of approval, not the first
                // capture.
                enterInfo.SoundFlag = false;
                enterInfo.IsSoltFullAllowEnter = true;

                enterInfo.EventTime = DateTimeHelper.CurrentTime;
                VehicleRequestEnter(enterInfo);

                // Every waiting entry with this credential number is removed once the re-entry
                // call has returned.
                lstFullSlotPassInfo.RemoveAll(x => x.CredentialNo == credentialNo);
            }
        }

        /// <summary>
        /// Entry point for queued pass records. The switch has only a default branch, so every
        /// EnterOutType goes to VehicleRequestEnter. Exceptions are logged and not rethrown, so one
        /// bad record does not propagate to the caller.
        /// </summary>
        public override void EventInvokor(VehiclePassInfo passInfo)
        {
            try
            {
                string message = string.Format("车牌:{0} UCRequestEnter收到入场记录，开始处理", passInfo.CredentialNo);
                AddBllLogs(passInfo.CredentialNo, message);
                switch (passInfo.EnterOutType)
                {
                    default:
                        VehicleRequestEnter(passInfo);
                        break;
                }
            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Writes the message to the warning log and to the parking business log, with level 1 for
        /// the plate. Failures are caught and logged, so a logging error does not interrupt entry
        /// processing.
        /// </summary>
        private void AddBllLogs(string plate, string content)
        {
            try
            {
                EnvironmentInfo.Log.WriteWarnLog(content);
                m_parkBllLogsManager.AddLog(plate, content, 1);
            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 脱机记录保存
        /// </summary>
        /// <param name="passInfo"></param>
        public void OfflineRecordSave(VehiclePassInfo passInfo)
        {
            // Handles records whose gate decision was already made: cached, offline, or opened by
            // the controller. It builds the record directly from the pass without the validation
            // chain, does not open the gate here, and saves at once.
            m_stopwatch.Restart();
            string message = string.Format("车牌:{0} 从缓存库中提取的记录或者脱机记录或者已开闸记录，走脱机处理流程", passInfo.CredentialNo);
            m_parkBllLogsManager.AddLog(passInfo.CredentialNo, message, 1);
            // A zero set meal index is replaced with 54 before the lookup below, so GetByIndex is
            // not called with 0 from this method.
            if (passInfo.SetMealIndex == 0)
            {
                passInfo.SetMealIndex = 54;
            }
            // The owner falls back to the temporary person when the credential number has no
            // owner. The operator is the one named on the pass, or the current operator when none
            // is given. TrusteeFlag follows the cached trustee status, and place sharing is on
            // only when a share order number is present.
            EnterInfo enterInfo = new EnterInfo()
            {
                ID = passInfo.SerialNo,
                Credential = new CredentialInfo()
                {
                    No = passInfo.CredentialNo,
                    Type = passInfo.CredentialType,
                    State = EnumCredentialState.Valid,
                    Plate = passInfo.Vehicle.Plate,
                    Owner = m_Person.GetByCredentialNO(passInfo.CredentialNo) ?? m_Person.GetTempPersonnel()
                },
                BoxID = EnvironmentInfo.BoxID,
                Operator = string.IsNullOrEmpty(passInfo.OperatorNo) ? m_operator.CurrentOperator : m_operator.GetOperatorByNO(passInfo.OperatorNo),
                EnterOutType = passInfo.EnterOutType,
                ParkingController = passInfo.Controller,
                EnterTime = passInfo.EventTime,
                EventType = passInfo.ParkEventType,
                Flags = new RecordFlags()
                {
                    ExtendFlag = passInfo.ExtendFlag,
                    OfflineFlag = passInfo.OfflineFlag,
                    TrusteeFlag = m_trusteeInfo.TrusteeStatus ? 1 : 0
                },
                PlaceShareInfo = new PlaceShareInfo()
                {
                    ShareOrderID = passInfo.ShareOrderNo ?? "",
                    PlaceShareFlag = !string.IsNullOrEmpty(passInfo.ShareOrderNo),
                    PlaceShareEvent = enumPlaceShareEvent.EnterUnShareEvent
                },
                PlateColor = passInfo.Vehicle.PlateColor,
                Logo = passInfo.Vehicle.Logo,
                VehicleColor = passInfo.Vehicle.VehicleColor,
                CredibleDegree = passInfo.CredibleDegree,
                EnterPicturePath = passInfo.PicturePath,
                Plate = passInfo.Vehicle.Plate,
                OriginalPlate = passInfo.Vehicle.OriginalPlate
            };

            enterInfo.SetMeal = m_setMealManager.GetByIndex(passInfo.SetMealIndex);

            // A big vehicle on a WithoutPass set meal gets the configured big-car set meal
            // instead, but only when plate-colour fee calculation is enabled.
            if (enterInfo.SetMeal.SetMealType == EnumSetMealType.WithoutPass &&
                EnvironmentInfo.EnablePlateColorCalcFees &&
                passInfo.Vehicle.IsBigCar())
            {
                enterInfo.SetMeal = m_setMealManager.GetByIndex(EnvironmentInfo.BigCarSetMealId);
            }

            // The event type then overrides this. VIP always takes set meal 54, even after a
            // big-car swap. A visitor with an appointment for this number gets a visitor
            // credential. ColudVip marks the record as a booked slot, which later keeps
            // SaveAndShowRecord from updating area counts.
            if (passInfo.ParkEventType == EnumParkEventType.VIP)
            {
                enterInfo.SetMeal = m_setMealManager.GetByIndex(54);
            }
            else if(passInfo.ParkEventType == EnumParkEventType.Visitor)
            {
                var visitorInfo = m_visitorManager.GetAppointmentByCarNO(enterInfo.Credential.No);
                if(visitorInfo != null)
                {
                    enterInfo.Credential = m_credentialManager.GetVisitorCredentialInfo(visitorInfo);
                }
            }
            else if (passInfo.ParkEventType == EnumParkEventType.ColudVip)
            {
                enterInfo.IsBookSlot = true;
            }

            // The lock check runs on the built record and may change its EventType to LockCarIn
            // before the offline branch below reads EventType.
            IsLock(enterInfo);

            CheckValidSdk(passInfo, false, new CheckValidationState());

            CommHelper.ProcessPicture(passInfo, enterInfo.Operator.OperatorName);

            // Both flags zero means the controller already opened the gate online. The vehicle is
            // shown, a ShareEnter record is checked against place sharing, and the record is saved
            // with a monitor row.
            if (passInfo.OfflineFlag == 0 && passInfo.ExtendFlag == 0)
            {
                ShowVehicleInfo(passInfo);

                if (passInfo.ParkEventType == EnumParkEventType.ShareEnter)
                {
                    PlaceShareValidationManager.IsCarPlaceShare(enterInfo);
                }

                enterInfo.Remark = "下位机已开闸";
                SaveAndShowRecord(enterInfo);
            }
            else
            {
                // Offline or extended records: a plain Enter with OfflineFlag 1 becomes
                // OfflineEnter, and other event types keep their value. The record is saved
                // without a monitor row.
                if (passInfo.OfflineFlag == 1)
                {
                    if (enterInfo.EventType == EnumParkEventType.Enter)
                    {
                        enterInfo.EventType = EnumParkEventType.OfflineEnter;
                    }
                }
                enterInfo.Remark = "脱机直接保存";
                SaveAndShowRecord(enterInfo, false);
                // If an exit for this entry already exists, the entry is marked gone at once.
                // EnterOutType 3 matches the exit by plate and entry time; when that plate check
                // fails, the else branch still tries the match by record ID, which is the only
                // check for other types.
                if (enterInfo.EnterOutType == 3
                    && m_outInfoManager.IsOutByPlate(enterInfo.ID, enterInfo.Credential.No, enterInfo.EnterTime))
                {
                    m_enterManage.SetWasGone(enterInfo.ID);
                }
                else if (m_outInfoManager.IsOut(enterInfo.ID))
                {
                    m_enterManage.SetWasGone(enterInfo.ID);
                }
            }

            m_stopwatch.Stop();
            message = string.Format("设备:{0} 车牌:{1} 脱机流程处理完成，耗时:{2}ms", passInfo.Controller.Name,
                passInfo.CredentialNo, m_stopwatch.ElapsedMilliseconds.ToString());
            AddBllLogs(passInfo.CredentialNo, message);
        }

        private void SetProcessEndingCallback(Action callback)
        {
            m_processEndingCallback = callback;
        }

        /// <summary>
        /// Tells the request buffer that this record ID is finished by setting its ending flag to
        /// true. It is called on save, on authentication failure, on pad hand-off and on cancel.
        /// </summary>
        private void ProcessEnding(string recordID)
        {
            m_ucRequestEnterBuffer.ProcessEndingUpdateFlag(true, recordID);
        }

        /// <summary>
        /// Main entry path for a pass record. The steps run in this order: duplicate no-plate
        /// filter, record ID, device backlog, snapshot, authentication, failure bookkeeping, record
        /// build, lock-record lookup, lock check. EnterPark then either opens the gate or waits for
        /// confirmation.
        /// </summary>
        public void VehicleRequestEnter(VehiclePassInfo enterInfo)
        {
            ShowVehicleInfo(enterInfo);

            VehiclePassInfo NgPassInfo;
            // A no-plate scan on a device whose last pass failed is dropped if that failure is
            // younger than HaveNoCarWaitSeconds. Example: with 30 seconds, a failure at 0 s and a
            // scan at 20 s gives 20 < 30, so the scan ends with an UnRegisterCard sound. A scan at
            // 31 s goes on normally.
            if (enterInfo.CredentialType == EnumCredentialType.NoPlateCar &&
              _dicNgPassInfo.TryGetValue(enterInfo.Controller.ID, out NgPassInfo))
            {
                if (NgPassInfo != null &&
                     DateTimeHelper.CurrentTime.Subtract(NgPassInfo.EventTime).TotalSeconds < EnvironmentInfo.HaveNoCarWaitSeconds)
                {
                    EnvironmentInfo.Log.WriteWarnLog(string.Format("车牌:{0} 为鉴权失败的记录，此次无牌车扫码记录不处理", NgPassInfo.CredentialNo));
                    ProcessEnding(enterInfo.SerialNo);
                    Sound(EnumSound.UnRegisterCard, enterInfo);
                    return;
                }
            }

            // A record ID is generated only when the controller sent none. The same SerialNo later
            // becomes the EnterInfo ID, the backlog cache key and the ProcessEnding key.
            if (string.IsNullOrEmpty(enterInfo.SerialNo))
            {
                enterInfo.SerialNo = m_ucEnterOutRecord.GetRecordID();
            }

            // Marks the device as holding this pass. Within this class, the entry is removed by
            // SaveAndShowRecord and RemoteOperateEnter.
            DeviceBacklogCache.Set(enterInfo.Controller.ID, enterInfo);

            bool isFailed = false;

            m_stopwatch.Restart();
            // A lane snapshot is requested only when the pass has no picture. It is taken before
            // authentication, so the picture path is already set when CheckValid builds event
            // records.
            if (string.IsNullOrEmpty(enterInfo.PicturePath))
            {
                enterInfo.PicturePath = m_parkingControllerProxy.RequestSnap(enterInfo.Controller, 2);
            }
            
            // CheckValid may rewrite CredentialNo, plate, set meal, person, ChangingId and
            // ParkEventType on the pass. isFailed is true both for a refused pass and for a
            // full-slot application that is still pending.
            CheckValidationState state = CheckValid(enterInfo, out isFailed);

            // A visitor match found during authentication sets the event type to Visitor.
            // GetEnterInfo copies it, and IsConfirmOpenGate then exempts the record from manual
            // confirmation.
            if (state.IsVisitor)
            {
                enterInfo.ParkEventType = EnumParkEventType.Visitor;
            }

            m_stopwatch.Stop();
            string message = string.Format("车牌:{0} 鉴权耗时{1}ms", enterInfo.CredentialNo, m_stopwatch.ElapsedMilliseconds.ToString());
            AddBllLogs(enterInfo.CredentialNo, message);

            // On failure, the pass replaces any earlier failure for the same controller, so only
            // the latest one feeds the no-plate filter. The record is ended without saving.
            if (isFailed)
            {
                if (_dicNgPassInfo.TryGetValue(enterInfo.Controller.ID, out NgPassInfo))
                {
                    _dicNgPassInfo[enterInfo.Controller.ID] = enterInfo;
                }
                else
                {
                    _dicNgPassInfo.Add(enterInfo.Controller.ID, enterInfo);
                }
                ProcessEnding(enterInfo.SerialNo);
                message = string.Format("车牌:{0} 鉴权失败，流程结束", enterInfo.CredentialNo);
                AddBllLogs(enterInfo.CredentialNo, message);
                return;
            }
            else
            {
                // A successful authentication forgets the device's last failure, which lets the
                // next no-plate scan through at once.
                _dicNgPassInfo.Remove(enterInfo.Controller.ID);
            }

            EnterInfo info = GetEnterInfo(enterInfo, state, true);

            // IsManual is copied because IsConfirmOpenGate skips manual confirmation for manual
            // records.
            info.IsManual = enterInfo.IsManual;

            // A set meal mismatch between controller and database is only logged, and manual
            // records skip the log. The record uses the state's set meal, because GetEnterInfo
            // takes it from state.
            if (enterInfo.SetMealIndex != state.SetMealResult.ID && !enterInfo.IsManual)
            {
                message = string.Format("设备:{0} 车牌:{1} 下位机上传的套餐类型与上位机数据库中的套餐类型不一致", enterInfo.Controller.Name, enterInfo.CredentialNo);
                AddBllLogs(enterInfo.CredentialNo, message);
            }
            
            // For CarLock events, the matching earlier enter record is looked up and attached to
            // the event. The center is tried first, with search type 1 by plate and EnterOutType,
            // and only its first record is used. The local store is used when the center returns a
            // non-zero code or no records, or when online requests are off.
            if (info.EventType == EnumParkEventType.CarLock)
            {
                if (EnvironmentInfo.OnLineRequest)
                {
                    SearchMatchedParameter sp = new SearchMatchedParameter();
                    sp.Plate = enterInfo.CredentialNo;
                    sp.IoType = enterInfo.EnterOutType.ToString();
                    sp.SearchType = 1;
                    ReturnData<SearchMatchedResult> data = m_webApiProxy.SearchMatchedEnterRecord(sp);
                    if (data.Code == 0)
                    {
                        var enterInfos = data.Data.EnterInfos;
                        if (enterInfos.Count > 0)
                        {
                            m_ucEvent.SendEnterOutEvent(
                                info,
                                enterInfos[0]);
                        }
                        else
                        {
                            GetEnterRecordFromDB(enterInfo, info);
                        }
                    }
                    else
                    {
                        GetEnterRecordFromDB(enterInfo, info);
                    }
                }
                else
                {
                    GetEnterRecordFromDB(enterInfo, info);
                }
            }

            // 检验车辆是否是锁定状态，判断备案锁定
            IsLock(info);

            // EnterPark runs after the lock check, so a LockCarIn event type is already on the
            // saved or pending record.
            EnterPark(info);

            // A visitor found only by authentication, not flagged as a visitor on arrival, is
            // confirmed to the visitor use case after EnterPark. Its appointment number is stored
            // on the record for Cancel. state.Visitor must be a VisitorAppointmentInfo here, or
            // the cast throws.
            if (!enterInfo.IsVisitor && state.IsVisitor)
            {
                m_UCVisitorRequest.VisitorPermitThrough(state.Visitor, info.ID);

                info.VisitorAppointmentNo = ((VisitorAppointmentInfo)state.Visitor).AppointmentNo;
            }
        }

        /// <summary>
        /// Fallback lookup of the stored enter record by credential type and number, entry type
        /// (EnterOutType cast to EnumDeviceEntryType) and current time. The event is sent only when
        /// a record is found, and the log line is written on every call.
        /// </summary>
        private void GetEnterRecordFromDB(VehiclePassInfo enterInfo,EnterInfo info)
        {
            string message = string.Format("车牌:{0} 中心请求记录超时", enterInfo.CredentialNo);
            AddBllLogs(enterInfo.CredentialNo, message);

            var item = m_enterManage.Get(enterInfo.CredentialType, enterInfo.CredentialNo,
                (EnumDeviceEntryType)enterInfo.EnterOutType, DateTimeHelper.CurrentTime);
            if (item != null)
            {
                m_ucEvent.SendEnterOutEvent(info, item);
            }
        }
      
        /// <summary>
        /// A plate locked in the plate-lock manager, or a record already typed LockCarIn, is typed
        /// LockCarIn. The center is then notified through the sync proxy with notify type 2, the
        /// current operator and the device, and a Lock428CarIn event is sent. Credential.Owner must
        /// be non-null.
        /// </summary>
        private void IsLock(EnterInfo info)
        {
            if (m_plateLockManager.JudgePlateLockCar(info.Credential.No, "") || info.EventType == EnumParkEventType.LockCarIn)
            {
                info.EventType = EnumParkEventType.LockCarIn;
                NotifyLockCarOut notify = new NotifyLockCarOut();
                notify.PersonNo = info.Credential.Owner.No;
                notify.Plate = info.Credential.No;
                notify.Time = DateTimeHelper.CurrentTime;
                notify.OperatorNo = m_operator.CurrentOperator.OperatorNO;
                notify.DeviceId = info.ParkingController.ID;
                notify.NotifyType = 2;
                m_syncProxy.NotifyLockCarOut(notify);
                m_ucEvent.SendEnterOutEvent(info,
                    EnumEventType.Lock428CarIn, "锁定状态车辆入场");
                string message = string.Format("车牌:{0} 入口通知中心解锁", info.Credential.No);
                AddBllLogs(info.Credential.No, message);
            }
        }

        private bool IsMultiEnterOut(PassageRulesInfo rule, SetMealInfo setMeal)
        {
            if (setMeal.SetMealType == EnumSetMealType.WithoutPass)
            {
                return false;
            }

            return rule.MonthCredentialEnterOutMode == EnumEnterOutMode.MultiLap &&
                   setMeal.SetMealType == EnumSetMealType.NumberMonth;

        }

        /// <summary>
        /// Authenticates a pass and returns the state; the out flag tells the caller to stop.
        /// Steps: prepare the state, short-circuit constraint VIPs, run the validation chain, let
        /// online calculation override a non-workplace refusal, report the result, write the
        /// outcome back to the pass, play refusal sounds. Finally CheckValidSdk is asked when
        /// nothing has failed yet.
        /// </summary>
        private CheckValidationState CheckValid(VehiclePassInfo enterInfo, out bool result)
        {
            result = false;

            CheckValidationState state = new CheckValidationState()
            {
                PassVehicle = enterInfo.Vehicle,
                CredentialNo = enterInfo.CredentialNo,
                CredentialType = enterInfo.CredentialType,
                ParkingController = enterInfo.Controller,
                RuleInfo = m_passageRuleManager.GetPassageRules(),
                EnterOutType = enterInfo.EnterOutType,
                ParkEventType = enterInfo.ParkEventType,
                IsManual = enterInfo.IsManual,
                EventTime = enterInfo.EventTime,
                IsSoltFullAllowEnter = enterInfo.IsSoltFullAllowEnter
            };

            // A pass that arrives flagged as a visitor gets a valid credential built from its own
            // number, person and plate.
            if (enterInfo.IsVisitor)
            {
                state.IsVisitor = true;

                state.Credential = new CredentialInfo()
                {
                    No = enterInfo.CredentialNo,
                    Owner = enterInfo.Person,
                    Plate = enterInfo.Vehicle.Plate,
                    Type = enterInfo.CredentialType,
                    State = EnumCredentialState.Valid
                };
            }

            // A set meal already on the pass, such as one written back by an earlier CheckValid
            // call, is seeded into the state.
            if (enterInfo.SetMealInfo != null)
            {
                state.SetMealResult = enterInfo.SetMealInfo;
            }
         
            // Constraint VIPs bypass the validation chain entirely. A synthetic valid credential
            // with set meal 54 is built, place sharing is off, and the CarVip sound plays. The
            // method returns with the out flag false, so these vehicles are not refused by this
            // method.
            if (enterInfo.ParkEventType == EnumParkEventType.CarConstraintVip)
            {
                state.Credential = new CredentialInfo()
                {
                    No = enterInfo.CredentialNo,
                    Owner = new PersonnelInfo()
                    {
                        ID = 0,
                        Name = "特权车",
                        No = "0",
                        VirtualSlot = new List<VirtualSlotInfo>()
                        {
                            new VirtualSlotInfo()
                            {
                                SetMeal = m_setMealManager.GetByIndex(54)
                            }
                        }
                    },
                    Plate = enterInfo.Vehicle.Plate,
                    Type = enterInfo.CredentialType,
                    State = EnumCredentialState.Valid
                    
                };
                if (state.SetMealResult == null)
                {
                    state.SetMealResult = m_setMealManager.GetByIndex(54);
                }
                state.PlaceShareInfo = new PlaceShareInfo()
                {
                    PlaceShareFlag = false
                };
                Sound(EnumSound.CarVip, enterInfo);
                return state;
            }

            // The chain starts at the head built in LoadCheckValidationManager: vehicle, then
            // credential, slot and period validation.
            state = m_checkValidationManager.Check(state);



            // Online calculation may turn an ALotOnNonworkplace refusal into a Matched NotNeedBind
            // result. This happens before the result is sent and before the write-back below,
            // which NotNeedBind then skips.
            CheckValidOnlineCalc(enterInfo, state);

            SendValidateResult(state, enterInfo.CredentialNo, enterInfo.Vehicle.PlateColor, null, enterInfo.NeedSendValidationResult);

            {
                // Unless the reason is OnlyUnCalc or NotNeedBind, the state's credential, set meal
                // and owner are copied back to the pass. The number and plate are replaced only
                // when they differ and the pass is not a no-plate car. Example: a captured plate
                // matched to a stored credential with another number takes the stored number.
                if (state.enumReason != EnumCheckValidationReason.OnlyUnCalc
                   && state.enumReason != EnumCheckValidationReason.NotNeedBind)
                {
                    if (state.Credential != null && enterInfo.CredentialNo != state.Credential.No && enterInfo.CredentialType != EnumCredentialType.NoPlateCar)
                    {
                        enterInfo.CredentialNo = state.Credential.No;
                        enterInfo.Vehicle.Plate = state.Credential.No;
                    }

                    enterInfo.SetMealInfo = state.SetMealResult;

                    if (state.Credential != null)
                    {
                        enterInfo.Person = state.Credential.Owner;
                    }

                    if (state.SetMealResult != null)
                    {
                        // For Event set meals, the first virtual slot's span is checked against
                        // the warning limit. A slot from day 0 to day 400, with a limit of 365,
                        // gives 400 > 365 and sends a CredentialTooLong event. Owner.VirtualSlot
                        // must hold at least one slot.
                        if (state.SetMealResult.SetMealType == EnumSetMealType.Event)
                        {
                            var virtualSlot = state.Credential.Owner.VirtualSlot[0];
                            if (virtualSlot.EndDate.Date.Subtract(virtualSlot.StartDate.Date).TotalDays > EnvironmentInfo.NumOverMonthNeedWarning)
                            {
                                m_ucEvent.SendEnterOutEvent(GetEnterInfo(enterInfo, state, false), EnumEventType.CredentialTooLong, "月报凭证/车牌超期预警");
                            }
                        }
                    } 
                }
                // Information text from the chain, or from the online-calculation override, is
                // shown before the result handling.
                if (!string.IsNullOrEmpty(state.Information))
                {
                    ShowMessage(state.Information);
                }
                // Refusal: each reason picks its lane sound, and some reasons play none. The
                // full-slot application returns early; every other refusal then sets SoundFlag,
                // reports failure, and shows the warning and the popup.
                if (state.Result == EnumCheckValidationResult.Uncorrect)
                {
                    switch (state.enumReason)
                    {
                        // For an unknown credential, only the Disable and Reported states have a
                        // sound. state.Credential must be non-null for this reason.
                        case EnumCheckValidationReason.CredentialNumberNotExist:
                            {
                                switch (state.Credential.State)
                                {
                                    case EnumCredentialState.Disable:
                                        Sound(EnumSound.CredentialNotFound, enterInfo);
                                        break;
                                    case EnumCredentialState.Reported:
                                        Sound(EnumSound.CardLost, enterInfo);
                                        break;
                                }
                                break;
                            }
                        case EnumCheckValidationReason.ALotOnWorkplace:
                        case EnumCheckValidationReason.OutOrEnterMultiTime:
                            {
                                Sound(EnumSound.CannotOutCredential, enterInfo);
                                break;
                            }
                        case EnumCheckValidationReason.RegionParkingPlaceFull:
                        case EnumCheckValidationReason.AreaSetMealCredentialNumberTimesFull:
                        case EnumCheckValidationReason.AreaPlaceTimeFull:
                            {
                                Sound(EnumSound.NotUseCredential, enterInfo);
                                break;
                            }
                        case EnumCheckValidationReason.IsPlateLock:
                            {
                                Sound(EnumSound.UnLock, enterInfo);
                                break;
                            }
                        // A full slot is announced only for records with a non-zero ExtendFlag.
                        case EnumCheckValidationReason.ParkingSlotFull:
                            {
                                if (enterInfo.ExtendFlag != 0)
                                {
                                    Sound(EnumSound.NoVacancy, enterInfo);
                                }
                                break;
                            }

                        // Full slot with application allowed: the pass replaces any waiting pass
                        // with the same credential number and an application is sent. The success
                        // handler is attached to the resolved UCRequestEnterApplyLot, and
                        // IsHaveCar serves as its car-presence check. The method returns failed,
                        // so the record ends now; a later success re-enters it.
                        case EnumCheckValidationReason.ParkingSlotFullAllowApplySlot:
                            {
                                Sound(EnumSound.SlotFullApplySlot, enterInfo);

                                m_requestEnterApply = EnvironmentInfo.Dependency.ResolveType<UCRequestEnterApplyLot>();
                                m_requestEnterApply.OnApplySuccess += m_requestEnterApply_OnApplySuccess;
                                m_requestEnterApply.FuncIsHaveACar = IsHaveCar;

                                if (lstFullSlotPassInfo.FindIndex(x => x.CredentialNo == enterInfo.CredentialNo) >= 0)
                                {
                                    lstFullSlotPassInfo.RemoveAll(x => x.CredentialNo == enterInfo.CredentialNo);
                                }
                                lstFullSlotPassInfo.Add(enterInfo);

                                m_requestEnterApply.SendApply(state);

                                result = true;
                                return state;
                            }
                        case EnumCheckValidationReason.NotIncludedInThePark:
                            {
                                Sound(EnumSound.NotUseEnter, enterInfo);
                                break;
                            }
                        case EnumCheckValidationReason.NoneTime:
                        case EnumCheckValidationReason.Fare:
                        case EnumCheckValidationReason.MonthCardExpired:
                        case EnumCheckValidationReason.NumberMonthExceededLimit:
                        case EnumCheckValidationReason.AreaSetMealCredentialNumberNotControlSlot:
                        case EnumCheckValidationReason.AccuracyTimeFull:
                        case EnumCheckValidationReason.NotFoundTimeSetMealBindingParkingController:
                        case EnumCheckValidationReason.AccuracyTimeNotFound:
                        case EnumCheckValidationReason.StoredValueCardLack:
                        case EnumCheckValidationReason.CardBalance:
                        case EnumCheckValidationReason.NotOpenControllerTimeFull:
                            break;
                    }
                    enterInfo.SoundFlag = true;
                    result = true;
                    ShowWarningMessage(state.Reason);
                    ShowPopupMessage("鉴权失败，禁止通行");
                }
                else if (state.Result == EnumCheckValidationResult.MatchedIgnoreOpenGate)
                {
                    // Matched-but-attention result: the reason may change the event type and the
                    // ChangingId sound that Sound(EnterInfo) plays later, and some reasons send an
                    // expiry event. The out flag ends up false for all of them.
                    if (state.Reason != null)
                    {
                        ShowWarningMessage(state.Reason);
                    }
                    switch (state.enumReason)
                    {
                        case EnumCheckValidationReason.PeriodNotEnd:       //时段时长车
                            enterInfo.ParkEventType = EnumParkEventType.Period;
                            break;
                        // Soon-expiring month cards and periods become Period events with the
                        // MonthCardWarning7 sound plus a CredentialWillExpired event. GetEnterInfo
                        // is called with false, so the picture is not processed for the event
                        // record.
                        case EnumCheckValidationReason.MonthCardDueAgain:   //临近失效VIP月报
                        case EnumCheckValidationReason.PeriodDudAgain://即将到期
                            {
                                enterInfo.ParkEventType = EnumParkEventType.Period;
                                enterInfo.ChangingId = EnumSound.MonthCardWarning7;
                                m_ucEvent.SendEnterOutEvent(GetEnterInfo(enterInfo, state, false), EnumEventType.CredentialWillExpired, "月报凭证/车牌即将到期预警");
                                break;
                            }
                        case EnumCheckValidationReason.MonthCardExpiredAgain: //已经到期VIP月报
                            {
                                enterInfo.ChangingId = EnumSound.MonthCardWarning8;
                                m_ucEvent.SendEnterOutEvent(GetEnterInfo(enterInfo,state, false), EnumEventType.CredentialExpired, "月报凭证/车牌已到期预警");
                                break;
                            }
                        case EnumCheckValidationReason.AdvancePayParkVipSub:
                            {
                                enterInfo.ChangingId = EnumSound.AdvancePayParkVipSub;
                                m_ucEvent.SendEnterOutEvent(GetEnterInfo(enterInfo, state, false), EnumEventType.CredentialWillExpired, "月报凭证/车牌即将到期预警");
                                break;
                            }
                        // A times card refused by a full slot still enters, as Entried with the
                        // WelcomeToRefuseCar sound.
                        case EnumCheckValidationReason.TimesCardParkingSlotFullNotUsing:      //次数卡满位拒绝车      
                            {
                                enterInfo.ParkEventType = EnumParkEventType.Entried;
                                enterInfo.ChangingId = EnumSound.WelcomeToRefuseCar;
                                break;
                            }
                        // Another person's credential: a non-visitor is recorded as
                        // EnterReversalControl with the CredentialReversal sound. For a visitor
                        // the visitor flag is cleared, so VehicleRequestEnter does not confirm a
                        // visitor pass.
                        case EnumCheckValidationReason.OtherCredentialInput:   //他人凭证
                            {
                                if (!state.IsVisitor)
                                {
                                    enterInfo.ChangingId = EnumSound.CredentialReversal;
                                    enterInfo.ParkEventType = EnumParkEventType.EnterReversalControl;
                                }
                                else if (state.IsVisitor)
                                {
                                    state.IsVisitor = false;
                                }
                                break;
                            }
                        case EnumCheckValidationReason.VipPaidRepeatedly:   //VIP车重复缴费
                            {
                                enterInfo.ChangingId = EnumSound.RepeatedPayment;
                                break;
                            }
                        case EnumCheckValidationReason.PeriodCarCanNotEnterOut:
                            {
                                enterInfo.ChangingId = EnumSound.Period007;
                                enterInfo.ParkEventType = EnumParkEventType.PeriodInvalid;//时段时长车拒绝通行
                                break;
                            }
                        // These reasons change nothing under a MatchedIgnoreOpenGate result.
                        case EnumCheckValidationReason.ParkingSlotFull:
                        case EnumCheckValidationReason.ParkingSlotFullAllowApplySlot:
                        case EnumCheckValidationReason.NotIncludedInThePark:
                        case EnumCheckValidationReason.CredentialNumberNotExist:
                        case EnumCheckValidationReason.NoneTime:
                        case EnumCheckValidationReason.IsPlateLock:
                        case EnumCheckValidationReason.Fare:
                        case EnumCheckValidationReason.MonthCardExpired:
                        case EnumCheckValidationReason.NumberMonthExceededLimit:
                        case EnumCheckValidationReason.AreaSetMealCredentialNumberNotControlSlot:
                        case EnumCheckValidationReason.AccuracyTimeFull:
                        case EnumCheckValidationReason.AreaSetMealCredentialNumberTimesFull:
                        case EnumCheckValidationReason.NotFoundTimeSetMealBindingParkingController:
                        case EnumCheckValidationReason.OutOrEnterMultiTime:
                        case EnumCheckValidationReason.AccuracyTimeNotFound:
                        case EnumCheckValidationReason.StoredValueCardLack:
                        case EnumCheckValidationReason.CardBalance:
                        case EnumCheckValidationReason.AreaPlaceTimeFull:
                        case EnumCheckValidationReason.NotOpenControllerTimeFull:
                        case EnumCheckValidationReason.CarConstraintVip:
                            break;
                    }
                    result = false;
                }
                else if (state.Result == EnumCheckValidationResult.Matched)
                {
                    // Plain match: only InductiveChargingRequesting changes the pass, into a
                    // booked-slot ColudVip entry with the PrePayEnter sound.
                    ShowMessage(state.Reason);
                    switch (state.enumReason)
                    {
                        case EnumCheckValidationReason.InductiveChargingRequesting:
                            enterInfo.ChangingId = EnumSound.PrePayEnter;
                            enterInfo.IsBookSlot = true;
                            enterInfo.ParkEventType = EnumParkEventType.ColudVip;
                            break;
                    }
                }

                // CheckValidSdk is consulted only when no failure is set, and its return becomes
                // the out flag.
                if (!result)
                {
                    result = CheckValidSdk(enterInfo, result, state);
                }

                return state;
            }
        }

        /// <summary>
        /// Only when online calculation is enabled, the reason is ALotOnNonworkplace and the pass
        /// has a plate, the sync proxy is asked whether the plate may enter. A null reply, or
        /// CanEnter false, leaves the refusal in place.
        /// </summary>
        private void CheckValidOnlineCalc(VehiclePassInfo enterInfo, CheckValidationState state)
        {
            if (EnvironmentInfo.EnableOnlineCalc)
            {
                if (state.enumReason == EnumCheckValidationReason.ALotOnNonworkplace && 
                    enterInfo.CredentialType != EnumCredentialType.NoPlateCar)
                {
                    var res = m_syncProxy.CheckSupportOnlineCalc(enterInfo.CredentialNo);
                    if (res != null && res.CanEnter)
                    {
                        state.Result = EnumCheckValidationResult.Matched;
                        state.enumReason = EnumCheckValidationReason.NotNeedBind;

                        // The reply's soft text becomes both Reason and Information. When that
                        // text is empty, a message with the credential number is used instead.
                        string message = "";
                        if (string.IsNullOrEmpty(res.SoftText))
                        {
                            message = "车位运营车辆：" + enterInfo.CredentialNo;
                        }
                        else
                        {
                            message = res.SoftText;
                        }

                        state.Reason = message;
                        state.Information = message;

                        if (!string.IsNullOrEmpty(res.InSoundText))
                        {
                            string LineText1 = "";
                            string LineText2 = "";
                            string LineText3 = "";
                            if (res.InScreenText != null && res.InScreenText.Length > 0)
                            {
                                LineText1 = res.InScreenText[0] ?? "";
                            }
                            if (res.InScreenText != null && res.InScreenText.Length > 1)
                            {
                                LineText2 = res.InScreenText[1] ?? "";
                            }
                            if (res.InScreenText != null && res.InScreenText.Length > 2)
                            {
                                LineText3 = res.InScreenText[2] ?? "";
                            }
                            m_ucDisplayAndSound.SoundCustom(enterInfo.Controller, res.InSoundText, LineText1, LineText2, LineText3);
                            enterInfo.SoundFlag = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 保存记录，根据不同的车型入场
        /// </summary>
        /// <param name="info"></param>
        private void EnterPark(EnterInfo info)
        {
            // 月卡访客车特殊处理，直接开闸
            if (info.EnterOutType == 3 && info.Credential != null && info.Credential.Type != EnumCredentialType.Period &&
                info.Credential.Type != EnumCredentialType.PrePayPeriod)
            {
                return;
            }

            // 需要手动开闸的先存储数据，等人工完毕后再保存到数据库中
            if (IsConfirmOpenGate(info))
            {
                // Confirmation path: the record waits in EnterBacklogCache until OK, Cancel or a
                // center message handles it.
                AskOpenGate(info);

                return;
            }

            // 正常的处理流程
            AutoOpenGate(info);
        }

        /// <summary>
        /// 判断车辆通行是否需要人工请求开闸
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        private bool IsConfirmOpenGate(EnterInfo info)
        {
            // Unmanned mode, constraint VIPs, visitors and manual records never wait for
            // confirmation.
            if (EnvironmentInfo.UnMannedMode ||
                info.EventType == EnumParkEventType.CarConstraintVip ||
                info.EventType == EnumParkEventType.Visitor ||
                info.IsManual)
            {
                return false;
            }

            // The per-device open-mode set is found by controller ID. When the device has no
            // entry, FirstOrDefault yields a default pair whose Value is null.
            var openBarrierModeInfo =
                m_pcpManager.GetAll()
                    .Where(x => x.Key == info.ParkingController.ID)
                    .FirstOrDefault().Value;

            OpenBarrierModeInfo item = null;
            if (openBarrierModeInfo != null)
            {
                item = openBarrierModeInfo.OpenModelSet.Find(m => m.SealId == info.SetMeal.ID);
            }

            // Confirmation is required when no open mode is configured for the record's set meal,
            // or when it is Manual. Example: a device configured only with an automatic mode for
            // set meal 5 makes a set meal 8 record wait.
            if (item == null || (item != null && item.OpenBarrierMode == EnumOpenBarrierMode.Manual))
            {
                return true;
            }

            return false;
        }

        private void AskOpenGate(EnterInfo info)
        {
            // The record is cached by ID first. OK, Cancel, ReSound, ChangePlate and ChangeSetmeal
            // all find it by task ID, and the view's TaskID is that same record ID.
            EnterBacklogCache.Set(info.ID, info);

            Sound(EnumSound.AskOpenGate, GetVehiclePassInfo(info));

            AccountReveiveableViewInfo accountReceivableView = GetViewInfo(info);
            // With pad confirmation, the request goes to the web API with the first entry picture
            // or an empty string. Processing is ended now, while the record stays cached for a
            // later OK. Otherwise the pending card is shown in the view when a notifier exists.
            if (EnvironmentInfo.IsPadConfirmOpenGate)
            {
                PadConfirmParameter padConfirmParam = new PadConfirmParameter()
                {
                    Plate = accountReceivableView.Plate,
                    CredentialNo = accountReceivableView.CredentialNo,
                    EnterTime = accountReceivableView.EnterTime,
                    IP = EnvironmentInfo.IP,
                    SetMealName = accountReceivableView.SetMeal.NickName,
                    EnterRecordId = accountReceivableView.EnterRecordId,
                    EnterPicture = accountReceivableView.EnterPicture == null ||
                                   (accountReceivableView.EnterPicture != null && accountReceivableView.EnterPicture.Count == 0) ? 
                                   "" : accountReceivableView.EnterPicture[0],
                    EnterDeviceId = accountReceivableView.EnterDevice.ID.ToString(),
                    EnterDeviceName = accountReceivableView.EnterDevice.Name
                };
              
                m_webApiProxy.SendConfirmOpenGate(padConfirmParam);
                ProcessEnding(info.ID);
            }else if (m_notifyToView != null)
            {
                m_notifyToView.ShowAccountReceiveableInfo(accountReceivableView);
            }
        }

        private static AccountReveiveableViewInfo GetViewInfo(EnterInfo enterInfo)
        {
            // Pending-entry card with zero fees and zero stay time, measured from enter time to
            // enter time. TaskID is the record ID, which is the key EnterBacklogCache uses.
            AccountReveiveableViewInfo accountReceivableView = new AccountReveiveableViewInfo()
            {
                EnterRecordId = enterInfo.ID,
                CredentialNo = enterInfo.Credential.No,
                CredentialType = enterInfo.Credential.Type,
                Plate = enterInfo.Plate,
                EnterTime = enterInfo.EnterTime,
                FeesTime = enterInfo.EnterTime,
                SetMeal = enterInfo.SetMeal,
                Fees = 0.0M,
                Benefit = 0.0M,
                AccountReceivable = 0.0M,
                Paid = 0.0M,
                StayTimes = DateTimeHelper.GetStayTimes(enterInfo.EnterTime, enterInfo.EnterTime),
                TaskID = enterInfo.ID,
                EnterPicture = CommHelper.GetEnterPicPath(enterInfo.EnterPicturePath),
                IsLock = false,
                EnterFlag = true,
                EnterDevice = enterInfo.ParkingController,
                EventType = enterInfo.EventType
            };

            return accountReceivableView;
        }

        /// <summary>
        /// Converts a pass and its validation state into the record to save. Any reason other than
        /// VehicleNumberMatch copies the state's credential, set meal, controller and place share
        /// info; VehicleNumberMatch builds a synthetic VIP credential instead. Then it picks the
        /// operator, sets the sound override, optionally processes the picture, sets the remark by
        /// EnterOutType and settles place sharing.
        /// </summary>
        private EnterInfo GetEnterInfo(VehiclePassInfo enterInfo, CheckValidationState state, bool needPrintWaterStr = true)
        {
            EnterInfo info;

            if (state.enumReason != EnumCheckValidationReason.VehicleNumberMatch)
            {
                info = new EnterInfo
                {
                    ID = enterInfo.SerialNo,
                    Credential = state.Credential,
                    ParkingController = state.ParkingController,
                    EnterTime = enterInfo.EventTime,
                    SetMeal = state.SetMealResult,
                    Remark = "",
                    EnterOutType = enterInfo.EnterOutType,
                    EventType = enterInfo.ParkEventType,
                    BoxID = EnvironmentInfo.BoxID,
                    SoundFlag = enterInfo.SoundFlag,
                    PlaceShareInfo = state.PlaceShareInfo,
                    Flags = new RecordFlags()
                    {
                        TrusteeFlag = enterInfo.TrusteeFlag,
                        ExtendFlag = enterInfo.ExtendFlag,
                        OfflineFlag = enterInfo.OfflineFlag
                    },
                    PlateColor = enterInfo.Vehicle.PlateColor,
                    Logo = enterInfo.Vehicle.Logo,
                    VehicleColor = enterInfo.Vehicle.VehicleColor,
                    CredibleDegree = enterInfo.CredibleDegree,
                    IsVisitor = state.IsVisitor,
                    IsBookSlot = enterInfo.IsBookSlot,
                    NeedSendValidationResult = enterInfo.NeedSendValidationResult
                };
            }
            else
            {
                // VehicleNumberMatch also turns the pass itself into VIP and writes set meal 54
                // into state.SetMealResult, so callers see the same set meal as the record.
                enterInfo.ParkEventType = EnumParkEventType.VIP;

                info = new EnterInfo();
                info.ID = enterInfo.SerialNo;

                CredentialInfo credentialInfo = new CredentialInfo();
                credentialInfo.No = enterInfo.Vehicle.Plate;
                credentialInfo.Plate = enterInfo.Vehicle.Plate;
                credentialInfo.Type = EnumCredentialType.FinancialCredential;
                credentialInfo.State = EnumCredentialState.Valid;

                PersonnelInfo personnelInfo = new PersonnelInfo();
                personnelInfo.Name = "贵宾车";
                personnelInfo.ID = 0;
                personnelInfo.No = "00000000";

                List<VirtualSlotInfo> virtualSlots = new List<VirtualSlotInfo>();
                VirtualSlotInfo virtualSlotInfo = new VirtualSlotInfo();
                virtualSlotInfo.SetMeal = m_setMealManager.GetByIndex(54);
                state.SetMealResult = virtualSlotInfo.SetMeal;

                virtualSlots.Add(virtualSlotInfo);
                personnelInfo.VirtualSlot = virtualSlots;

                credentialInfo.Owner = personnelInfo;

                info.Credential = credentialInfo;
                info.ParkingController = state.ParkingController;
                info.EnterTime = enterInfo.EventTime;
                info.SetMeal = virtualSlotInfo.SetMeal;
                info.Remark = "";
                info.EnterOutType = enterInfo.EnterOutType;
                info.EventType = EnumParkEventType.VIP;

                info.Flags = new RecordFlags()
                {
                    TrusteeFlag = enterInfo.TrusteeFlag,
                    ExtendFlag = enterInfo.ExtendFlag,
                    OfflineFlag = enterInfo.OfflineFlag
                };
                info.BoxID = EnvironmentInfo.BoxID;
                info.SoundFlag = enterInfo.SoundFlag;
                info.PlaceShareInfo = new PlaceShareInfo()
                {
                    PlaceShareFlag = false,
                    ShareOrderID = "",
                    PlaceShareEvent = enumPlaceShareEvent.EnterUnShareEvent
                };
                info.PlateColor = enterInfo.Vehicle.PlateColor;
                info.Logo = enterInfo.Vehicle.Logo;
                info.VehicleColor = enterInfo.Vehicle.VehicleColor;
                info.CredibleDegree = enterInfo.CredibleDegree;
                info.IsVisitor = state.IsVisitor;
                info.NeedSendValidationResult = enterInfo.NeedSendValidationResult;
            }

            // An operator number on the pass always wins. Without one, the record goes to the
            // operator from before trusteeship when trustee status is on, and to the current
            // operator otherwise.
            if (m_trusteeInfo.TrusteeStatus)
            {
                info.Operator = string.IsNullOrEmpty(enterInfo.OperatorNo) ? m_operator.TrusteeBeforeOperator : m_operator.GetOperatorByNO(enterInfo.OperatorNo);
            }
            else
            {
                info.Operator = string.IsNullOrEmpty(enterInfo.OperatorNo) ? m_operator.CurrentOperator : m_operator.GetOperatorByNO(enterInfo.OperatorNo);
            }

            info.DisplayAndSoundData = new DisplayAndSoundData()
            {
                ChangingId =
                    enterInfo.ChangingId
            };

            // The warning-event calls inside CheckValid pass false, so only the final build
            // processes the picture with the operator name.
            if (needPrintWaterStr)
            {
                CommHelper.ProcessPicture(enterInfo, info.Operator.OperatorName);
            }

            info.EnterPicturePath = enterInfo.PicturePath;

            info.Plate = enterInfo.Vehicle.Plate;
            info.OriginalPlate = enterInfo.Vehicle.OriginalPlate;

            info.EnterTime = enterInfo.EventTime;

            // The remark is set only for EnterOutType 1 and 3; other types keep the empty remark.
            // SaveAndShowRecord still replaces it for trustee records.
            if (enterInfo.EnterOutType == 1)
            {
                info.Remark = "大入直接保存";
            }
            else if (enterInfo.EnterOutType == 3)
            {
                info.Remark = "小入直接保存";
            }

            // For a non-shared record, an entry before the share period plays EntryBeforeShareTime
            // and the share fields are reset. A record already flagged as shared becomes a
            // ShareEnter event.
            if (info.PlaceShareInfo != null && !info.PlaceShareInfo.PlaceShareFlag)
            {
                if (m_ucPlaceShare.CarInBeforeShareTime(info))
                {
                    Sound(EnumSound.EntryBeforeShareTime, enterInfo);
                    info.SoundFlag = true;
                }
                info.PlaceShareInfo.PlaceShareFlag = false;
                info.PlaceShareInfo.ShareOrderID = "";
            }
            else
            {
                info.EventType = EnumParkEventType.ShareEnter;
            }

            return info;
        }

        /// <summary>
        /// 自动判断模式，对某类型的车辆根据不同的场景下自动开闸
        /// </summary>

        private void AutoOpenGate(EnterInfo info)
        {
            // Finds the passage set for the record's set meal. With none configured, the barrier
            // mode stays NotOpenBarrier and that value is still sent to OpenGate.
            m_stopwatch.Restart();
            PassageSet passageSet = m_passageRuleManager.GetPassageSet().Find(x => x.SetMeal.ID == info.SetMeal.ID);
            EnumPassBarrierOpen barrierOpen = EnumPassBarrierOpen.NotOpenBarrier;
            if (passageSet != null)
            {
                barrierOpen = passageSet.PassBarrierOpen;
            }
            EnvironmentInfo.Log.WriteWarnLog(
                string.Format("车牌:{0} 获取通行规则配置的开AB闸配置，耗时:{1}ms", info.Credential.No,
                    m_stopwatch.ElapsedMilliseconds));

            m_stopwatch.Restart();
            // A failed open command is only warned and logged. The sound and the save below run
            // either way, so the entry is recorded whatever OpenGate returns.
            if (!m_parkingControllerProxy.OpenGate(info.ParkingController, barrierOpen))
            {
                string message = string.Format("设备:{0} 车牌:{1} 时间:{2} 开闸失败！",
                    info.ParkingController.Name, info.Credential.No, info.EnterTime.ToString());
                ShowWarningMessage(message);
                AddBllLogs(info.Credential.No, message);
            }
            EnvironmentInfo.Log.WriteWarnLog(
                string.Format("车牌:{0} 发送开闸指令完成，耗时:{1}ms", info.Credential.No,
                    m_stopwatch.ElapsedMilliseconds));

            Sound(info);

            SaveAndShowRecord(info);
        }

        /// <summary>
        /// Replays the prompt for a pending record: AskOpenGate when no ChangingId override was
        /// set, otherwise the override sound. Nothing happens when the task is not cached.
        /// </summary>
        public void ReSound(string taskID)
        {
            EnterInfo info = EnterBacklogCache.Get(taskID);
            if (info != null)
            {
                if (info.DisplayAndSoundData.ChangingId == EnumSound.None)
                {
                    Sound(EnumSound.AskOpenGate, GetVehiclePassInfo(info));
                }
                else
                {
                    Sound(info.DisplayAndSoundData.ChangingId, GetVehiclePassInfo(info));
                }
            }
        }

        /// <summary>
        /// Plays the ChangingId override set during authentication when it is above zero; otherwise
        /// plays the standard welcome.
        /// </summary>
        private void Sound(EnterInfo enterInfo)
        {
            if (enterInfo.DisplayAndSoundData.ChangingId > 0)
            {
                Sound(enterInfo.DisplayAndSoundData.ChangingId, GetVehiclePassInfo(enterInfo));
            }
            else
            {
                m_ucDisplayAndSound.SoundWelcomeIn(enterInfo);
            }
        }

        /// <summary>
        /// Rebuilds a pass from a record for sound calls and re-authentication. Logo, plate colour
        /// and vehicle colour are blanked, ExtendFlag is 1, gate status is OpenGateOk, and the set
        /// meal index comes from the record's set meal. Credential and SetMeal must be non-null.
        /// </summary>
        private VehiclePassInfo GetVehiclePassInfo(EnterInfo enterInfo)
        {
            return new VehiclePassInfo()
            {
                SerialNo = enterInfo.ID,
                Vehicle = new Vehicle()
                {
                    Plate = enterInfo.Plate,
                    Logo = "",
                    PlateColor = 0,
                    VehicleColor = "",
                    OriginalPlate = enterInfo.OriginalPlate
                },
                CredentialNo = enterInfo.Credential.No,
                CredentialType = enterInfo.Credential.Type,
                Controller = enterInfo.ParkingController,
                EnterOutType = enterInfo.EnterOutType,
                EventTime = enterInfo.EnterTime,
                PicturePath = enterInfo.EnterPicturePath,
                OpenGateStatus = EnumOpenGateStatus.OpenGateOk,
                SetMealIndex = enterInfo.SetMeal.ID,
                SetMealInfo = enterInfo.SetMeal,
                Person = enterInfo.Credential.Owner,
                ExtendFlag = 1
            };
        }

        private void Sound(EnumSound enumSound, VehiclePassInfo enterInfo)
        {
            m_ucDisplayAndSound.SoundSimpleIn(enumSound, enterInfo);
        }

        /// <summary>
        /// Final step of an entry: clear the device backlog, stamp the trustee remark, save, end
        /// processing, send the entry event, update area place counts and show a monitor row.
        /// </summary>
        private void SaveAndShowRecord(EnterInfo info, bool isShowRecord = true)
        {
            m_stopwatch.Restart();

            DeviceBacklogCache.Remove(info.ParkingController.ID);

            // A trustee flag of 1 overrides any earlier remark.
            if (info.Flags.TrusteeFlag == 1)
            {
                info.Remark = "托管方开闸";
            }

            m_enterManage.Add(info);
            ProcessEnding(info.ID);
            m_stopwatch.Stop();

            string message = string.Format("车牌:{0} 大入保存记录耗时{1}ms"
                , info.Credential.No, m_stopwatch.ElapsedMilliseconds.ToString());
            AddBllLogs(info.Credential.No, message);

            MonitorInterfaceInfo monitorInfo = GetMonitorInterfaceInfo(info);

            {
                m_ucEvent.SendEnterOutEvent(info, null);
                // Booked-slot entries skip the area count update. Otherwise WithoutPass and
                // VisitorCar set meals always update it, and other set meals only when
                // IsCountMonthCar is on.
                if (!info.IsBookSlot)
                {
                    if (info.SetMeal.SetMealType == EnumSetMealType.WithoutPass ||
                        info.SetMeal.SetMealType == EnumSetMealType.VisitorCar)
                    {
                        m_AreaParkingPlace.EnterOutProcessRequestCenter(info.ParkingController);
                    }
                    else
                    {
                        if (EnvironmentInfo.IsCountMonthCar)
                        {
                            m_AreaParkingPlace.EnterOutProcessRequestCenter(info.ParkingController);
                        }
                    }
                }
            }
            // The monitor row is shown only when a notifier exists and isShowRecord is true; the
            // offline branch of OfflineRecordSave passes false.
            if (m_notifyToView != null)
            {
                if (isShowRecord)
                {
                    m_notifyToView.ShowRecordSafety(monitorInfo);
                }
            }
        }

        /// <summary>
        /// Monitor row for an entry. Credential.Owner, SetMeal and ParkingController must be
        /// non-null, and the charge text states that an entry has no fee.
        /// </summary>
        private static MonitorInterfaceInfo GetMonitorInterfaceInfo(EnterInfo info)
        {
            MonitorInterfaceInfo monitorInfo = new MonitorInterfaceInfo()
            {
                RecordId = info.ID,
                SetMealName = info.SetMeal.NickName,
                PlateOrCredentialNo = info.Plate,
                VehicleBrand = info.Logo,
                EventTime = info.EnterTime,
                PersonName = info.Credential.Owner.Name,
                EnterOrOut = true,
                PassModeType = (int)info.EventType,
                DeviceName = info.ParkingController.Name,
                LstImagePath = CommHelper.GetEnterPicPath(info.EnterPicturePath),
                DeviceId = info.ParkingController.ID,
                ChargeDetails = "车辆入场，无需计费;",
            };
            return monitorInfo;
        }

        /// <summary>
        /// Records a remote entry for an unrecognized vehicle on the given controller. It uses a
        /// new record ID, a fresh snapshot, set meal 54, the temporary person and the operator from
        /// the request. It neither opens the gate nor calls ProcessEnding, and returns true when at
        /// least one row was written.
        /// </summary>
        public bool RemoteOperateEnter(RemoteControlInfo Info, ParkingController controller)
        {
            EnterInfo info = new EnterInfo() //记录画面信息
            {
                ID = m_ucEnterOutRecord.GetRecordID(),
                Credential = new CredentialInfo()
                {
                    No = "未识别",
                    Owner = m_Person.GetTempPersonnel(),
                    Plate = "未识别",
                    State = EnumCredentialState.Valid,
                    Type = EnumCredentialType.NoPlateCar
                },
                ParkingController = controller,
                EnterTime = DateTime.Now,
                Operator = m_operator.GetOperatorByNO(Info.OperatorNO),
                EnterPicturePath = m_parkingControllerProxy.RequestSnap(controller, 2),
                SetMeal = m_setMealManager.GetByIndex(54),
                Remark = "",
                Plate = "未识别",
                OriginalPlate = "未识别",
                EnterOutType = (int)controller.EnterOutType,
                EventType = EnumParkEventType.RemoteEnterOut,
                Flags = new RecordFlags()
                {
                    ExtendFlag = 1,
                    OfflineFlag = 0
                },
                BoxID = EnvironmentInfo.BoxID,
                SoundFlag = true,
                PlaceShareInfo = new PlaceShareInfo()
                {
                    PlaceShareFlag = false,
                    ShareOrderID = "",
                    PlaceShareEvent = enumPlaceShareEvent.EnterUnShareEvent
                },
                PlateColor = 0,
                Logo = "",
                VehicleColor = "",
                CredibleDegree = 1000,
                IsVisitor = false
            };

            // The device backlog is cleared before saving, as SaveAndShowRecord does on the other
            // paths.
            DeviceBacklogCache.Remove(info.ParkingController.ID);

            VehiclePassInfo enterInfo = GetVehiclePassInfo(info);

            CommHelper.ProcessPicture(enterInfo, info.Operator.OperatorName);

            int rows = m_enterManage.Add(info);

            var monitorInfo = GetMonitorInterfaceInfo(info);
            m_notifyToView.ShowRecordSafety(monitorInfo);

            return rows > 0;
        }

        /// <summary>
        /// 允许通过
        /// </summary>
        /// <param name="taskId"></param>
        public void OK(string taskID, bool bolCenterOpenGate = false, string operatorNo = "")
        {
            // Approves a pending record; unknown task IDs are ignored.
            EnterInfo info = EnterBacklogCache.Get(taskID);

            if (info == null)
            {
                return;
            }

            // A center-opened approval marks the record as trustee, which sets the remark in
            // SaveAndShowRecord. It credits the named operator, or the current one when no number
            // is given. A local approval credits the current operator. A lookup that returns null
            // falls back to the current operator.
            if (bolCenterOpenGate)
            {
                info.Flags.TrusteeFlag = 1;
                if (string.IsNullOrEmpty(operatorNo))
                {
                    info.Operator = m_operator.CurrentOperator;
                }
                else
                {
                    info.Operator = m_operator.GetOperatorByNO(operatorNo);
                }
            }
            else
            {
                info.Operator = m_operator.CurrentOperator;
            }
            
            if (info.Operator == null)
            {
                info.Operator = m_operator.CurrentOperator;
            }
            // SoundFlag is cleared before AutoOpenGate plays the entry sound. The cache entry is
            // removed only after the save.
            info.SoundFlag = false;
            AutoOpenGate(info);
            EnterBacklogCache.Remove(taskID);

          
        }

        /// <summary>
        /// 取消通行
        /// </summary>
        /// <param name="taskID"></param>
        public void Cancel(string taskID)
        {

            // Rejects a pending record. A visitor appointment stored by VehicleRequestEnter is
            // cancelled first. The cache entry is then removed and processing is ended, even when
            // the task was not cached.
            EnterInfo info = EnterBacklogCache.Get(taskID);

            if(info != null && !string.IsNullOrEmpty(info.VisitorAppointmentNo))
            {
                m_UCVisitorRequest.VisitorPermitThroughCancelOpenGate(info.VisitorAppointmentNo, info.Plate, info.ID);
            }
            EnterBacklogCache.Remove(taskID);
            ProcessEnding(taskID);
        }

        /// <summary>
        /// 软件车辆通行处理
        /// </summary>
        /// <param name="enterInfo"></param>
        public void VehicleRequestEnterBySoftware(VehiclePassInfo enterInfo)
        {
            // Software-initiated entry: assigns a new record ID, authenticates with CheckValid,
            // and on success takes a snapshot if needed. It then builds the record, tags it with
            // DataSource 10 and hands it to EnterPark. It has no no-plate filter, failure map,
            // CarLock lookup or lock check, and logs exceptions instead of throwing them.
            try
            {
                ShowVehicleInfo(enterInfo);

                CheckValidationState state = new CheckValidationState();

                enterInfo.SerialNo = m_ucEnterOutRecord.GetRecordID();

                state.PassVehicle = enterInfo.Vehicle;
                state.CredentialNo = enterInfo.CredentialNo;
                state.CredentialType = enterInfo.CredentialType;
                state.ParkingController = enterInfo.Controller;
                state.Visitor = enterInfo.Visitor;

                state.RuleInfo = m_passageRuleManager.GetPassageRules();

                if (enterInfo.IsVisitor)
                {
                    state.IsVisitor = true;

                    state.Credential = new CredentialInfo()
                    {
                        No = enterInfo.CredentialNo,
                        Owner = enterInfo.Person,
                        Plate = enterInfo.Vehicle.Plate,
                        Type = enterInfo.CredentialType
                    };
                }
                {
                    var isFailed = false;
                    if (enterInfo.SetMealInfo != null)
                    {
                        state.SetMealResult = enterInfo.SetMealInfo;
                    }
                    state = CheckValid(enterInfo, out isFailed);

                    if (isFailed)
                    {
                        ProcessEnding(enterInfo.SerialNo);
                        string message = string.Format("车牌:{0} 鉴权失败，大入流程结束，原因:{1}", enterInfo.CredentialNo, state.Reason);
                        AddBllLogs(enterInfo.CredentialNo, message);
                        return;
                    }
                    
                    // Here the snapshot is taken after authentication, so event records raised
                    // inside CheckValid use whatever picture path the pass already had.
                    if (string.IsNullOrEmpty(enterInfo.PicturePath))
                    {
                        enterInfo.PicturePath = m_parkingControllerProxy.RequestSnap(enterInfo.Controller, 2);
                    }
                    {
                        {
                            EnterInfo info = GetEnterInfo(enterInfo, state);
                            info.DataSource = 10;
                            EnterPark(info);

                            if (!enterInfo.IsVisitor && state.IsVisitor)
                            {
                                m_UCVisitorRequest.VisitorPermitThrough(state.Visitor, info.ID);

                                info.VisitorAppointmentNo = ((VisitorAppointmentInfo)state.Visitor).AppointmentNo;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Builds the validation chain by linking Next: vehicle, credential, slot and period
        /// validation, each resolved by name from the container. A derived class can override this
        /// to supply another chain.
        /// </summary>
        public virtual ICheckValidationManager LoadCheckValidationManager()
        {
            ICheckValidationManager current = EnvironmentInfo.Dependency.ResolveType<ICheckValidationManager>("VehicleValidation");

            current.Next = EnvironmentInfo.Dependency.ResolveType<ICheckValidationManager>("CredentialValidation");
            current.Next.Next = EnvironmentInfo.Dependency.ResolveType<ICheckValidationManager>("SlotValidation");
            current.Next.Next.Next = EnvironmentInfo.Dependency.ResolveType<ICheckValidationManager>("PeriodValidation");

            return current;
        }

        #region 挪移功能

        /// <summary>
        /// Registers the card refresh callback that RefreshView uses when trustee status is off.
        /// </summary>
        public void SetCallBack(Action<AccountReveiveableViewInfo, bool> refreshViewCallBack)
        {
            m_refreshViewCallBack = refreshViewCallBack;
        }

        /// <summary>
        /// Under trustee status, clear requests are ignored and cards go to the notifier. Otherwise
        /// both go to the registered callback, if one is set.
        /// </summary>
        private void RefreshView(AccountReveiveableViewInfo view, bool isClear)
        {
            if (m_trusteeInfo.TrusteeStatus)
            {
                if (isClear)
                {
                    return;
                }

                if (m_notifyToView != null)
                {
                    m_notifyToView.ShowAccountReceiveableInfo(view);
                }
            }
            else
            {
                if (m_refreshViewCallBack != null)
                {
                    m_refreshViewCallBack(view, isClear);
                }
            }
        }

        /// <summary>
        /// Replaces the set meal of a pending record. AutoOpenGate uses it to find the barrier mode
        /// when OK later approves the record.
        /// </summary>
        public void ChangeSetmeal(string taskID, SetMealInfo setmeal)
        {
            EnterInfo info = EnterBacklogCache.Get(taskID);
            if (info != null)
            {
                info.SetMeal = setmeal;
            }
        }

        /// <summary>
        /// Corrects the plate of a pending record and re-authenticates it. The plate and credential
        /// number change first, and the event type becomes ChangePlate. Returns false when the task
        /// is unknown or authentication fails.
        /// </summary>
        public bool ChangePlate(string taskID, string plate)
        {
            EnterInfo info = EnterBacklogCache.Get(taskID);

            if (info != null)
            {
                bool isFailed = false;

                info.Plate = plate;
                info.Credential.No = plate;

                info.EventType = EnumParkEventType.ChangePlate;

                VehiclePassInfo passInfo = GetVehiclePassInfo(info);

                m_stopwatch.Restart();
                CheckValidationState state = CheckValid(passInfo, out isFailed);
                m_stopwatch.Stop();

                string message = string.Format("车牌:{0} 车牌纠错大入鉴权耗时{1}ms", passInfo.CredentialNo, m_stopwatch.ElapsedMilliseconds.ToString());
                AddBllLogs(passInfo.CredentialNo, message);

                // A failure because no credential exists for the corrected plate is still
                // accepted, with set meal 54. Any other failure ends processing and clears the
                // pending card.
                if (isFailed)
                {
                    //未找到有效的凭证购买年卡
                    if (state.enumReason == EnumCheckValidationReason.NotFindCredentialNo)
                    {
                        state.SetMealResult = m_setMealManager.GetByIndex(54);
                    }
                    else
                    {
                        ProcessEnding(passInfo.SerialNo);
                        message = string.Format("车牌:{0} 车牌纠错鉴权失败，大入流程结束，原因:{1}", passInfo.CredentialNo, state.Reason);
                        AddBllLogs(passInfo.CredentialNo, message);
                        RefreshView(null, true);
                        return false;
                    }
                }

                // Credential and set meal come from the new state, with the number forced back to
                // the corrected plate. The refreshed card replaces the old one, and the record
                // stays pending for OK or Cancel.
                info.SetMeal = state.SetMealResult;
                info.Credential = state.Credential;
                info.Credential.No = plate;

                AccountReveiveableViewInfo view = GetViewInfo(info);
                RefreshView(view, false);

                return true;
            }

            return false;
        }

        public bool CheckEntered(EnumCredentialType credentialType, string no)
        {
            return m_enterManage.CheckEntered(credentialType, no);
        }

        /// <summary>
        /// Starts a manual visitor entry built by the visitor use case and sent through
        /// VehicleRequestEnter. The pass is the same object afterwards, so a SerialNo that
        /// VehicleRequestEnter assigned is the one the visitor pass is confirmed against.
        /// </summary>
        public void VisitorRequestEnter(VisitorInfo info, ParkingController dev, bool trusteeFlag = false)
        {
            var enterReq = m_UCVisitorRequest.GetEnterRequest(info, dev);
            enterReq.TrusteeFlag = trusteeFlag ? 1 : 0;
            enterReq.IsManual = true;
            VehicleRequestEnter(enterReq);

            m_UCVisitorRequest.VisitorPermitThrough(info, enterReq.SerialNo);

        }
        /// <summary>
        /// Same flow as VisitorRequestEnter for an app appointment. The appointment stays on the
        /// pass as Visitor, and no trustee flag is set.
        /// </summary>
        public void AppVisitorRequestEnter(VisitorAppointmentInfo info, ParkingController dev)
        {
            var enterReq = m_UCVisitorRequest.GetEnterRequest(info, dev);
            enterReq.IsManual = true;
            enterReq.Visitor = info;
            VehicleRequestEnter(enterReq);

            m_UCVisitorRequest.VisitorPermitThrough(info, enterReq.SerialNo);
        }

        /// <summary>
        /// 处理中心业务通知
        /// </summary>
        /// <param name="tbInfo"></param>
        public void ProcessTrusteeBussiness(TrusteeBussinessInfo tbInfo)
        {
            // Each center message first switches the notifier back to the default registration.
            ChangeCloudSeatMode(false);

            switch (tbInfo.BussinessType)
            {
                // PadEnterOpen carries the task ID directly and approves it as a local approval,
                // so the current operator is credited and no trustee flag is set.
                case "PadEnterOpen":
                    {
                        string taskId = tbInfo.Data.ToString();
                        EnterInfo info = EnterBacklogCache.Get(taskId);

                        if (info == null)
                        {
                            return;
                        }

                        OK(taskId);

                        return;
                    }
                // EnterOpen carries a view card as JSON. A changed plate only triggers ChangePlate
                // and returns, leaving the record pending for a later message. Otherwise status 0
                // approves as a center opening with the card's operator, status 1 cancels, and any
                // other status does nothing.
                case "EnterOpen":
                    {
                        AccountReveiveableViewInfo viewInfo = JsonHelper.Decode<AccountReveiveableViewInfo>(tbInfo.Data.ToString());

                        if (viewInfo == null)
                        {
                            return;
                        }

                        string taskId = viewInfo.TaskID;

                        EnterInfo info = EnterBacklogCache.Get(taskId);

                        if (info != null)
                        {
                            info.NeedSendValidationResult = true;

                            if (!string.IsNullOrEmpty(viewInfo.Plate) && viewInfo.Plate != info.Plate)
                            {
                                ChangePlate(taskId, viewInfo.Plate);
                                return;
                            }
                        }

                        if (viewInfo.Status == 0)
                        {
                            OK(taskId, true, viewInfo.OperatorNo);
                            return;
                        }
                        else if (viewInfo.Status == 1)
                        {
                            Cancel(taskId);
                            return;
                        }

                        break;
                    }
                // VisitOpen builds a visitor from the message, with set meal 54 and the plate as
                // credential number. It finds the controller by device ID and starts a
                // trustee-flagged visitor entry. An undecodable message or an unknown device is
                // ignored.
                case "VisitOpen":
                    {
                        ParkingController controller = null;

                        var visit = JsonHelper.Decode<VisitOpen>(tbInfo.Data.ToString());
                        if (visit == null)
                        {
                            break;
                        }

                        var visitor = new VisitorInfo();
                        visitor.VisitorName = visit.VisitName;
                        visitor.Telephone = visit.VisitPhone;
                        visitor.Plate = visit.VisitPlate;
                        visitor.SetMeal = m_setMealManager.GetByIndex(54);

                        var person = new PersonnelInfo();
                        person.Name = visit.BeVisitName;

                        visitor.Person = person;
                        visitor.OperatorNo = visit.OperNo;
                        visitor.CredentialNo = visit.VisitPlate;
                        visitor.CredentialType = EnumCredentialType.FinancialCredential;

                        var res = m_parkingControllerManager.GetAllParkingControllers();
                        controller = res.Find(x => x.ID == visit.DeviceId);

                        if (controller == null)
                        {
                            break;
                        }

                        VisitorRequestEnter(visitor, controller, true);

                        break;
                    }
                // OpenGateByPersonFromCenter handles both messages; the second argument is true
                // for the open request and false for a plate correction.
                case "OpenGateByPersonFromCenter":
                    OpenGateByPersonFromCenter(tbInfo, true);
                    break;
                case "CorrectPlate":
                    OpenGateByPersonFromCenter(tbInfo, false);
                    break;
            }
        }
        #endregion

        /// <summary>
        /// 设备是否有车
        /// </summary>
        /// <param name="deviceId"></param>
        private bool IsHaveCar(uint deviceId)
        {
            // The device status use case is resolved on first use only.
            if (m_ucDeviceStatus == null)
            {
                m_ucDeviceStatus = EnvironmentInfo.Dependency.ResolveType<UCDeviceStatus>();
            }
            m_lstDevice = m_ucDeviceStatus.GetBufferMemoryState();
            if (m_lstDevice == null) return false;

            var parkDev = m_lstDevice.Find(x => x.ID == deviceId);
            if (parkDev != null)
            {
                if (parkDev.SubDeviceInfos == null) return false;
                // Looks for a sub-device whose runtime type is exactly Sense, so derived types do
                // not match. The device counts as having a car only when that sensor is in Trigger
                // state. An unknown device, no sub-devices or no sensor all give false.
                var sense = parkDev.SubDeviceInfos.Find(x => x.GetType() == typeof(Sense)) as Sense;
                if (sense != null)
                {
                    if (sense.SenseState != EnumSenseState.Trigger) return false;

                    return true;
                }
            }
            return false;
        }
    }
}
