/*
 * Processes vehicles leaving the car park. It authenticates the plate or credential and finds the
 * entry record from the cloud, the local database, a fuzzy search or a synthesized record. It then
 * reconciles entry and exit set meals, computes the bill, and either opens the gate, asks an
 * operator to confirm, waits for cloud payment or plays a payment prompt. Exits awaiting a
 * decision are parked in ChargeBacklog under the exit record ID, where later OK, Cancel, Free,
 * ChangePlate, ChangeSetmeal, UseCoupon and unlock calls find them. AutoOpenGate and
 * OfflineRecordSave finish through SaveAndShowRecord, which persists the records and closes the
 * request buffer flag.
 */
using LorlaDex.Entities.CredentialManage;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.EnterOutManage.Trustee;
using LorlaDex.Entities.EnterOutManage.WebApi;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.OperatorManage;
using LorlaDex.Entities.Task;
using LorlaDex.Entities.Utility;
using LorlaDex.UseCases.Maintainance;
using LorlaDex.UseCases.OperatorManage;
using LorlaDex.UseCases.EnterOutManage.ViewModel;
using NewG3.Framework.Helper;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Linq;

namespace LorlaDex.UseCases.EnterOutManage
{
    /// <summary>
    /// One instance serves every lane. Per-exit data travels in OutInfo objects stored in
    /// ChargeBacklog rather than in fields; the exceptions are m_viewInfo, m_lstDevice, m_setMealId
    /// and the shared m_stopwatch.
    /// </summary>
    public class UCRequestOut : UCRequestBase
    {
        /// <summary>
        /// Each of these three lock objects is taken by exactly one cloud-pay handler: objcancel by
        /// OnCancelCloudPay, objissuccess by IsCloudSuccess and objopen by OnCloudPaySuccess. Each
        /// therefore serializes only repeated calls of its own handler.
        /// </summary>
        object objcancel = new object();
        object objissuccess = new object();
        object objopen = new object();

        /// <summary>
        /// Re-resolved on every CreateNewTaskForCloudPay call. Its events are detached and
        /// reattached there so each handler stays subscribed once.
        /// </summary>
        private UCWaitingForCloudPay m_ucWaitingForCloudPay;
        /// <summary>
        /// Refreshed from m_ucDeviceStatus on every IsHaveCar call; nothing else reads it.
        /// </summary>
        private List<ParkingController> m_lstDevice;
        /// <summary>
        /// Resolved lazily on the first CreateNewTaskForCloudPay call. IsHaveCar relies on it, and
        /// IsHaveCar is only handed out as a callback after that resolution.
        /// </summary>
        private UCDeviceStatus m_ucDeviceStatus;
        /// <summary>
        /// Last view handed to the cloud-pay waiter. It is only assigned when the view's
        /// AccountReceivable is above zero.
        /// </summary>
        private AccountReveiveableViewInfo m_viewInfo;
        /// <summary>
        /// Target for all on-screen account views. It is replaced by the constructor, by trustee
        /// notifications and by ChangeCloudSeatMode, so whichever ran last decides where views go.
        /// </summary>
        private INotifyMsg m_notifyToView;
        /// <summary>
        /// Creates, updates, saves and traces bills; CreateBill, ReChargeWhenColudWaitPay and
        /// UseCoupon all route amounts through it.
        /// </summary>
        private AbsBillManage m_billManager;
        private IPersonManager m_Person;
        private IReceiptPrinter m_receiptPrinter;
        /// <summary>
        /// Source of entry records. Besides exact lookups it marks entries as gone in
        /// SaveAndShowRecord and stores synthesized entries for PlateOpen.
        /// </summary>
        private IEnterManager m_enterManager;
        /// <summary>
        /// Stores finished exit records, and answers the owner and small-entrance queries used by
        /// the multi-car and violated-stay billing branches.
        /// </summary>
        private IOutInfoManager m_outInfoManager;
        /// <summary>
        /// Talks to the lane controller: snapshots, gate commands, QR payment links and print data.
        /// </summary>
        private IParkingControllerProxy m_parkingControllerProxy;
        private IPayTypeManager m_payTypeManager;
        private IDiscountPolicyManager m_discountPolicyManager;
        private ICouponManager m_couponManager;
        /// <summary>
        /// Supplies the passage rules, such as fuzzy-match precision, compare-fail mode, quick exit
        /// and violated-stay minutes. The rules are re-read on every use rather than cached.
        /// </summary>
        private IPassageRules m_passageRules;
        /// <summary>
        /// Looks set meals up by index. Index 54 is requested in many places as the fallback set
        /// meal.
        /// </summary>
        private ISetMealManager m_setMealManager;
        private IOperator m_operator;
        private IChargeView m_chargeView;
        /// <summary>
        /// Decides whether a plate is locked for exit (IsPlateLock) and releases the lock (UnLock).
        /// </summary>
        private IPlateLockManager m_plateLockManager;
        private IPlaceShareManager m_placeShareManager;
        /// <summary>
        /// Channel to the center for lock notifications, online deduction orders, face-pay and
        /// change-QR requests, and one-order-one-secret data.
        /// </summary>
        private ISyncProxy m_syncProxy;
        private IDiscountProxy m_discountProxy;
        private UCPlaceShare m_ucPlaceShare;
        private UCEnterOutRecord m_EnterOutRecord;
        private UCRequestBuffer m_ucRequestBuffer;
        private UCAreaParkingPlace m_AreaParkingPlace;
        /// <summary>
        /// Per-controller opening configuration, keyed by controller ID, read by both
        /// IsConfirmOpenGate overloads.
        /// </summary>
        private IParkingControllerParamManager m_pcpManager;
        private IDeviceInfoManager m_parkingControllerManager;
        /// <summary>
        /// Business log sink; AddBllLogs writes every entry to it with level 2.
        /// </summary>
        private IParkBllLogsManager m_parkBllLogsManager;
        private UCDisplayAndSound m_ucDisplayAndSound;
        private UCEnterOutUtility m_ucEnterOutUtility;
        private UCPictureWall m_ucPictureWall;
        /// <summary>
        /// Cached trustee state, refreshed only by m_ucTrustee_OnTrusteeNotify. TrusteeStatus
        /// decides the notify view, RefreshView's branch and whether a locked exit waits on
        /// m_ucWaitingForPlateLock.
        /// </summary>
        private TrusteeInfo m_trusteeInfo;
        private UCTrustee m_ucTrustee;
        private UCWaitingForPlateLock m_ucWaitingForPlateLock;
        /// <summary>
        /// Validation manager obtained through the virtual LoadCheckValidationManager during
        /// construction.
        /// </summary>
        private ICheckValidationManager m_checkValidationManager;
        private IWebApiProxy m_webApiProxy;
        private IParkInfoManager m_prkInfoManager;
        private ICredentialManager m_credentialManager;
        private IVisitorManager m_visitorManager;
        private UCEvent m_ucEvent;
        /// <summary>
        /// This and the next two delegates stay null until SetCallBack is called. Every use in this
        /// class checks for null first.
        /// </summary>
        private Action<AccountReveiveableViewInfo, bool> m_refreshViewCallBack;
        private Func<AccountReveiveableViewInfo, bool> _updateViewCallBack;
        private Func<AccountReveiveableViewInfo, bool> _confirmOpenGateCallBack;
        /// <summary> 各车道最近送界面待确认的入场套餐 </summary>
        private ConcurrentDictionary<uint, int> m_setMealId = new ConcurrentDictionary<uint, int>();

        #region 构造器

        /// <summary>
        /// Shared by many methods. Methods such as IsPlateLock, CreateBill and SaveAndShowRecord
        /// restart it, so a caller that reads it afterwards measures from the most recent restart,
        /// not from its own.
        /// </summary>
        private Stopwatch m_stopwatch = new Stopwatch();

        /// <summary>
        /// Stores the injected managers, resolves the remaining use cases from
        /// EnvironmentInfo.Dependency, subscribes to trustee changes and picks the initial notify
        /// view. LoadCheckValidationManager is virtual and is called at the end, so an override
        /// runs before any derived constructor body.
        /// </summary>
        public UCRequestOut(ICredentialManager credentialManager,
            IVisitorManager visitorManager,
            AbsBillManage billManager,
            IReceiptPrinter receiptPrinter,
            IEnterManager enterManager,
            IOutInfoManager outInfoManager,
            IParkingControllerProxy parkingControllerProxy,
            IPayTypeManager payTypeManager,
            IDiscountPolicyManager discountPolicyManager,
            ICouponManager couponManager,
            IPassageRules passageRules,
            ISetMealManager setMealManager,
            IOperator operators,
            IOnDutyManager onDutyManager,
            IPlateLockManager plateLockManager,
            IPlaceShareManager placeShareManager,
            IParkingControllerParamManager pcpManager,
            ISyncProxy proxy,
            IWebApiProxy webApiProxy,
            IParkInfoManager prkInfoManager,
            IPersonManager person,
            IDeviceInfoManager parkingControllerManager,
            IRequstAuthenticationProxy requestAuthenticationProxy,
            IParkBllLogsManager parkBllLogsManager,
            UCAreaParkingPlace areaparkingplace)
        {
            m_visitorManager = visitorManager;
            m_credentialManager = credentialManager;
            m_webApiProxy = webApiProxy;
            m_prkInfoManager = prkInfoManager;
            m_syncProxy = proxy;
            m_billManager = billManager;
            m_receiptPrinter = receiptPrinter;
            m_enterManager = enterManager;
            m_outInfoManager = outInfoManager;
            m_parkingControllerProxy = parkingControllerProxy;
            m_payTypeManager = payTypeManager;
            m_discountPolicyManager = discountPolicyManager;
            m_couponManager = couponManager;
            m_passageRules = passageRules;
            m_setMealManager = setMealManager;
            m_operator = operators;
            m_plateLockManager = plateLockManager;
            m_placeShareManager = placeShareManager;
            m_Person = person;
            m_AreaParkingPlace = areaparkingplace;
            m_parkingControllerManager = parkingControllerManager;
            // These collaborators come from the container rather than the parameter list, so they
            // are whatever the container hands out at construction time.
            m_ucEvent = EnvironmentInfo.Dependency.ResolveType<UCEvent>();
            m_ucPlaceShare = EnvironmentInfo.Dependency.ResolveType<UCPlaceShare>();
            m_ucRequestBuffer = EnvironmentInfo.Dependency.ResolveType<UCRequestBuffer>();
            m_ucDisplayAndSound = EnvironmentInfo.Dependency.ResolveType<UCDisplayAndSound>();
            m_parkBllLogsManager = parkBllLogsManager;
            m_EnterOutRecord = EnvironmentInfo.Dependency.ResolveType<UCEnterOutRecord>();
            m_pcpManager = pcpManager;

            m_ucWaitingForPlateLock = EnvironmentInfo.Dependency.ResolveType<UCWaitingForPlateLock>();
            m_ucEnterOutUtility = EnvironmentInfo.Dependency.ResolveType<UCEnterOutUtility>();
            m_ucPictureWall = EnvironmentInfo.Dependency.ResolveType<UCPictureWall>();
            m_chargeView = EnvironmentInfo.Dependency.ResolveType<IChargeView>();
            m_discountProxy = EnvironmentInfo.Dependency.ResolveType<IDiscountProxy>();
            m_ucTrustee = EnvironmentInfo.Dependency.ResolveType<UCTrustee>();
            // Snapshot of the trustee state. The subscription on the next line keeps it current
            // afterwards.
            m_trusteeInfo = m_ucTrustee.GetTrusteeInfo();
            m_ucTrustee.OnTrusteeNotify += m_ucTrustee_OnTrusteeNotify;
            // The two named INotifyMsg registrations are selected by TrusteeStatus. The same rule
            // is repeated in the trustee notify handler.
            if (m_trusteeInfo.TrusteeStatus)
            {
                m_notifyToView = EnvironmentInfo.Dependency.ResolveType<INotifyMsg>("jalvitix");
            }
            else
            {
                m_notifyToView = EnvironmentInfo.Dependency.ResolveType<INotifyMsg>("lorladex");
            }
            // Called last so that all fields are assigned before an overriding
            // LoadCheckValidationManager runs.
            m_checkValidationManager = LoadCheckValidationManager();
        }

        #endregion
        #region 接管控制


        /// <summary>
        /// Raised by UCTrustee when the trustee state changes. It re-reads the state and re-selects
        /// the view by the same rule as the constructor, without consulting EnabledCloudSeat; a
        /// later ChangeCloudSeatMode call overrides the choice.
        /// </summary>
        void m_ucTrustee_OnTrusteeNotify()
        {
            m_trusteeInfo = m_ucTrustee.GetTrusteeInfo();
            if (m_trusteeInfo.TrusteeStatus)
            {
                m_notifyToView = EnvironmentInfo.Dependency.ResolveType<INotifyMsg>("jalvitix");
            }
            else
            {
                m_notifyToView = EnvironmentInfo.Dependency.ResolveType<INotifyMsg>("lorladex");
            }
        }
        #endregion 
        /// <summary>
        /// 是否需要切换界面显示风格
        /// isCloudSeatMode=true 使用云席功能
        /// isCloudSeatMode=false 使用正常界面
        /// </summary>
        /// <param name="isCloudSeatMode"></param>
        private void ChangeCloudSeatMode(bool isCloudSeatMode)
        {
            // The alternative view is chosen only when both the global EnabledCloudSeat switch and
            // the argument are true. Every other combination falls through to the standard
            // registration, replacing any view chosen from trustee status.
            if (EnvironmentInfo.EnabledCloudSeat)
            {
                if (isCloudSeatMode)
                {
                    m_notifyToView = EnvironmentInfo.Dependency.ResolveType<INotifyMsg>("jalvitix");
                    // Return early so the fall-through assignment below does not undo the choice.
                    return;
                }
            }
            m_notifyToView = EnvironmentInfo.Dependency.ResolveType<INotifyMsg>("lorladex");

        }
        #region 实现基类UCRequestBase方法
        /// <summary>
        /// Entry point from UCRequestBase for an exit event. Any exception from the whole exit flow
        /// is logged and swallowed here, so the caller never sees a failure, and this method does
        /// not close the request buffer flag on its own.
        /// </summary>
        public override void EventInvokor(VehiclePassInfo passInfo)
        {
            try
            {
                string msg = string.Format("车牌:{0} UCRequestOut收到出场记录，开始处理", passInfo.CredentialNo);
                AddBllLogs(passInfo.CredentialNo, msg);
                VehicleRequestOut(passInfo);
            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteErrorLog(ex);
            }
        }

        #region 车牌纠正
        /// <summary>
        /// 获取设备当前车牌
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        public string GetCurrentPlate(uint deviceId)
        {
            // Returns the credential number of the exit pending on this device in ChargeBacklog,
            // or an empty string when nothing is pending there.
            OutInfo outInfo = ChargeBacklog.GetByDeviceId(deviceId);
            if (outInfo != null)
            {
                return outInfo.Credential.No;
            }
            else
            {
                return "";
            }
        }


        /// <summary>
        /// 添加异常业务日志
        /// </summary>
        /// <param name="plate"></param>
        /// <param name="content"></param>
        void AddBllLogs(string plate, string content)
        {
            // Writes each message both to the warning log and to the business log at level 2. A
            // failure in the business log is caught and logged, so logging never interrupts an
            // exit flow.
            try
            {
                EnvironmentInfo.Log.WriteWarnLog(content);
                m_parkBllLogsManager.AddLog(plate, content, 2);
            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteWarnLog(ex);
            }
        }

        #endregion

        #endregion


        #region 脱机异常出场事件

        /// <summary>
        /// Saves an exit that the controller has already handled, meaning a cached, offline or
        /// already-opened record, without authenticating it for gating. It matches or synthesizes
        /// an entry, builds a bill from the amounts the controller reported, and saves. With a
        /// recognized plate, a UI confirm callback returning true hands the record to the operator
        /// instead.
        /// </summary>
        public void OfflineRecordSave(VehiclePassInfo passInfo)
        {
            m_stopwatch.Restart();
            #region 匹配入场记录
            // The plate "未识别" is treated throughout as an unrecognized plate; no entry search is
            // attempted for it.
            string msg = string.Format("车牌:{0} 从缓存库中提取的记录或者脱机记录或者已开闸记录，走脱机处理流程", passInfo.CredentialNo);
            m_parkBllLogsManager.AddLog(passInfo.CredentialNo, msg, 2);
            // Text prefixed to the saved Remark to record how the entry was matched.
            string enterDescribe = ""; //描述入场记录是否匹配到的文字
            EnterInfo enterInfo = null;  //入场记录

            // The outer else branch runs only for a 三联按钮开闸 event with an unrecognized plate. Every
            // other combination goes through the matching below.
            if (passInfo.ParkEventType != EnumParkEventType.三联按钮开闸 || passInfo.CredentialNo != "未识别")
            {
                // With a recognized plate, the UI gets the first chance to take the record over as
                // a manual confirm.
                if (passInfo.CredentialNo != "未识别")
                {
                    AccountReveiveableViewInfo view = new AccountReveiveableViewInfo()
                    {
                        EnterFlag = false,
                        Plate = passInfo.CredentialNo,
                        OutDevice = passInfo.Controller
                    };
                    // The view is sent with its confirm button disabled.
                    view.EnableConfirmBtn = false;
                    //界面等待确认开闸事件
                    if (_confirmOpenGateCallBack != null && _confirmOpenGateCallBack.Invoke(view))
                    {
                        // A true return from the callback means the UI now owns the exit. The
                        // buffer flag is closed here because nothing below will save the record.
                        m_ucRequestBuffer.ProcessEndingUpdateFlag(true, passInfo.SerialNo.ToString());
                        EnvironmentInfo.Log.WriteDebugLog(string.Format("车牌:{0} 手动开闸记录且有车牌，自动触发确认开闸", view.Plate));
                        //界面等待确认开闸
                        return;
                    }
                }
                // With no entry record ID from the controller, the newest local entry before the
                // event time for this credential and entrance kind is used.
                if (string.IsNullOrEmpty(passInfo.EnterRecordID) && passInfo.CredentialNo != "未识别")
                {
                    #region 脱机记录自动匹配上一条记录，匹配不上直接保存返回
                    //自动匹配上一条记录
                    EnumDeviceEntryType enterOutTypeForEnter = (passInfo.EnterOutType == 2 ? EnumDeviceEntryType.大入口 : EnumDeviceEntryType.小入口);
                    // Looks up the latest matching entry; EnterOutType 2 selects the 大入口 kind and
                    // any other value the 小入口 kind.
                    enterInfo = m_enterManager.Get(passInfo.CredentialType, passInfo.CredentialNo, enterOutTypeForEnter, passInfo.EventTime);
                    if (enterInfo == null)
                    {
                        // Placeholder entry: it reuses the exit serial as its ID and the exit time
                        // as its entry time, so the stay comes out as zero.
                        enterInfo = new EnterInfo
                        {
                            ID = passInfo.SerialNo,
                            EventType = EnumParkEventType.大入出放行,
                            EnterTime = passInfo.EventTime
                        };
                        enterDescribe = "未匹配场内记录;";
                        msg = string.Format("车牌:{0} 未匹配场内记录...", passInfo.CredentialNo);
                        AddBllLogs(passInfo.CredentialNo, msg);
                    }
                    #endregion
                }
                else if (passInfo.CredentialNo != "未识别")
                {
                    // The controller named an entry record, so it is fetched by ID; the
                    // placeholder built on a miss keeps that ID so the pair stays linked.
                    enterInfo = m_enterManager.GetEnterInfoByRecID(passInfo.EnterRecordID);
                    if (enterInfo == null)
                    {
                        enterInfo = new EnterInfo
                        {
                            ID = passInfo.EnterRecordID,
                            EventType = EnumParkEventType.大入出放行,
                            EnterTime = passInfo.EventTime
                        };
                        enterDescribe = "未匹配场内记录;";
                    }
                }
                else
                {
                    // An unrecognized plate cannot be matched, so a placeholder entry is used
                    // directly.
                    enterInfo = new EnterInfo
                    {
                        ID = passInfo.SerialNo,
                        EventType = EnumParkEventType.大入出放行,
                        EnterTime = passInfo.EventTime
                    };
                    enterDescribe = "未匹配场内记录;";
                    msg = string.Format("车牌:{0} 未匹配场内记录...", passInfo.CredentialNo);
                    AddBllLogs(passInfo.CredentialNo, msg);
                }
            }
            else
            {
                // For a three-button opening with no plate, a fresh record ID is drawn and the
                // entry is tagged with the same event type.
                enterInfo = new EnterInfo
                {
                    ID = m_EnterOutRecord.GetRecordID(),
                    EventType = EnumParkEventType.三联按钮开闸,
                    EnterTime = passInfo.EventTime
                };
                enterDescribe = "三联按钮开闸不匹配;";
            }
            #endregion
            // A set meal index of 0 means the controller sent none. Index 54 is substituted before
            // the lookup in the OutInfo below.
            if (passInfo.SetMealIndex == 0)
            {
                passInfo.SetMealIndex = 54;
            }
            //从完成队列中发送过来的记录都是需要进行保存的，且有可能是没有经过算费处理界面直接按开
            OutInfo outInfo = new OutInfo()
            {
                EnterInfo = enterInfo,
                CredentialNO = passInfo.CredentialNo,
                CredentialType = passInfo.CredentialType,
                ID = passInfo.SerialNo,
                Credential = new CredentialInfo
                {
                    No = passInfo.CredentialNo,
                    Type = passInfo.CredentialType,
                    State = EnumCredentialState.正常,
                    Plate = passInfo.Vehicle.Plate,
                    Owner = m_Person.GetByCredentialNO(passInfo.CredentialNo) ?? m_Person.GetTempPersonnel()
                },
                BoxID = EnvironmentInfo.BoxID,
                Operator = string.IsNullOrEmpty(passInfo.OperatorNo)
                    ? m_operator.CurrentOperator
                    : m_operator.GetOperatorByNO(passInfo.OperatorNo),
                SetMeal = m_setMealManager.GetByIndex(passInfo.SetMealIndex),
                EnterOutType = passInfo.EnterOutType,
                ParkingController = passInfo.Controller,
                OutTime = passInfo.EventTime,
                EventType = passInfo.ParkEventType,
                Flags = new RecordFlags
                {
                    ExtendFlag = passInfo.ExtendFlag,
                    OfflineFlag = passInfo.OfflineFlag,
                    TrusteeFlag = passInfo.TrusteeFlag
                },
                AllBenefit = passInfo.AllBenefit,
                AllCharge = passInfo.AllCharge,
                AllDerate = passInfo.AllDerate,
                AccountReceivable = passInfo.AllCharge,
                PlateColor = passInfo.Vehicle.PlateColor,
                Logo = passInfo.Vehicle.Logo,
                VehicleColor = passInfo.Vehicle.VehicleColor,
                CredibleDegree = passInfo.CredibleDegree,
                OutPicture = passInfo.PicturePath,
                Plate = passInfo.Vehicle.Plate,
                OriginalPlate = passInfo.Vehicle.Plate
            };
            // An exempt release always takes set meal index 54, whatever the controller sent.
            if (passInfo.ParkEventType == EnumParkEventType.除外放行)
            {
                outInfo.SetMeal = m_setMealManager.GetByIndex(54);
            }
            else if (passInfo.ParkEventType == EnumParkEventType.访客登记放行)
            {
                // The visitor appointment is looked up by the entry's credential number when the
                // entry has one; placeholder entries carry no credential, so the pass plate is
                // used.
                VisitorAppointmentInfo visitor = m_visitorManager.GetAppointmentByCarNO(enterInfo.Credential != null ? enterInfo.Credential.No : passInfo.CredentialNo);
                if (visitor != null)
                {
                    // Replacing the entry credential makes the visitor identity travel with the
                    // saved record.
                    enterInfo.Credential = m_credentialManager.GetVisitorCredentialInfo(visitor);
                }
            }
            CheckValidSdk(passInfo, false, new CheckValidationState());
            //水印处理
            CommHelper.ProcessPicture(passInfo, outInfo.Operator.OperatorName);
            // GetOfflineDefaultBill takes its set meal from the entry, so the entry is aligned
            // with the exit first.
            enterInfo.SetMeal = outInfo.SetMeal;
            //开始算费
            Bill b;
            // The offline bill is not recalculated; it carries the controller-reported totals. For
            // example, AllCharge 20, AllBenefit 5 and AllDerate 3 give Fees 20 and
            // AccountReceivable 12.
            PayMent p;
            GetOfflineDefaultBill(outInfo, enterInfo, out b, out p);
            // The payment from GetOfflineDefaultBill is attached before GetChargeType classifies
            // the bill.
            b.Payment = p;
            outInfo.Bill = b;
            // Classifies the bill by its amounts, for example as 无费用 when every amount is zero.
            GetChargeType(outInfo.Bill);
            // Both flags at zero means a normal online lane whose gate was already opened by the
            // controller, so the record is saved and shown. Otherwise it is an offline or extended
            // record, saved without being shown on screen.
            if (passInfo.OfflineFlag == 0 && passInfo.ExtendFlag == 0)  //受控道放行暂时不算费
            {
                // Shows the vehicle information before saving, since this path skips the normal
                // confirm screens.
                ShowVehicleInfo(passInfo);
                outInfo.Remark = enterDescribe + ";下位机已开闸";
                //入库
                SaveAndShowRecord(outInfo, true);
            }
            else
            {
                //脱机逻辑
                if (passInfo.OfflineFlag == 1 && outInfo.EventType == EnumParkEventType.大入出放行)
                {
                    // An offline record with the default event type is re-tagged so reports can
                    // tell it used entry data held here.
                    outInfo.EventType = EnumParkEventType.脱机提取上位机入场数据;
                }
                // isShowRecord false keeps offline records out of the on-screen record list.
                outInfo.Remark = enterDescribe + ";脱机直接保存";
                SaveAndShowRecord(outInfo, false);
            }
            // Logs the handling time of this offline record.
            m_stopwatch.Stop();
            msg = string.Format("设备:{0} 车牌:{1} 脱机记录处理完成，耗时:{2}ms", passInfo.Controller.Name, passInfo.CredentialNo, m_stopwatch.ElapsedMilliseconds.ToString());
            AddBllLogs(passInfo.CredentialNo, msg);

        }
        #endregion
        #region 大出事件处理
        /// <summary>
        /// Main exit flow for a live vehicle. The steps are: authenticate, build the exit record,
        /// find an entry (cloud, local, fuzzy or synthesized) or show the picture wall, run sound
        /// and refusal checks, reconcile set meals, then bill and open. Several branches return
        /// early after closing the buffer flag or after handing a view to the operator.
        /// </summary>
        public void VehicleRequestOut(VehiclePassInfo outInfo)
        {
            
            #region  大出开始事件
            // Shows the vehicle before any lookups so the screen updates without waiting on the
            // network.
            ShowVehicleInfo(outInfo);
            // The serial becomes the exit record ID. That ID keys ChargeBacklog and the request
            // buffer flag, so it must exist before anything else uses it.
            if (string.IsNullOrEmpty(outInfo.SerialNo))
            {
                outInfo.SerialNo = m_EnterOutRecord.GetRecordID();
            }
            // Keyed by controller ID; SaveAndShowRecord and RemoteOperateOut remove the entry
            // again.
            DeviceBacklogCache.Set(outInfo.Controller.ID, outInfo);
            // EnterOutType 2 is a big exit, so it is matched against big-entrance records; every
            // other type uses small-entrance records.
            EnumDeviceEntryType enterOutTypeForEnter = (outInfo.EnterOutType == 2 ? EnumDeviceEntryType.大入口 : EnumDeviceEntryType.小入口);
            // Set by CheckValid; true means authentication refused the vehicle.
            bool result = false;
            m_stopwatch.Restart();
            #region 车牌鉴权

            // A snapshot is requested only when the controller supplied no picture.
            if (string.IsNullOrEmpty(outInfo.PicturePath))
            {
                //发送请求下位机抓拍事件
                outInfo.PicturePath = m_parkingControllerProxy.RequestSnap(outInfo.Controller, 2);
            }
            // CheckValid may play sounds, send the validation result and show warnings itself when
            // it refuses.
            CheckValidationState state = CheckValid(outInfo, out result);
            // Visitor authentication changes the event type here, so it flows into GetOutInfo and
            // the saved record.
            if (state.IsVisitor)
            {
                outInfo.ParkEventType = EnumParkEventType.访客登记放行;
            }
            // The authenticated credential number wins when it differs from the recognized plate,
            // except for credential type 180. The plate field follows it so later lookups use the
            // corrected number.
            if ((state.Credential != null) && (outInfo.CredentialNo != state.Credential.No) && (int)outInfo.CredentialType != 180)
            {
                outInfo.CredentialNo = state.Credential.No;
                outInfo.Vehicle.Plate = state.Credential.No;
            }
            // Logs how long authentication took.
            m_stopwatch.Stop();
            string msg = string.Format("车牌:{0} 大出鉴权耗时{1}ms", outInfo.CredentialNo, m_stopwatch.ElapsedMilliseconds.ToString());
            AddBllLogs(outInfo.CredentialNo, msg);
            // A 未登记 refusal does not stop here; it continues and is decided later by
            // MatchSuccessThenSound once the entry record is known. Any other refusal closes the
            // buffer flag and ends the flow.
            if (result && state.enumReason != EnumCheckValidationReason.未登记)
            {
                //直接更新数据库中的销账标志
                m_ucRequestBuffer.ProcessEndingUpdateFlag(true, outInfo.SerialNo.ToString());
                //鉴权失败直接返回
                msg = string.Format("车牌:{0} 鉴权失败，大出流程结束，原因:{1}", outInfo.CredentialNo, state.Reason);
                // Closing the flag above before returning keeps the request from staying open in
                // the buffer.
                AddBllLogs(outInfo.CredentialNo, msg);
                return;
            }

            #region 出场记录，计算出场价格
            // Builds the exit record and watermarks the picture. For 允许放行 it also switches the
            // pass event to 除外放行 and the set meal to index 54.
            OutInfo outRecord = GetOutInfo(outInfo, state, true);
            // Manual releases cannot use fuzzy matching later and can reject a mismatched cloud
            // match.
            outRecord.IsManual = outInfo.IsManual;
            //没有下发套餐的设备，直接把鉴权识别出的套餐类型赋值给下发套餐
            if (outInfo.SetMealIndex == 0)
            {
                // Filling the index here makes the mismatch log at the end of matching quiet for
                // controllers that send no set meal.
                outInfo.SetMealIndex = state.SetMealResult.ID;
            }
            #endregion
            #endregion
            #endregion


            #region 匹配入场记录

            //从云平台请求入场记录
            m_stopwatch.Restart();
            // Stays null until some source produces an entry. A null after the search drives the
            // picture-wall and multi-out branches.
            EnterInfo enterInfo = null;
            // Marks whether the matched entry came from the cloud; CreateBill copies it onto the
            // entry before billing.
            outRecord.IsOnlineReqeust = false;
            //已匹配到入场记录，直接算费
            bool isMatched = false;
            //已按多出处理
            bool isMultiOut = false;
            #region <--------从云平台读取入场记录-------->
            // With online requests enabled the cloud is asked first, and the local database serves
            // as fallback.
            if (EnvironmentInfo.OnLineRequest)
            {
                SearchMatchedParameter request = new SearchMatchedParameter();
                request.Plate = outInfo.CredentialNo;
                // IoType "1" is sent for a big exit and "3" for any other. SearchType 1 asks for
                // the last qualifying record before OutTime.
                request.IoType = outInfo.EnterOutType == 2 ? "1" : "3";
                request.SearchType = 1;
                //request.SearchType=1,返回出场时间前的最后一条满足要求记录
                request.OutTime = outRecord.OutTime.ToString("yyyy-MM-dd HH:mm:ss");
                //请求云端记录
                ReturnData<SearchMatchedPayResult> reply = m_webApiProxy.SearchMatchedPayResult(request);
                // Code 0 is success. The result count then decides among a direct match, a local
                // fallback and a picture wall.
                if (reply.Code == 0)
                {
                    // The three cases below are exactly one record, none, and more than one.
                    List<SearchMatchedPayResult> lstEnterInfo = reply.LstData;
                    //下位机请求云端出场，返回数据分3种情形，1条纪录，大于1条纪录，0条纪录
                    if (lstEnterInfo.Count == 1)
                    {
                        // A single cloud record is accepted only when its entry time is earlier
                        // than the exit event time.
                        EnterInfo cloudInInfo = lstEnterInfo[0].ConvertToEnterInfo;
                        //返回数据条数等于1，则有入场记录,允许解闸出场
                        //入场时间需早于出场时间
                        if (cloudInInfo.EnterTime < outInfo.EventTime)
                        {
                            // Marks the exit as cloud-matched.
                            outRecord.IsOnlineReqeust = true;
                            msg = string.Format("车牌:{0} 中心返回1条记录，直接匹配出场", outInfo.CredentialNo);
                            AddBllLogs(outInfo.CredentialNo, msg);
                            //从本地数据库，读取入场记录
                            EnterInfo localInInfo = m_enterManager.Get(outInfo.CredentialType, outInfo.CredentialNo, enterOutTypeForEnter, outInfo.EventTime);
                            // A newer local entry overrides the cloud one. For example, cloud
                            // 08:00, local 09:30 and exit 10:00 pick the local record.
                            if ((localInInfo != null) && (localInInfo.EnterTime > cloudInInfo.EnterTime))
                            {
                                //如果本地入场是否比云端入场晚，则强制使用本地纪录
                                enterInfo = localInInfo;
                                msg = string.Format("车牌:{0} 本地库有更新的场内记录，取本地记录匹配", outInfo.CredentialNo);
                                AddBllLogs(outInfo.CredentialNo, msg);
                            }
                            else
                            {
                                // Otherwise the cloud record is used as is.
                                enterInfo = cloudInInfo;
                            }

                            //如果是人工乱开闸扶的车匹配到本地记录
                            if (outInfo.IsManual && enterInfo.Credential.No != outRecord.CredentialNO)
                            {
                                //匹配不上进图片墙
                                enterInfo = null;
                            }
                            else
                            {
                                // Only a match that survives the manual-release plate check
                                // counts. A manual release whose entry plate differs drops the
                                // entry and later reaches the picture wall.
                                isMatched = true;
                            }
                        }
                        else
                        {
                            // The cloud entry is not earlier than the exit, so it is ignored and
                            // the local database is asked instead; isMatched stays false.
                            msg = string.Format("车牌:{0} 中心返回入场时间比出场时间晚，查询本地数据库", outInfo.CredentialNo);
                            AddBllLogs(outInfo.CredentialNo, msg);
                            //从本地数据库，读取入场记录
                            enterInfo = m_enterManager.Get(outInfo.CredentialType, outInfo.CredentialNo, enterOutTypeForEnter, outInfo.EventTime);
                        }

                    }
                    else if (lstEnterInfo.Count < 1)
                    {
                        //返回数据条数小于1，则没有入场记录
                        msg = string.Format("车牌:{0} 中心返回0条记录，查询本地数据库", outInfo.CredentialNo);
                        // An empty cloud result falls back to the local database with the same
                        // query as the offline path.
                        AddBllLogs(outInfo.CredentialNo, msg);
                        //从本地数据库，读取入场记录
                        enterInfo = m_enterManager.Get(outInfo.CredentialType, outInfo.CredentialNo, enterOutTypeForEnter, outInfo.EventTime);
                    }
                    else
                    {
                        //多位多车的出口车流程
                        if (outRecord.SetMeal.SetMealType == EnumSetMealType.某月某天 ||
                            outRecord.SetMeal.SetMealType == EnumSetMealType.某月某时)
                        {
                            // Several cloud records and a monthly set meal that is neither expired
                            // nor outside its valid period mean a multi-car owner. The exit is
                            // then treated as a multi-out with a synthesized entry instead of
                            // asking the operator.
                            if (state.enumReason != EnumCheckValidationReason.过期 && m_ucEnterOutUtility.CheckPeriod(outRecord.SetMeal))
                            {
                                // The synthesized entry is local, so the cloud flag is cleared.
                                outRecord.IsOnlineReqeust = false;
                                // A cancelled credential is not given a multi-out. It switches to
                                // set meal index 54 and still reaches the picture wall below
                                // because isMultiOut stays false.
                                if (state.Credential.State != EnumCredentialState.已注销)
                                {
                                    // Synthesizes an entry timed at the exit, so the stay is zero.
                                    enterInfo = GetEnterRecordWhenMultiOut(outInfo, state, outRecord);
                                    msg = string.Format("车牌:{0} 匹配到多条入场记录，且未过期且在有效时段内，直接当做多出处理", outInfo.CredentialNo);
                                    AddBllLogs(outInfo.CredentialNo, msg);
                                    //跳过图片墙显示
                                    isMultiOut = true;
                                }
                                else
                                {
                                    // The state's set meal is changed too, so later set-meal
                                    // checks see the same value.
                                    outRecord.SetMeal = m_setMealManager.GetByIndex(54);
                                    state.SetMealResult = outRecord.SetMeal;
                                }
                            }
                        }
                        // Without a multi-out, the operator must pick the entry on the picture
                        // wall. The flow returns, and the exit stays open until that choice comes
                        // back.
                        if (!isMultiOut)
                        {
                            // Switches to the alternative view when cloud seats are enabled.
                            ChangeCloudSeatMode(true);
                            outRecord.IsOnlineReqeust = true;
                            //返回数据条数大于1，需要在图片墙显示，选择进场时间，触发算费
                            msg = string.Format("车牌:{0} 中心返回大于1条记录，弹出图片墙", outInfo.CredentialNo);
                            AddBllLogs(outInfo.CredentialNo, msg);
                            // IsFuzzyMatch tells the view to offer entry selection; TaskID ties
                            // the later choice back to this exit.
                            AccountReveiveableViewInfo view = new AccountReveiveableViewInfo();
                            view.IsFuzzyMatch = true;
                            view.OutInfo = outRecord;
                            view.TaskID = outRecord.ID;
                            view.Plate = outRecord.Plate;
                            Sound(EnumSound.出场选择进场, outInfo);
                            m_notifyToView.ShowAccountReceiveableInfo(view);
                            // The exit record is not stored in ChargeBacklog on this path.
                            return;
                        }
                    }
                }
                else if (reply.Code != 0)
                {
                    msg = string.Format("车牌:{0} 中心请求记录超时", outInfo.CredentialNo);
                    AddBllLogs(outInfo.CredentialNo, msg);
                    //从本地数据库，读取入场记录
                    enterInfo = m_enterManager.Get(outInfo.CredentialType, outInfo.CredentialNo, enterOutTypeForEnter, outInfo.EventTime);
                }
            }
            #endregion
            else
            {
                //从本地数据库，读取入场记录
                enterInfo = m_enterManager.Get(outInfo.CredentialType, outInfo.CredentialNo, enterOutTypeForEnter, outInfo.EventTime);
            }

            // The database timing is logged only when no cloud match was made.
            if (!isMatched)
            {
                m_stopwatch.Stop();
                msg = string.Format("车牌:{0} 大出获取数据库中的大入记录耗时{1}ms", outInfo.CredentialNo, m_stopwatch.ElapsedMilliseconds.ToString());
                AddBllLogs(outInfo.CredentialNo, msg);
            }
            //车牌模式匹配不到入场记录， 则弹出图片墙，匹配
            if (!isMatched && ((enterInfo == null) || (outInfo.CredentialNo == "未识别")))
            {
                // A cancelled credential is billed with set meal index 54 before any matching is
                // attempted.
                if (state.Credential.State == EnumCredentialState.已注销)
                {
                    outRecord.SetMeal = m_setMealManager.GetByIndex(54);
                    state.SetMealResult = outRecord.SetMeal;
                    EnvironmentInfo.Log.WriteDebugLog(string.Format("车牌:{0} 出场凭证状态已注销，转临时车", outRecord.CredentialNO));
                }
                // Fuzzy matching and the picture wall are used only when the vehicle is not a
                // multi-entry monthly car, not an exempt or full-open release, and not already
                // through an open gate. In all other cases an entry is synthesized at the exit
                // time.
                if (!IsMultiEnterOut(state.RuleInfo, state.SetMealResult)
                    && outInfo.ParkEventType != EnumParkEventType.除外放行
                    && outInfo.ParkEventType != EnumParkEventType.全开放行
                    && outInfo.OpenGateStatus != EnumOpenGateStatus.打开)
                {
                    //精准匹配没有查到记录才进行模糊匹配
                    PassageRulesInfo passageRulesInfo = m_passageRules.GetPassageRules();
                    // Same mapping as the cloud request: 1 for a big exit and 3 otherwise.
                    int ioType = outInfo.EnterOutType == 2 ? 1 : 3;
                    // The configured precision bounds how loose the fuzzy plate comparison may be.
                    int recPrecision = passageRulesInfo.RecPrecision;
                    if (outRecord.IsManual)
                    {
                        //手动受控不能模糊匹配
                        recPrecision = 0;
                    }
                    // Fuzzy candidates are entry records near this plate before the event time.
                    List<EnterInfo> lstEnterInfo = m_ucPictureWall.GetFuzzyRecord(outInfo.CredentialNo, ioType,
                        recPrecision, outInfo.EventTime);
                    // Exactly one candidate and a recognized plate count as a match. Zero
                    // candidates or several go to the picture wall.
                    if (lstEnterInfo.Count > 0 && lstEnterInfo.Count == 1 && outInfo.CredentialNo != "未识别")
                    {
                        // Logs that the fuzzy match succeeded.
                        msg = string.Format("车牌:{0} 精准匹配没有查到记录，模糊匹配成功", outInfo.CredentialNo);
                        AddBllLogs(outInfo.CredentialNo, msg);
                        // The single candidate becomes the entry, and isMatched skips the later
                        // mismatch log.
                        enterInfo = lstEnterInfo[0];
                        isMatched = true;
                    }
                    else
                    {
                        // Logs that the picture wall is about to be used.
                        msg = string.Format("车牌:{0} 没有匹配到入场记录，弹出图片墙", outInfo.CredentialNo);
                        AddBllLogs(outInfo.CredentialNo, msg);
                        #region <--------没有读取到入场记录则进入图片墙-------->
                        // Prepared up front. Every branch below either shows it and returns, or
                        // synthesizes an entry and continues.
                        AccountReveiveableViewInfo view = new AccountReveiveableViewInfo();
                        view.IsFuzzyMatch = true;
                        view.OutInfo = outRecord;
                        view.TaskID = outRecord.ID;
                        view.Plate = outRecord.Plate;

                        #region unmannedmode, get enterrecord or showwarnviewdata
                        // With someone on duty, only a valid monthly car skips the picture wall.
                        if (!EnvironmentInfo.UnMannedMode)
                        {
                            // Only monthly set meals can skip the wall here.
                            if (outRecord.SetMeal.SetMealType == EnumSetMealType.某月某天 ||
                                outRecord.SetMeal.SetMealType == EnumSetMealType.某月某时)
                            {
                                // The car must not be expired and must be within its valid period
                                // to skip the wall.
                                if (state.enumReason != EnumCheckValidationReason.过期
                                    && m_ucEnterOutUtility.CheckPeriod(outRecord.SetMeal))
                                {
                                    // A valid monthly car is treated as a multi-out with a
                                    // synthesized zero-stay entry.
                                    enterInfo = GetEnterRecordWhenMultiOut(outInfo, state, outRecord);
                                    msg = string.Format("车牌:{0} 未匹配到入场记录，且未过期且在有效时段内，直接当做多出处理",
                                        outInfo.CredentialNo);
                                    // Logs the multi-out decision.
                                    AddBllLogs(outInfo.CredentialNo, msg);
                                }
                                else
                                {
                                    // An expired or out-of-period monthly car is sent to the
                                    // picture wall.
                                    ChangeCloudSeatMode(true);
                                    Sound(EnumSound.出场选择进场, outInfo);
                                    m_notifyToView.ShowAccountReceiveableInfo(view);
                                    // The operator's choice resumes the exit.
                                    return;
                                }
                            }
                            else
                            {
                                // A temporary car with no entry also goes to the picture wall.
                                ChangeCloudSeatMode(true);
                                Sound(EnumSound.出场选择进场, outInfo);
                                m_notifyToView.ShowAccountReceiveableInfo(view);
                                return;
                            }
                        }
                        else
                        {
                            //提示音播报  脱机模式不显示界面
                            if ((m_trusteeInfo.TrusteeStatus) || (EnvironmentInfo.EnabledCloudSeat))
                            {
                                // Unattended but with remote operators (trustee or cloud seat),
                                // the picture wall is still shown, to them.
                                ChangeCloudSeatMode(true);
                                Sound(EnumSound.出场选择进场, outInfo);
                                m_notifyToView.ShowAccountReceiveableInfo(view);
                                return;
                            }
                            else
                            {
                                // Fully unattended: only a compare-fail mode of 绿灯放行 lets the car
                                // out, as a multi-out.
                                PassageRulesInfo ruleInfo = m_passageRules.GetPassageRules();
                                if (ruleInfo != null &&
                                    ruleInfo.CompareFailProcessMode == enumCompareFailMode.绿灯放行)
                                {
                                    // The synthesized entry lets the exit continue to billing with
                                    // zero stay.
                                    enterInfo = GetEnterRecordWhenMultiOut(outInfo, state, outRecord);
                                    EnvironmentInfo.Log.WriteWarnLog(string.Format(
                                        "车牌:{0} 系统无人值守，且出口比对失败免费放行，多出处理",
                                        outInfo.CredentialNo));
                                }
                                else
                                {
                                    // Otherwise the exit is dropped. An extended-flag record also
                                    // gets the overflow prompt, and the buffer flag is closed so
                                    // the request does not stay pending.
                                    if (outInfo.ExtendFlag != 0)
                                    {
                                        Sound(EnumSound.无有效的入场记录溢出放行, outInfo);
                                    }
                                    // Closes the buffer flag before dropping the exit.
                                    m_ucRequestBuffer.ProcessEndingUpdateFlag(true, outRecord.ID.ToString());
                                    //除外放行情况没有入场记录则忽略该出场记录
                                    return;
                                }
                            }
                        }

                        #endregion

                        #endregion
                    }

                }
                else
                {
                    //没有匹配到大入记录，可能是受控道放行造成的
                    enterInfo = GetEnterRecordWhenMultiOut(outInfo, state, outRecord);
                }
            }
            // Logs when the controller's set meal differs from the authenticated one, skipped for
            // manual releases and matched exits.
            if (!isMatched && outInfo.SetMealIndex != state.SetMealResult.ID)
            {
                //下位机上传的套餐类型与上位机数据库中的套餐类型不一致
                if (!outInfo.IsManual)
                {
                    // Includes the controller name so the mismatch can be traced to a lane.
                    msg = string.Format("设备:{0} 车牌:{1} 下位机上传的套餐类型与上位机数据库中的套餐类型不一致", outInfo.Controller.Name,
                        outInfo.CredentialNo);
                    AddBllLogs(outInfo.CredentialNo, msg);
                }
            }


            #endregion

            #region 计算停车价格
            //如果匹配了则修正相关数据
            outRecord.EnterInfo.ID = enterInfo.ID;
            // IsPlateLock passes EnterInfo.ID to the lock check, which is why the ID is copied
            // into the still-blank entry on the line above first.
            outRecord.IsLock = IsPlateLock(outRecord);
            // After a manual pick, the saved plate follows the chosen entry.
            if (outRecord.EventType == EnumParkEventType.手动点选匹配)
            {
                // Takes the plate from the chosen entry.
                outRecord.Plate = enterInfo.Plate;
            }
            // Carries over whether a sound has already played, such as the lock prompt, so
            // MatchSuccessThenSound works with the current flag.
            outInfo.SoundFlag = outRecord.SoundFlag;
            // A true return means a registered-only refusal was confirmed against this entry, so
            // the exit ends here like any other refusal.
            if (MatchSuccessThenSound(state, outInfo, enterInfo))
            {
                //直接更新数据库中的销账标志
                m_ucRequestBuffer.ProcessEndingUpdateFlag(true, outInfo.SerialNo.ToString());
                //鉴权失败直接返回
                msg = string.Format("车牌:{0} 鉴权失败，大出流程结束，原因:{1}", outInfo.CredentialNo, state.Reason);
                // Logs why the exit flow ended.
                AddBllLogs(outInfo.CredentialNo, msg);
                return;
            }


            #region 算费

            // From here on, views go to the standard registration.
            ChangeCloudSeatMode(false);
            //替换入场记录
            outRecord.EventType = outInfo.ParkEventType;
            // Keeps the sound flag that MatchSuccessThenSound may have changed.
            outRecord.SoundFlag = outInfo.SoundFlag;
            // ChangingId may have been set by MatchSuccessThenSound. ReSound later replays from
            // this data.
            outRecord.DisplayAndSoundData = new DisplayAndSoundData { ChangingId = outInfo.ChangingId };
            // Replaces the blank EnterInfo created by GetOutInfo with the matched or synthesized
            // entry.
            outRecord.EnterInfo = enterInfo;
            // A full-open entry makes the exit privileged. It gets a synthetic owner with set meal
            // index 54, and MatchSuccessfulOut then gives it a zero bill.
            if (enterInfo.EventType == EnumParkEventType.全开放行)
            {
                //匹配特权车流程
                outRecord.EventType = EnumParkEventType.全开放行;
                // Uses set meal index 54 for the privileged exit.
                outRecord.SetMeal = m_setMealManager.GetByIndex(54);
                outRecord.Credential = new CredentialInfo
                {
                    No = outRecord.CredentialNO,
                    Owner = new PersonnelInfo
                    {
                        ID = 0,
                        Name = "特权车",
                        No = "0",
                        VirtualSlot = new List<VirtualSlotInfo>
                        {   new VirtualSlotInfo
                            {
                                // The owner's only slot carries the same set meal, so code reading
                                // VirtualSlot[0] finds one.
                                SetMeal = m_setMealManager.GetByIndex(54)
                            }
                        }
                    },
                    Plate = outRecord.Plate,
                    Type = outRecord.CredentialType,
                    State = EnumCredentialState.正常,
                };
                // The entry time is copied so the sound shows the real stay.
                outInfo.EnterTime = enterInfo.EnterTime;
                // Plays the release prompt and records that a sound was played.
                Sound(EnumSound.缓存提取放行, outInfo);
                // Records that the privileged exit already played its sound.
                outRecord.SoundFlag = outInfo.SoundFlag;
            }

            if (enterInfo.EventType == EnumParkEventType.访客登记放行)
            {
                // Copies the visitor owner's identity from the entry so the saved exit shows the
                // visitor.
                outRecord.Credential.Owner.Name = enterInfo.Credential.Owner.Name;
                outRecord.Credential.Owner.No = enterInfo.Credential.Owner.No;
                outRecord.Credential.Owner.ID = enterInfo.Credential.Owner.ID;
                // Marks the exit as a visitor release.
                outRecord.EventType = EnumParkEventType.访客登记放行;
            }

            // True means WhenSetMealNotMatch already computed a partial temporary bill, so normal
            // billing is skipped and the gate logic runs on that bill.
            if (WhenSetMealNotMatch(state, outRecord, enterInfo))
            {
                // Uses the bill WhenSetMealNotMatch already computed.
                OpenGateWay(outRecord);
                return;
            }

            // Normal case: bill and open.
            MatchSuccessfulOut(outRecord);
            #endregion
            #endregion
        }
        #endregion
        /// <summary>
        /// 匹配成功后妆发算费，保存
        /// </summary>
        /// <param name="outRecord"></param>
        public void MatchSuccessfulOut(OutInfo outRecord)
        {
            // Bills an exit whose entry is settled, then opens through OpenGateWay, unless the
            // charge standard is broken.
            string msg = string.Format("车牌:{0} 是否在线请求标志IsOnlineReqeust={1}", outRecord.CredentialNO,
                        outRecord.IsOnlineReqeust);
            AddBllLogs(outRecord.CredentialNO, msg);
            // Zero stay is billed as free, along with exempt and full-open events.
            // GetEnterRecordWhenMultiOut times its entries at OutTime, so synthesized multi-out
            // exits land here with a zero bill.
            if (outRecord.EventType == EnumParkEventType.除外放行
                || outRecord.EventType == EnumParkEventType.全开放行
                || outRecord.EnterInfo.EventType == EnumParkEventType.全开放行
                || outRecord.OutTime == outRecord.EnterInfo.EnterTime)
            {
                //除外放行和全开放行不计费，取默认的账单
                GetDefaultBill(outRecord);
            }
            else
            {
                // Becomes true when police or military exemption applies; normal billing is then
                // skipped.
                bool isPoliceFree = false;
                //军警车处理
                if (EnvironmentInfo.IsPoliceFree)
                {
                    // A plate counts as police or military when its color is 军车号牌, it starts with
                    // WJ in any letter case, or it ends with 警.
                    if (outRecord.EumPlateColor == EnumPlateColor.军车号牌 || outRecord.Plate.ToUpper().StartsWith("WJ") || outRecord.Plate.EndsWith("警"))
                    {
                        // Logs the exemption.
                        EnvironmentInfo.Log.WriteWarnLog(string.Format("车牌:{0} 军警车牌免费", outRecord.Plate));
                        // Police and military plates get a zero bill.
                        GetDefaultBill(outRecord);
                        // Skips normal billing below.
                        isPoliceFree = true;
                    }

                }
                // Normal billing for every other exit.
                if (!isPoliceFree)
                {
                    // True means a broken charge standard. CheckChargeStandard has already played
                    // the prompt and closed the buffer flag, so the gate is not opened.
                    if (CreateBill(outRecord))
                    { return; }
                    //当需要进行云支付等待且账单合计金额大于0时，超出代扣限额则不代扣，不代扣时学习云账单
                    if ((EnvironmentInfo.WaitCloudPayFlag) && (outRecord.Bill.AccountReceivable > 0))
                    {
                        // Deduction is withdrawn when the amount exceeds the limit. For example,
                        // 120 against a limit of 100 sets ReplaceDeduct to 0, and the cloud bill
                        // is traced instead.
                        if (outRecord.Bill.AccountReceivable > outRecord.Bill.WithHoldLimit)
                        {
                            // Withdraws the deduction.
                            outRecord.Bill.ReplaceDeduct = 0;
                        }
                        if (0 == outRecord.Bill.ReplaceDeduct)
                        {
                            // Traces the cloud bill for a car that will not be deducted.
                            m_billManager.TraceCloudBill(outRecord.Bill);
                        }
                    }
                }
            }
            // Reached for free, exempt and successfully billed exits alike.
            OpenGateWay(outRecord);
        }
        #region 发锁车消息
        /// <summary>
        /// 车牌是否锁车
        /// </summary>
        /// <param name="outRecord"></param>
        /// <returns></returns>
        bool IsPlateLock(OutInfo outRecord)
        {
            // Only big exits are checked for a lock; other exits always report unlocked.
            bool result = false;
            if (outRecord.EnterOutType == 2)
            {   //只有大出口需要对车牌进行锁车判断
                // Times the lock check.
                m_stopwatch.Restart();
                // The check takes the plate and the entry record ID, which is why callers set
                // EnterInfo.ID before calling.
                if (m_plateLockManager.JudgePlateLockCar(outRecord.Plate, outRecord.EnterInfo.ID))
                {
                    // Plays the lock prompt and marks the sound as played.
                    Sound(EnumSound.锁车, GetVehiclePassInfo(outRecord));
                    outRecord.SoundFlag = true;
                    // Locked exits always need a decision; OpenGateWay and IsConfirmOpenGate both
                    // test IsLock.
                    result = true;
                    //通知中心从云拥脚本的黑白名单中删除该车牌，已经云端入场通知各上位机，各上位机禁止该车牌入场
                    NotifyLockCarOut notify = new NotifyLockCarOut();
                    // Needs a credential with an owner. NotifyType 0 reports a locked car leaving,
                    // while UnLock sends 1.
                    notify.PersonNo = outRecord.Credential.Owner.No;
                    notify.Plate = outRecord.Credential.No;
                    notify.Time = DateTimeHelper.CurrentTime;
                    notify.OperatorNo = m_operator.CurrentOperator.OperatorNO;
                    notify.DeviceId = outRecord.ParkingController.ID;
                    notify.NotifyType = 0;
                    // Notifies the center.
                    m_syncProxy.NotifyLockCarOut(notify);
                }
                // Logs how long the lock check took.
                m_stopwatch.Stop();
                string msg = string.Format("车牌:{0} 判断是否锁车耗时{1}ms", outRecord.CredentialNO, m_stopwatch.ElapsedMilliseconds.ToString());
                AddBllLogs(outRecord.CredentialNO, msg);
            }
            // Returns whether the plate is locked.
            return result;
        }
        #endregion
        #region 开闸相关，主要是OpenGateWay，取消和OK有之前重复，其余方法都是有其存在意义的
        /// <summary>
        /// Sends a positive validation result first, then decides between operator confirmation,
        /// waiting for an unlock, waiting for payment, and opening the gate at once.
        /// </summary>
        private void OpenGateWay(OutInfo outRecord)
        {
            // The validation result always says the vehicle is valid here; refusals were sent
            // earlier by CheckValid.
            SendValidateResult(new CheckValidationState() { Result = EnumCheckValidationResult.有效, Reason = "鉴权通过", ParkingController = outRecord.ParkingController, SetMealResult = outRecord.SetMeal }, outRecord.CredentialNO, outRecord.PlateColor, outRecord.Bill, outRecord.NeedSendValidationResult);
            // Beyond deciding, IsConfirmOpenGate may overwrite outRecord.EventType with the
            // entry's event type for charged monthly exits.
            bool isConfirmOpenGate = IsConfirmOpenGate(outRecord);
            if (isConfirmOpenGate)     //应收金额>0，弹收费界面
            {
                // Under trustee, a locked plate waits for unlock. The record is parked in
                // ChargeBacklog so AppUnLockSuccess can find it by ID.
                if ((m_trusteeInfo.TrusteeStatus) && (outRecord.IsLock))
                {
                    ChargeBacklog.Set(outRecord.ID, outRecord);
                    PlateWaitUnlockInfo info = new PlateWaitUnlockInfo()
                    {
                        Plate = outRecord.CredentialNO,
                        EnterRecordId = outRecord.EnterInfo.ID.ToString(),
                        OutRecordId = outRecord.ID,
                        OutDeviceId = outRecord.ParkingController.ID,
                        NeedCountDown = false
                    };
                    //显示UI界面
                    m_ucWaitingForPlateLock.InitUnlockThread(info);
                    // Starts waiting for the unlock.
                    m_ucWaitingForPlateLock.Start();
                }
                else
                {
                    // Any other confirmation goes to the charge screen.
                    AskOpenGate(outRecord);
                }

            }
            else
            {          //免费车出场,弹账单界面
                // UnMannedTips returns true for a locked record without prompting. For an unpaid
                // bill it has already prompted, closed the buffer flag and pushed the charge view.
                // When WaitCloudPayFlag is off, nothing further happens on this path.
                if (UnMannedTips(outRecord))
                {
                    // Only with cloud-pay waiting enabled does the record stay pending for
                    // payment.
                    if (EnvironmentInfo.WaitCloudPayFlag)
                    {
                        // Confirm is disabled because payment, not the operator, releases the car.
                        AccountReveiveableViewInfo info = GetViewInfo(outRecord);
                        info.EnableConfirmBtn = false;
                        // Parked so the cloud-pay callbacks, which receive only the TaskID, can
                        // find the record.
                        ChargeBacklog.Set(outRecord.ID, outRecord);
                        // Model 0 only shows the pending view; any other model starts the
                        // background wait.
                        if (EnvironmentInfo.WaitCloudPayModel == 0)
                        {
                            if (EnvironmentInfo.IsStackModel && _updateViewCallBack != null)
                            {
                                // In stack mode the view is pushed through the update callback as
                                // well.
                                _updateViewCallBack(info);
                            }
                            if (m_notifyToView != null)
                            {
                                // Shows the pending view.
                                m_notifyToView.ShowAccountReceiveableInfo(info);
                            }
                        }
                        else
                        {
                            // Tells the operator the car is waiting for payment.
                            ShowMessage(string.Format("车牌:{0} 进入支付等待中...", outRecord.CredentialNO));
                            // Starts the background payment wait.
                            CreateNewTaskForCloudPay(info);
                        }

                    }
                }
                else
                {
                    // Nothing to pay or confirm, so the gate opens immediately.
                    AutoOpenGate(outRecord);
                }
            }
        }

        /// <summary>
        /// 无人值守时有费用的提示处理
        /// </summary>
        /// <param name="outRecord"></param>
        /// <returns>true 需要等待缴费</returns>
        private bool UnMannedTips(OutInfo outRecord)
        {
            // A locked record always waits, and no prompt is played here.
            if (outRecord.IsLock)
            {
                return true;
            }
            // An unpaid positive bill prompts the driver. A bill that was deducted or is zero
            // returns false, and the caller opens the gate.
            if (outRecord.Bill.AccountReceivable > 0 && outRecord.Bill.ReplaceDeduct == 0)
            {
                // Codes 0, 1000, 1004 and 1007, or WithHoldMode 2, select the ordinary prompts.
                // Any other code counts as a failed verification; SoundCharge applies the same
                // test.
                if (EnvironmentInfo.WithHoldMode != 2 && outRecord.Bill.SignatoryCode != 1004 && outRecord.Bill.SignatoryCode != 1007 && outRecord.Bill.SignatoryCode != 1000 && outRecord.Bill.SignatoryCode != 0)
                {
                    if (EnvironmentInfo.UnMannedMode)
                    {
                        // The unattended variant asks for a QR scan.
                        Sound(EnumSound.无感验签失败请扫码缴费, GetVehiclePassInfo(outRecord));
                    }
                    else
                    {
                        // The attended variant asks for payment.
                        Sound(EnumSound.无感验签失败请缴费, GetVehiclePassInfo(outRecord));
                    }
                }
                else if (outRecord.Bill.Paid > 0)
                {
                    // Something was paid already, so the driver hears a top-up prompt. For
                    // example, Paid 5 with 3 still receivable.
                    Sound(EnumSound.请补交费用, GetVehiclePassInfo(outRecord));
                }
                else
                {
                    // Nothing paid yet, so the plain payment prompt plays.
                    Sound(EnumSound.请缴费, GetVehiclePassInfo(outRecord));
                }
                // Records that a sound was played.
                outRecord.SoundFlag = true;
                // The buffer flag is closed because the exit now waits outside the normal request
                // flow.
                m_ucRequestBuffer.ProcessEndingUpdateFlag(true, outRecord.ID.ToString());
                // Pushes the charge view and, when enabled, the payment QR code.
                SendToHDMI(outRecord, true);
                // Tells the caller to wait instead of opening.
                return true;
            }
            // Nothing to pay, so the caller opens the gate.
            return false;
        }

        /// <summary>
        /// 通知收费显示界面，并下发支付二维码到控制机
        /// </summary>
        /// <param name="outRecord"></param>
        /// <param name="needShowQRCode"></param>
        private void SendToHDMI(OutInfo outRecord, bool needShowQRCode = true)
        {
            // The charge display is updated whether or not a QR code follows.
            if (m_chargeView != null)
            {
                m_chargeView.NotifyChargeForm(GetViewInfo(outRecord));
            }
            // QR codes are only sent when cloud-pay waiting is enabled.
            if (EnvironmentInfo.WaitCloudPayFlag)
            {
                // Callers can suppress the QR code with needShowQRCode.
                if (needShowQRCode)
                {
                    PayDrcodeLinkInfo linkInfo = new PayDrcodeLinkInfo();
                    string payLink = "";
                    // The link comes from the center only when both center links and the SDK are
                    // enabled; otherwise it is built locally from the entry ID.
                    if (EnvironmentInfo.GetPayQrCodeLinkFromCenter && EnvironmentInfo.IsEnabledSdk)
                    {
                        // A failed center request is logged and leaves payLink empty.
                        try
                        {
                            GetPayQrcodeLinkParameter parameter = new GetPayQrcodeLinkParameter();
                            // Amounts are sent in cents by truncating casts. For example, 12.50
                            // becomes 1250 and 12.345 becomes 1234.
                            parameter.charge = (int)(outRecord.Bill.AccountReceivable * 100);
                            parameter.chargeTotal = (int)(outRecord.Bill.Fees * 100);
                            // Identifies the lane, entry, exit and bill the link pays for.
                            parameter.chargeDeviceID = outRecord.ParkingController.ID.ToString();
                            parameter.discountAmount = (int)(outRecord.Bill.Benefit * 100);
                            parameter.paid = (int)(outRecord.Bill.Paid * 100);
                            parameter.plateNumber = outRecord.Plate;
                            parameter.enterRecordId = outRecord.EnterInfo.ID;
                            parameter.outRecordId = outRecord.ID;
                            parameter.orderNo = outRecord.Bill.ID;
                            // Requests the link from the center.
                            payLink = m_webApiProxy.GetPayQrcodeLink(parameter);
                        }
                        catch (Exception ex)
                        {
                            // Logs the failure; payLink stays empty.
                            EnvironmentInfo.Log.WriteErrorLog(ex);
                        }
                    }
                    else
                    {
                        // Local link built from the entry record ID.
                        payLink = m_prkInfoManager.GetQRCodeUrl(outRecord.EnterInfo.ID);
                    }
                    // Without a link, nothing is sent to the controller.
                    if (string.IsNullOrEmpty(payLink))
                    {
                        return;
                    }
                    // Fills the link info for the controller screen.
                    linkInfo.PayLink = payLink;
                    // Amount in cents with the same truncation as above.
                    linkInfo.Money = (int)(outRecord.Bill.AccountReceivable * 100);
                    // The exit ID is used as the transaction ID.
                    linkInfo.TransactionID = outRecord.ID.ToString();
                    linkInfo.CarPlate = outRecord.CredentialNO;
                    linkInfo.FacePayFlag = 1;
                    linkInfo.PaperMoneyFlag = 1;
                    // Downloads the link to the lane controller.
                    m_parkingControllerProxy.DownLoadPayDrcodeLink(outRecord.ParkingController, linkInfo);
                    // Logs that the QR code was sent.
                    string msg = string.Format("车牌:{0} 发送二维码信息到控制机lcd屏显示", outRecord.CredentialNO);
                    AddBllLogs(outRecord.CredentialNO, msg);
                }
            }
        }

        /// <summary>
        /// 根据车场支付等待配置处理等待云支付请求
        /// </summary>
        /// <param name="viewInfo"></param>
        private void CreateNewTaskForCloudPay(AccountReveiveableViewInfo viewInfo)
        {
            // Resolved once and kept, because IsHaveCar needs it for every poll.
            if (m_ucDeviceStatus == null)
            {
                m_ucDeviceStatus = EnvironmentInfo.Dependency.ResolveType<UCDeviceStatus>();
            }
            // Resolved on every call; per the existing note the container returns a single
            // instance.
            m_ucWaitingForCloudPay = EnvironmentInfo.Dependency.ResolveType<UCWaitingForCloudPay>();
            // The waiter polls these two delegates: IsHaveCar for presence at the lane and
            // IsCloudSuccess for payment.
            m_ucWaitingForCloudPay.FuncIsHaveACar = IsHaveCar;
            m_ucWaitingForCloudPay.FuncJudgeCloudPay = IsCloudSuccess;
            m_ucWaitingForCloudPay.OnCloudPaySuccess -= m_ucWaitingForCloudPay_OnCloudPaySuccess;//等待用例是单例：同一处理只登记一次
            m_ucWaitingForCloudPay.OnCancelCloudPay -= m_ucWaitingForCloudPay_OnCancelCloudPay;
            m_ucWaitingForCloudPay.OnCloudPaySuccess += m_ucWaitingForCloudPay_OnCloudPaySuccess;
            m_ucWaitingForCloudPay.OnCancelCloudPay += m_ucWaitingForCloudPay_OnCancelCloudPay;
            // A zero or negative amount starts no wait, so a locked but free exit reaching here
            // stays parked in ChargeBacklog.
            if (viewInfo.AccountReceivable > 0)
            {
                // Remembers the view being waited on.
                m_viewInfo = viewInfo;
                // Starts the waiting thread.
                m_ucWaitingForCloudPay.InitWaitPayThread(m_viewInfo);
                m_ucWaitingForCloudPay.Start();
            }
        }

        /// <summary>
        /// Raised by the waiter when payment is confirmed. The parked record is looked up by TaskID
        /// and opened; a record already gone from the backlog is ignored.
        /// </summary>
        private void m_ucWaitingForCloudPay_OnCloudPaySuccess(AccountReveiveableViewInfo viewInfo)
        {
            // Serializes repeated success events.
            lock (objopen)
            {
                OutInfo outInfo = ChargeBacklog.Get(viewInfo.TaskID);
                if (outInfo != null)
                {
                    // Opens the gate and saves the record.
                    AutoOpenGate(outInfo);
                }
            }
        }

        /// <summary>
        /// Raised when the wait is abandoned. isAutoCancel true suppresses the 按取消 event that a
        /// manual cancel would send.
        /// </summary>
        private void m_ucWaitingForCloudPay_OnCancelCloudPay(AccountReveiveableViewInfo viewInfo)
        {
            // Serializes repeated cancel events.
            lock (objcancel)
            {
                // Removes the parked record and closes the buffer flag.
                Cancel(viewInfo.TaskID, "", true);
            }
        }

        /// <summary>
        /// Polled by the waiter. Returns a view only once the bill is found paid, and null while
        /// unpaid or when the record is no longer parked.
        /// </summary>
        private AccountReveiveableViewInfo IsCloudSuccess(AccountReveiveableViewInfo viewInfo)
        {
            // Serializes concurrent polls.
            lock (objissuccess)
            {
                OutInfo outInfo = ChargeBacklog.Get(viewInfo.TaskID);
                if (outInfo != null)
                {
                    // Re-traces the bill; a view comes back only when it is paid.
                    return ReChargeWhenColudWaitPay(outInfo.ID, outInfo.IsLock);
                }
                else
                {
                    // Record no longer parked.
                    return null;
                }
            }
        }

        /// <summary>
        /// Reports whether the lane's presence sensor sees a vehicle. It returns false when the
        /// controller is unknown, has no sub-devices, or has no Sense device, and true only when
        /// the sensor state is 有车.
        /// </summary>
        private bool IsHaveCar(bool enterFlag, AccountReveiveableViewInfo viewInfo)
        {
            // Fresh controller states are read on every call.
            m_lstDevice = m_ucDeviceStatus.GetBufferMemoryState();
            ParkingController ctrl;
            // enterFlag picks the entry or exit device from the view.
            if (enterFlag)
            {
                //根据控制机Id找到下位机状态
                ctrl = m_lstDevice.Find(x => x.ID == viewInfo.EnterDevice.ID);
            }
            else
            {
                //根据控制机Id找到下位机状态
                ctrl = m_lstDevice.Find(x => x.ID == viewInfo.OutDevice.ID);
            }
            // An unknown controller ends in the final false.
            if (ctrl != null)
            {
                // No sub-devices means no sensor, so no car.
                if (ctrl.SubDeviceInfos == null)
                {
                    return false;
                }
                //根据下位机Id找到下位机通讯状态
                Sense sense = ctrl.SubDeviceInfos.Find(x => x.GetType() == typeof(Sense)) as Sense;
                // Only a Sense sub-device is consulted.
                if (sense != null)
                {
                    // Any state other than 有车 means no car.
                    if (sense.SenseState != EnumSenseState.有车)
                    {
                        return false;
                    }
                    // Car present.
                    return true;
                }
            }
            // No controller or no sensor found.
            return false;
        }

        #endregion
        #region 闸机状态为0的出场处理
        /// <summary>
        /// 闸机状态为0的出场处理
        /// </summary>
        /// <param name="response"></param>
        /// <param name="passInfo"></param>
        /// <param name="state"></param>
        private void OnQuerySuccess(QueryCarportResponse response, VehiclePassInfo passInfo, CheckValidationState state)
        {
            // Builds an entry from a carport query response and bills through MatchSuccessfulOut.
            // DateTime.Parse throws if StartTime is not a parseable date.
            OutInfo outRecord = GetOutInfo(passInfo, state);
            // Entry ID and start time come from the response; the rest comes from authentication
            // and the pass event.
            EnterInfo enterInfo = new EnterInfo
            {
                ID = response.RecordId,
                Credential = state.Credential,
                ParkingController = state.ParkingController,
                EnterTime = DateTime.Parse(response.StartTime),
                Operator = m_operator.CurrentOperator,
                SetMeal = state.SetMealResult,
                Remark = "",
                EnterOutType = passInfo.EnterOutType,
                EventType = passInfo.ParkEventType,
                Flags = new RecordFlags
                {
                    ExtendFlag = passInfo.ExtendFlag,
                    OfflineFlag = passInfo.OfflineFlag,
                    TrusteeFlag = passInfo.TrusteeFlag
                },
                BoxID = EnvironmentInfo.BoxID,
                SoundFlag = passInfo.SoundFlag,
                EnterPicturePath = response.ImgPlatePath,
                PlaceShareInfo = new PlaceShareInfo
                {
                    PlaceShareFlag = false,
                    ShareOrderID = "",
                    PlaceShareEvent = enumPlaceShareEvent.无
                }
            };
            // Records how the entry was found.
            outRecord.Remark = "匹配停车位记录";
            // Attaches the built entry to the exit.
            outRecord.EnterInfo = enterInfo;
            // Bills and opens.
            MatchSuccessfulOut(outRecord);
        }
        #endregion

        #region 鉴权业务处理
        /// <summary>
        /// 当月租车出入场套餐不一致的操作
        /// </summary>
        /// <param name="state"></param>
        /// <param name="enterInfo"></param>
        /// <param name="outRecord"></param>
        private bool WhenSetMealNotMatch(CheckValidationState state, OutInfo outRecord, EnterInfo enterInfo)
        {
            // Reconciles the entry's set meal with the authenticated one. It returns true only
            // when it has billed the exit itself (expired-to-temporary and issued-inside cases),
            // so callers must skip normal billing. False means the caller bills normally.
            bool result = false;
            //如果是月租登记凭证则修改
            //如果是物理凭证检查车牌
            if (state.Credential != null && state.Credential.State == EnumCredentialState.已注销)
            {
                // A cancelled credential whose entry was monthly keeps its monthly treatment only
                // while the slot is not stopped.
                if (enterInfo.SetMeal.SetMealType == EnumSetMealType.某月某天
                    || enterInfo.SetMeal.SetMealType == EnumSetMealType.某月某时)
                {
                    // Reads the first virtual slot, so the owner must have at least one.
                    if (state.Credential.Owner.VirtualSlot[0].StopUsing == 0)
                    {
                        #region 非临停时
                        // An expired car is warned and re-tagged for temporary charging.
                        if (state.enumReason == EnumCheckValidationReason.过期)
                        {
                            ShowWarningMessage(state.Reason);
                            // Re-tags the exit for temporary charging.
                            outRecord.EventType = EnumParkEventType.临时车计费匹配到月租车出入场记录;
                        }
                        #endregion
                        // Returns false; the caller bills normally.
                        return result;
                    }
                }
                else
                {
                    // A cancelled credential with a non-monthly entry simply adopts the entry's
                    // set meal and event type.
                    outRecord.SetMeal = enterInfo.SetMeal;
                    outRecord.EventType = enterInfo.EventType;
                    // Returns false; the caller bills normally.
                    return result;
                }
            }
            else
            {
                // An active credential that is expired is warned and re-tagged for temporary
                // charging.
                if (state.enumReason == EnumCheckValidationReason.过期)
                {
                    ShowWarningMessage(state.Reason);
                    // Re-tags the exit for temporary charging.
                    outRecord.EventType = EnumParkEventType.临时车计费匹配到月租车出入场记录;
                }
                // These two entry event types override whatever the exit was tagged with.
                if (enterInfo.EventType == EnumParkEventType.月租车未登记 || enterInfo.EventType == EnumParkEventType.临时车计费匹配到月租车出入场记录)
                {

                    // Copies the entry's event type.
                    outRecord.EventType = enterInfo.EventType;   
                }


            }
            #region 多月车算费策略，发行凭证最大月数超长期过期预警
            // Sends a warning event when a monthly slot's span in days exceeds the long-term
            // threshold, or, failing that, the shorter one. For example, a slot of 90 days with
            // thresholds of 365 and 30 raises the 超期预警 event.
            if (state.SetMealResult != null)
            {
                if (state.SetMealResult.SetMealType == EnumSetMealType.某月某时 ||
                        state.SetMealResult.SetMealType == EnumSetMealType.某月某天)
                {
                    // Reads the first virtual slot, so the owner must have at least one.
                    VirtualSlotInfo virtualSlotInfo = state.Credential.Owner.VirtualSlot[0];
                    if ((virtualSlotInfo.EndDate.Date - virtualSlotInfo.StartDate.Date).TotalDays > EnvironmentInfo.NumOverMonthNeedWarning)
                    {
                        // Long-term warning event.
                        m_ucEvent.SendEnterOutEvent(outRecord, EnumEventType.月租凭证车牌超长期过期预警, "月报凭证/车牌超长期过期预警");
                    }
                    else
                    {
                        if ((virtualSlotInfo.EndDate.Date - virtualSlotInfo.StartDate.Date).TotalDays > EnvironmentInfo.NumOverDayNeedWarning)
                        {
                            // Shorter-term warning event.
                            m_ucEvent.SendEnterOutEvent(outRecord, EnumEventType.月租凭证车牌超期预警, "月报凭证/车牌超期预警");
                        }
                    }


                }
            }
            #endregion
            #region 计费套餐与记录套餐不一致，以记录套餐为准
            // Holds the log message chosen by the branches below.
            string msg = "";
            // The entry's set meal differs and authentication says temporary.
            if (enterInfo.SetMeal.ID != state.SetMealResult.ID && state.SetMealResult.SetMealType == EnumSetMealType.常时段)
            {
                // A monthly car that expired or was stopped while parked is charged only for time
                // after its EndDate or StopServiceTime. For example, EndDate 10:00 and exit 13:30
                // store 12600 temporary seconds on the entry.
                if ((outRecord.EventType == EnumParkEventType.临时车计费匹配到月租车出入场记录 && enterInfo.SetMeal.IsMonth()) || state.Credential.Owner.VirtualSlot[0].StopUsing == 1)
                {

                    // Logs that the expired-to-temporary charge is used.
                    msg = string.Format("车牌:{0} 场内过期转临时车 触发月租车算费", outRecord.CredentialNO);
                    AddBllLogs(outRecord.CredentialNO, msg);
                    //增加计费描述
                    StringBuilder detail = new StringBuilder();
                    // The detail text is appended to the bill's charge details after billing.
                    detail.Append(Environment.NewLine);
                    detail.AppendFormat("月租车场内过期转临时车:");
                    // Reads the first virtual slot, so the owner must have at least one.
                    VirtualSlotInfo vinfo = state.Credential.Owner.VirtualSlot[0];
                    TimeSpan timeSpan;

                    // A stopped slot bills from StopServiceTime; otherwise billing starts from
                    // EndDate.
                    if (vinfo.StopUsing == 1)
                    {
                        // Temporary span from the stop time to the real exit time.
                        timeSpan = outRecord.OutTime - vinfo.StopServiceTime;
                        // Records the temporary start time.
                        detail.AppendFormat("临停开始时间:{0}", DateTimeHelper.ConvertToTimeString(vinfo.StopServiceTime));
                        // Records the temporary end time.
                        detail.AppendFormat("临停结束时间:{0}", DateTimeHelper.ConvertToTimeString(outRecord.OutTime)).Append(Environment.NewLine);
                        // Records the temporary duration.
                        detail.AppendFormat("临停计费时长:{0}", DateTimeHelper.GetStayTimes(vinfo.StopServiceTime, outRecord.OutTime));

                    }
                    else
                    {
                        // Temporary span from EndDate to the real exit time.
                        timeSpan = outRecord.OutTime - vinfo.EndDate;
                        // Records the temporary start time.
                        detail.AppendFormat("临停开始时间:{0}", DateTimeHelper.ConvertToTimeString(vinfo.EndDate));
                        // Records the temporary end time.
                        detail.AppendFormat("临停结束时间:{0}", DateTimeHelper.ConvertToTimeString(outRecord.OutTime)).Append(Environment.NewLine);
                        // Records the temporary duration.
                        detail.AppendFormat("临停计费时长:{0}", DateTimeHelper.GetStayTimes(vinfo.EndDate, outRecord.OutTime));

                    }

                    // The temporary seconds and the real exit time travel on the entry into the
                    // bill manager.
                    enterInfo.TempTotalSeconds = timeSpan.TotalSeconds;
                    // The real exit time is kept as the fee end time.
                    enterInfo.FeesEndTime = outRecord.OutTime;
                    //保存入场时间和出场时间
                    DateTime enterTimesave = enterInfo.EnterTime;
                    // Saved because OutTime is overwritten for billing.
                    DateTime outTimesave = outRecord.OutTime;
                    //临时计费进行算费结束时间用固定出场时间
                    if (vinfo.StopUsing == 1)
                    {
                        // During billing, OutTime is moved to the stop time.
                        outRecord.OutTime = vinfo.StopServiceTime;
                    }
                    else
                    {
                        // During billing, OutTime is moved to EndDate.
                        outRecord.OutTime = vinfo.EndDate;
                    }
                    //计算费用
                    CreateBill(outRecord, true);
                    // Appends the temporary-charge detail.
                    outRecord.Bill.ChargeDetails += detail.ToString();
                    //保存上一次结束时间 计算费用
                    outRecord.OutTime = outTimesave;
                    // Restores the saved entry time after billing.
                    enterInfo.EnterTime = enterTimesave;
                    // Tells the caller the bill is already computed.
                    return true;
                }
                // Entries created by manual, sharing, visitor, exempt or full-open releases keep
                // their own set meal, unless this exit is a manual release.
                if (enterInfo.EventType == EnumParkEventType.三联按钮开闸 ||
                enterInfo.EventType == EnumParkEventType.车位共享进场 ||
                enterInfo.EventType == EnumParkEventType.访客登记放行 || enterInfo.EventType == EnumParkEventType.除外放行 ||
                enterInfo.EventType == EnumParkEventType.全开放行)
                {
                    // A manual exit skips this branch.
                    if (outRecord.EventType != EnumParkEventType.手动受控)
                    {
                        //如果是外来车出来则保持其套餐类型一致，
                        outRecord.SetMeal = enterInfo.SetMeal;
                        //临时车变成月租车
                        state.SetMealResult = enterInfo.SetMeal;
                        // Warns the operator that the entry's set meal was taken.
                        msg = string.Format("车牌:{0} 为人工放行入场，出场赋值为入场的套餐类型", outRecord.CredentialNO);
                        AddBllLogs(outRecord.CredentialNO, msg);
                        ShowWarningMessage(msg);
                        // Returns false; the caller bills normally.
                        return result;
                    }

                }
                // Both set meals are temporary and authentication fell back to index 54, so the
                // entry's set meal wins. Next, if the plates differ and the entry is monthly, the
                // entry's set meal is used too. In every other case both records take the
                // authenticated one.
                if (enterInfo.SetMeal.SetMealType == EnumSetMealType.常时段 && state.SetMealResult.SetMealType == EnumSetMealType.常时段 
                    && enterInfo.SetMeal.ID != state.SetMealResult.ID && state.SetMealResult.ID == 54)
                {
                    // Both records take the entry's set meal.
                    outRecord.SetMeal = enterInfo.SetMeal;
                    state.SetMealResult = enterInfo.SetMeal;
                    // Warns the operator about the change.
                    msg = string.Format("车牌:{0} 出入场套餐类型不一致，出场赋值为入场的套餐类型", outRecord.CredentialNO);
                    AddBllLogs(outRecord.CredentialNO, msg);
                    ShowWarningMessage(msg);
                }
                else if(enterInfo.Credential.No !=outRecord.Credential.No &&enterInfo.SetMeal.IsMonth())
                {
                    // Entry set meal taken because the exit plate differs from the entry plate.
                    outRecord.SetMeal = enterInfo.SetMeal;
                    // Warns the operator about the change.
                    msg = string.Format("车牌:{0} 出口车牌识别与入口不一致，赋值为入场的套餐类型", outRecord.CredentialNO);
                    AddBllLogs(outRecord.CredentialNO, msg);
                    ShowWarningMessage(msg);
                }
                else
                {
                    //以出场为准
                    outRecord.SetMeal = state.SetMealResult;
                    // The entry is changed too, so billing sees the authenticated set meal on both
                    // sides.
                    enterInfo.SetMeal = state.SetMealResult;
                    // Warns the operator about the change.
                    msg = string.Format("车牌:{0} 套餐类型发生改变，赋值为出场鉴权的套餐类型", outRecord.CredentialNO);
                    AddBllLogs(outRecord.CredentialNO, msg);
                    ShowWarningMessage(msg);
                }
            }
            #endregion
            #region 月租车场内发行，触发匹配到月租车记录算费
            else if (enterInfo.SetMeal.SetMealType == EnumSetMealType.常时段 && state.SetMealResult.ID != enterInfo.SetMeal.ID)
            {
                //匹配到的记录也必须是月租车
                if ((state.SetMealResult.SetMealType == EnumSetMealType.某月某天) || (state.SetMealResult.SetMealType == EnumSetMealType.某月某时))
                {
                    // Reached when a temporary entry meets a monthly authentication, meaning the
                    // monthly credential was issued while the car was inside. Reads the first
                    // virtual slot.
                    VirtualSlotInfo vSlotInfo = state.Credential.Owner.VirtualSlot[0];
                    // An entry tagged as registered-only keeps the entry's set meal (multi-car
                    // case).
                    if (enterInfo.EventType == EnumParkEventType.月租车未登记)
                    {
                        // Entry set meal kept on both state and exit.
                        state.SetMealResult = enterInfo.SetMeal;
                        outRecord.SetMeal = enterInfo.SetMeal;
                        // Warns the operator about the change.
                        msg = string.Format("车牌:{0} 多位多车，赋值为入场鉴权的套餐类型", outRecord.CredentialNO);
                        AddBllLogs(outRecord.CredentialNO, msg);
                        ShowWarningMessage(msg);
                        // Returns false; the caller bills normally.
                        return result;
                    }

                    //月租车场内发卡，入场时间早于月租开始时间的部分按临停计费
                    if (enterInfo.EnterTime.Date < vSlotInfo.StartDate)
                    {
                        // Charges the time before the monthly start as temporary. For example,
                        // entry on 3 May at 20:00 with StartDate 4 May 00:00 gives 14400 seconds.
                        // The test compares the entry date, so entering at 08:00 on StartDate
                        // charges nothing here.
                        msg = string.Format("车牌:{0} 场内发行月租凭证 触发算费", outRecord.CredentialNO);
                        AddBllLogs(outRecord.CredentialNO, msg);
                        //增加计费描述
                        StringBuilder detail = new StringBuilder();
                        // The detail text is appended to the bill's charge details after billing.
                        detail.Append(Environment.NewLine);
                        detail.AppendFormat("场内发行月租凭证:");
                        // Temporary span from entry to the monthly start.
                        TimeSpan timeSpan = vSlotInfo.StartDate - enterInfo.EnterTime;
                        // Records the temporary start time.
                        detail.AppendFormat("临停开始时间:{0}", DateTimeHelper.ConvertToTimeString(enterInfo.EnterTime));
                        // Records the temporary end time.
                        detail.AppendFormat("临停结束时间:{0}", DateTimeHelper.ConvertToTimeString(vSlotInfo.StartDate)).Append(Environment.NewLine);
                        // Records the temporary duration.
                        detail.AppendFormat("临停计费时长:{0}", DateTimeHelper.GetStayTimes(enterInfo.EnterTime, vSlotInfo.StartDate));

                        // The temporary seconds travel on the entry into the bill manager.
                        enterInfo.TempTotalSeconds = timeSpan.TotalSeconds;
                        // The real exit time is kept as the fee end time.
                        enterInfo.FeesEndTime = outRecord.OutTime;
                        //保存入场记录时间
                        DateTime markRecTime = enterInfo.EnterTime;
                        // For billing, the entry time moves to StartDate and the set meal becomes
                        // the exit's. Only the entry time is restored afterwards.
                        enterInfo.EnterTime = vSlotInfo.StartDate;
                        // Entry takes the exit's set meal for billing.
                        enterInfo.SetMeal = outRecord.SetMeal;
                        // Re-attaches the entry before billing.
                        outRecord.EnterInfo = enterInfo;
                        // Forced charge.
                        CreateBill(outRecord, true);
                        // Appends the issued-inside detail.
                        outRecord.Bill.ChargeDetails += detail.ToString();
                        //算费后恢复入场时间
                        enterInfo.EnterTime = markRecTime;
                        // Tells the caller the bill is already computed.
                        return true;
                    }
                    // Entered on or after the monthly start: both records take the authenticated
                    // set meal, and normal billing follows.
                    outRecord.SetMeal = state.SetMealResult;
                    enterInfo.SetMeal = state.SetMealResult;
                    // Logs the change.
                    msg = string.Format("车牌:{0} 套餐类型发生改变，赋值为出场鉴权的套餐类型", outRecord.CredentialNO);
                    AddBllLogs(outRecord.CredentialNO, msg);
                }
            }
            #endregion
            #region 多月车内发行临时车转换成临时车突然出现无凭证无车牌变成临时车计费
            else if (enterInfo.SetMeal.SetMealType == EnumSetMealType.某月 && state.SetMealResult.ID != enterInfo.SetMeal.ID)
            {
                // A 某月 entry with a different authenticated set meal is switched to the
                // authenticated one on both records.
                enterInfo.SetMeal = state.SetMealResult;
                outRecord.SetMeal = state.SetMealResult;
            }
                #endregion
                // Every path that did not bill returns false.
                return result;
        }

        /// <summary>
        /// 车牌纠错后重新鉴权
        /// </summary>
        /// <param name="outInfo"></param>
        /// <param name="result">true 鉴权失败</param>
        /// <returns></returns>
        public CheckValidationState CheckValid(OutInfo outInfo, out bool result)
        {
            // Re-authenticates an exit already built, after a plate correction. It converts the
            // record to a pass event, validates, and writes the set meal, credential and lock
            // state back onto the record.
            string msg = "";
            // The conversion sets plate color 0 and ExtendFlag 1, so validation sees a reduced
            // copy of the event.
            VehiclePassInfo passInfo = GetVehiclePassInfo(outInfo);
            m_stopwatch.Restart();
            // Delegates to the pass-event overload.
            CheckValidationState state = CheckValid(passInfo, out result);
            // Carries back whether a sound was played.
            outInfo.SoundFlag = passInfo.SoundFlag;
            // Logs how long re-authentication took.
            msg = string.Format("车牌:{0} 车牌纠错大出鉴权耗时{1}ms", passInfo.CredentialNo, m_stopwatch.ElapsedMilliseconds);
            AddBllLogs(passInfo.CredentialNo, msg);
            // On refusal the buffer flag is closed, but the record is still updated below. Callers
            // must check result and stop themselves.
            if (result)
            {
                // Closes the buffer flag.
                m_ucRequestBuffer.ProcessEndingUpdateFlag(true, passInfo.SerialNo.ToString());
                // Logs why re-authentication failed.
                msg = string.Format("车牌:{0} 车牌纠错鉴权失败，大出流程结束，原因:{1}", passInfo.CredentialNo, state.Reason);
                AddBllLogs(passInfo.CredentialNo, msg);
            }
            // The record's set meal follows the new authentication.
            outInfo.SetMeal = state.SetMealResult;
            // The record's credential follows the new authentication.
            outInfo.Credential = state.Credential;
            // The lock is re-checked, and a locked plate notifies the center again.
            outInfo.IsLock = IsPlateLock(outInfo);
            // Stops the timer.
            m_stopwatch.Stop();
            return state;
        }

        /// <summary>
        /// 出场鉴权
        /// </summary>
        /// <param name="outInfo"></param>
        /// <param name="result">true 鉴权失败</param>
        /// <returns></returns>
        private CheckValidationState CheckValid(VehiclePassInfo outInfo, out bool result)
        {
            // Defaults to not refused.
            result = false;
            // The state collects everything the validation manager needs from the pass event and
            // the current passage rules.
            CheckValidationState state = new CheckValidationState()
            {
                PassVehicle = outInfo.Vehicle,
                CredentialNo = outInfo.CredentialNo,
                CredentialType = outInfo.CredentialType,
                ParkingController = outInfo.Controller,
                RuleInfo = m_passageRules.GetPassageRules(),
                EnterOutType = outInfo.EnterOutType,
                ParkEventType = outInfo.ParkEventType,
                EventTime = outInfo.EventTime,
                IsManual = outInfo.IsManual
            };
            // A full-open release bypasses the validation manager. It gets a synthetic privileged
            // credential with set meal index 54 and is never refused.
            if (outInfo.ParkEventType == EnumParkEventType.全开放行)
            {
                state.Credential = new CredentialInfo
                {
                    No = outInfo.CredentialNo,
                    Owner = new PersonnelInfo
                    {
                        ID = 0,
                        Name = "特权车",
                        No = "0",
                        VirtualSlot = new List<VirtualSlotInfo>
                        {
                            new VirtualSlotInfo
                            {
                                // Uses set meal index 54.
                                SetMeal = m_setMealManager.GetByIndex(54)
                            }
                        }
                    },
                    Plate = outInfo.Vehicle.Plate,
                    Type = outInfo.CredentialType,
                    State = EnumCredentialState.正常
                };
                // No place-sharing applies.
                state.PlaceShareInfo = new PlaceShareInfo { PlaceShareFlag = false };
                // The result set meal comes from the synthetic slot.
                state.SetMealResult = state.Credential.Owner.VirtualSlot[0].SetMeal;
                // Entry time equals event time so the release sound shows no stay.
                outInfo.EnterTime = outInfo.EventTime;
                Sound(EnumSound.缓存提取放行, outInfo);
                // The validation manager is not consulted.
                return state;
            }
            // Runs validation.
            state = m_checkValidationManager.Check(state);
            // A found credential's owner is attached to the pass event.
            if (state.Credential != null)
            {
                outInfo.Person = state.Credential.Owner;
            }
            // A refusal sends the result to the controller with no bill, plays a reason-specific
            // prompt and warns. Reasons without a case, including 未登记, refuse silently here.
            if (state.Result == EnumCheckValidationResult.拒绝)
            {
                // Sends the refusal with no bill.
                SendValidateResult(state, outInfo.CredentialNo, outInfo.Vehicle.PlateColor, null, outInfo.NeedSendValidationResult);
                switch (state.enumReason)
                {
                    case EnumCheckValidationReason.凭证状态异常:
                        // Reads the credential state, so this reason needs a credential.
                        switch (state.Credential.State)
                        {
                            case EnumCredentialState.挂失:
                                // Lost-credential prompt.
                                Sound(EnumSound.凭证已挂失, outInfo);
                                break;
                            case EnumCredentialState.已注销:
                                // Cancelled-credential prompt.
                                Sound(EnumSound.凭证已注销, outInfo);
                                break;
                        }
                        // End of the credential-state case.
                        break;
                    case EnumCheckValidationReason.黑名单:
                    case EnumCheckValidationReason.灰名单:
                        // Black and grey lists share one prompt.
                        Sound(EnumSound.黑名单车辆, outInfo);
                        // End of the list case.
                        break;
                    case EnumCheckValidationReason.无权限:
                    case EnumCheckValidationReason.不在有效时段:
                    case EnumCheckValidationReason.通道禁止通行:
                        // No-permission, out-of-period and lane-forbidden share one prompt.
                        Sound(EnumSound.无权限通行, outInfo);
                        // End of the permission case.
                        break;
                }
                // Marks the refusal.
                result = true;
                // Warns the operator.
                ShowWarningMessage(state.Reason);
                // Pops up the refusal reason.
                ShowPopupMessage(state.Reason);
            }
            else if (state.Result == EnumCheckValidationResult.有效)
            {
                // A valid 允许放行 result only shows its reason as a message.
                if (state.enumReason == EnumCheckValidationReason.允许放行)
                {
                    // Shows the release reason.
                    ShowMessage(state.Reason);
                    // Not refused.
                    result = false;
                }
                // The SDK check makes the final call for valid results. Any other result, such as
                // 无效, returns false without it.
                result = CheckValidSdk(outInfo, result, state);
            }
            // Returns the validation state.
            return state;
        }

        /// <summary>
        /// 在匹配到入场记录时候声控处理
        /// 当返回结果为3时候进行切换入场记录
        /// </summary>
        /// <param name="state"></param>
        /// <param name="outInfo"></param>
        /// <param name="enterInfo"></param>
        /// <returns></returns>
        private bool MatchSuccessThenSound(CheckValidationState state, VehiclePassInfo outInfo, EnterInfo enterInfo)
        {
            // Checks the authentication result against the matched entry. True means stop: a
            // registered-only refusal whose entry is not 月租车未登记. Expiry-related reasons adjust the
            // event type, the replacement sound and warning events without stopping.
            bool result = false;
            // Only this case can stop the flow. A 月租车未登记 entry lets it fall through to the SDK
            // check.
            if (state.Result == EnumCheckValidationResult.拒绝 && state.enumReason == EnumCheckValidationReason.未登记)
            {
                // A registered-only monthly entry is allowed through.
                if (enterInfo.EventType != EnumParkEventType.月租车未登记)
                {
                    //此处提示是为了防止临时车从其他出口驶出时出现“未登记，请扫码或缴费”提示音
                    Sound(EnumSound.缓存提取临时车提示, outInfo);
                    // Stops the flow.
                    return true;
                }
            }
            else if (state.Result == EnumCheckValidationResult.有效 && state.enumReason == EnumCheckValidationReason.允许放行)
            {
                //假如是月租车未登记，需要替换了提示音
                outInfo.ChangingId = EnumSound.月租车逢出免费;
            }
            else if (state.Result == EnumCheckValidationResult.无效)
            {
                //入场为固定价格放行或月租车未登记时沿用入场事件类型
                switch (enterInfo.EventType)
                {
                    // Fixed-price and registered-only entries keep the entry's event type and
                    // return false before the SDK check.
                    case EnumParkEventType.固定价格放行:
                    case EnumParkEventType.月租车未登记:
                        // Copies the entry's event type.
                        outInfo.ParkEventType = enterInfo.EventType;
                        // Returns false.
                        return result;
                }
                // Plain 过期 also returns false before the SDK check; WhenSetMealNotMatch handles it
                // later.
                if (state.enumReason == EnumCheckValidationReason.过期)
                {
                    // Returns false.
                    return result;
                }
                // Warns the operator with the reason.
                ShowWarningMessage(state.Reason);
                if (state.enumReason == EnumCheckValidationReason.临停)
                {
                    // Treated as expired for the event type.
                    outInfo.ParkEventType = EnumParkEventType.月租车过期;
                }
                else if (state.enumReason == EnumCheckValidationReason.已过期)
                {
                    // Expired monthly car: event type and replacement sound change, and a warning
                    // event is sent.
                    outInfo.ParkEventType = EnumParkEventType.月租车过期;
                    outInfo.ChangingId = EnumSound.月租车已过期;
                    // GetOutInfo is called with needPrintWaterStr false so the picture is not
                    // watermarked a second time.
                    m_ucEvent.SendEnterOutEvent(GetOutInfo(outInfo, state, false), EnumEventType.月租凭证车牌即将到期预警, "月报凭证/车牌即将到期预警");
                }
                else if (state.enumReason == EnumCheckValidationReason.已到期)
                {
                    // Replacement sound for a car that has reached its end date.
                    outInfo.ChangingId = EnumSound.即将到期;
                    // Warning event for the reached end date.
                    m_ucEvent.SendEnterOutEvent(GetOutInfo(outInfo, state, false), EnumEventType.月租凭证车牌已到期预警, "月报凭证/车牌已到期预警");
                }
                else if (state.enumReason == EnumCheckValidationReason.即将过期)
                {
                    // Replacement sound for a car about to expire.
                    outInfo.ChangingId = EnumSound.月租车已过期;
                    // Warning event for the coming expiry.
                    m_ucEvent.SendEnterOutEvent(GetOutInfo(outInfo, state, false), EnumEventType.月租凭证车牌即将到期预警, "月报凭证/车牌即将到期预警");
                }
                else if (state.enumReason == EnumCheckValidationReason.黑灰名单月租未过期)
                {
                    // Black or grey listed monthly car that has not expired.
                    outInfo.ParkEventType = EnumParkEventType.黑灰名单月租车出场;
                }
            }
            #region 此处处理在线校验 结果上送数据
            // Every path not returned above ends with the SDK check.
            result = CheckValidSdk(outInfo, result, state);
            #endregion
            // Returns the final verdict.
            return result;
        }


        #endregion
        /// <summary>
        /// 判断是否进行确认开闸
        /// </summary>
        /// <returns></returns>
        private bool IsConfirmOpenGate(ParkingController prk, int setMealId)
        {
            //在配置中拿到开闸方式
            var confDic = m_pcpManager.GetAll();
            // FirstOrDefault yields a pair with a null Value when the controller has no
            // configuration.
            var modeConf = confDic.Where(x => x.Key == prk.ID).FirstOrDefault();
            // Stays null unless a configuration entry matches.
            OpenBarrierModeInfo modeInfo = null;
            // Picks the controller's configuration entry for this set meal.
            if (modeConf.Value != null)
                //到多个车场对应一个盒子参数配置灾异手动开闸时，下位机（车场）ID用来找对应盒子的配置中对应车场（OpenModelSet）的开闸配置信息
                modeInfo = modeConf.Value.OpenModelSet.Find(m => m.SealId == setMealId);
            // Confirmation is the default. The gate opens automatically only when a matching entry
            // exists and its mode is not 确认开闸.
            if (modeInfo == null || (modeInfo != null && modeInfo.OpenBarrierMode == EnumOpenBarrierMode.确认开闸))
            {
                //如果车场开闸方式是确认开闸，则用确认开闸处理，否则自动开闸
                return true;
            }
            // Configured for automatic opening.
            return false;
        }

        /// <summary>
        /// 通知界面需要进行确认开闸
        /// </summary>
        /// <param name="outInfo"></param>
        public bool IsConfirmOpenGate(OutInfo outInfo)
        {
            // Decides whether an operator must confirm the exit. Unattended mode never confirms.
            if (EnvironmentInfo.UnMannedMode)
            {
                //系统配置无人值守模式
                return false;
            }
            // A locked plate always needs confirmation when attended.
            if (outInfo.IsLock)
            {
                //车牌受控
                return true;
            }

            // These exits open without confirmation: credential type 180 with nothing due, exempt
            // or full-open events, a successful deduction, and free temporary cars when
            // TempCarQuickExit is 1.
            if ((((int)outInfo.CredentialType == 180 && outInfo.Bill.AccountReceivable == 0)
                  || outInfo.EventType == EnumParkEventType.除外放行 || outInfo.EventType == EnumParkEventType.全开放行 || outInfo.EnterInfo.EventType == EnumParkEventType.全开放行 ||
                  //扣费成功
                  outInfo.Bill.ReplaceDeduct == 1
                  //短时免费
                  || (outInfo.Bill.AccountReceivable == 0 && outInfo.SetMeal.SetMealType == EnumSetMealType.常时段 && m_passageRules.GetPassageRules().TempCarQuickExit == 1)
                ))
            {
                //当特权车与临时车应收金额为0、月租车过期且场内时类型为0时时不等待界面确认
                return false;
            }
            // As a side effect, a charged non-temporary exit takes the entry's event type unless
            // the entry was 大入出放行.
            if (outInfo.SetMeal.SetMealType != EnumSetMealType.常时段 && outInfo.Bill.AccountReceivable > 0
                && outInfo.EnterInfo.EventType != EnumParkEventType.大入出放行)
            {
                outInfo.EventType = outInfo.EnterInfo.EventType;
            }

            // Reads the per-controller opening configuration.
            var confDic = m_pcpManager.GetAll();
            // Yields a pair with a null Value when the controller has no configuration.
            var modeConf = confDic.Where(x => x.Key == outInfo.ParkingController.ID).FirstOrDefault();
            // Stays null unless a configuration entry matches.
            OpenBarrierModeInfo modeInfo = null;
            //到多个车场对应一个盒子参数配置灾异手动开闸时，下位机（车场）ID用来找对应盒子的配置中对应车场（OpenModelSet）的开闸配置信息
            if (modeConf.Value != null)
            {
                // A charged monthly entry is looked up by the entry set meal's SealTempId.
                // Everything else uses the exit set meal ID.
                if (outInfo.Bill.AccountReceivable > 0 &&
                    (outInfo.EnterInfo.SetMeal.SetMealType == EnumSetMealType.某月某天 ||
                    outInfo.EnterInfo.SetMeal.SetMealType == EnumSetMealType.某月某时))
                {
                    //无论是大出口还是小出口都应该以大入场中记录的设备Id和套餐ID进行确认开闸属性设置
                    modeInfo = modeConf.Value.OpenModelSet.Find(m => m.SealId == outInfo.EnterInfo.SetMeal.SealTempId);
                }
                else
                {
                    // Looked up by the exit set meal ID.
                    modeInfo = modeConf.Value.OpenModelSet.Find(m => m.SealId == outInfo.SetMeal.ID);
                }
            }
            // Same default as the other overload: confirm unless explicitly configured otherwise.
            if (modeInfo == null || (modeInfo != null && modeInfo.OpenBarrierMode == EnumOpenBarrierMode.确认开闸))
            {
                //如果车场开闸方式是确认开闸，则用确认开闸处理，否则自动开闸
                return true;
            }
            // Configured for automatic opening.
            return false;
        }

        #region 中心托管业务
        /// <summary>
        /// 处理中心托管下发的业务
        /// </summary>
        /// <param name="tbInfo"></param>
        public void ProcessTrusteeBussiness(TrusteeBussinessInfo tbInfo)
        {
            // Handles commands sent by the trustee center. Each case decodes its own payload and
            // returns, and an unknown type does nothing.
            ChangeCloudSeatMode(false);
            switch (tbInfo.BussinessType)
            {
                // OutOpen carries the center's decision on a parked exit. A different plate is
                // treated as a correction first; otherwise Status 0 opens, 1 cancels and 2 frees.
                // The on-screen view is cleared afterwards in all three cases.
                case "OutOpen":
                    {
                        // Decodes the view payload; an undecodable payload does nothing.
                        AccountReveiveableViewInfo view = JsonHelper.Decode<AccountReveiveableViewInfo>(tbInfo.Data.ToString());
                        if (view == null)
                        {
                            return;
                        }
                        // The task ID keys the parked exit.
                        string taskId = view.TaskID;
                        OutInfo outInfo = ChargeBacklog.Get(taskId);
                        if (outInfo != null)
                        {
                            // Forces the validation result to be sent back for center actions.
                            outInfo.NeedSendValidationResult = true;
                        }
                        if (outInfo != null && !string.IsNullOrEmpty(view.Plate) && view.Plate != outInfo.Plate)
                        {
                            // A corrected plate goes through ChangePlate, which re-authenticates
                            // and re-bills.
                            ChangePlate(taskId, view.Plate);
                            return;
                        }
                        if (view.Status == 0)
                        {
                            // Pay type ID 13 is looked up from the supported list.
                            OK(taskId, new PayMent
                            {
                                PayTime = DateTimeHelper.CurrentTime,
                                ActualPaid = 0M,
                                PayType = GetSupportPayTypes().Find(x => x.ID == 13)
                            }, true, view.OperatorNo);
                        }
                        else if (view.Status == 1)
                        {
                            // Center refused the opening.
                            Cancel(taskId, view.OperatorNo, false);
                            // Logs the refusal.
                            EnvironmentInfo.Log.WriteWarnLog(string.Format("车牌:{0} 中心拒绝开闸", view.Plate));
                        }
                        else if (view.Status == 2)
                        {
                            // Center freed the exit.
                            Free(taskId, new PayMent
                            {
                                PayTime = DateTimeHelper.CurrentTime,
                                ActualPaid = 0M,
                                PayType = GetSupportPayTypes().Find(x => x.ID == 13)
                            }, "", true, view.OperatorNo);
                        }
                        // Clears the on-screen view.
                        m_notifyToView.Cancel();
                        return;
                    }
                // PlateOpen carries the center's picture-wall choice for a device. Given an entry
                // ID, that entry is used; otherwise an entry is synthesized with the chosen entry
                // time and stored. A plate change triggers re-authentication.
                case "PlateOpen":
                    {
                        // Decodes the chosen record; an undecodable payload does nothing.
                        FuzzyEnterRecord record = JsonHelper.Decode<FuzzyEnterRecord>(tbInfo.Data.ToString());
                        if (record == null)
                        {
                            return;
                        }
                        // uint.Parse throws on a non-numeric DeviceId, and the exception leaves
                        // this method.
                        OutInfo outRecord = ChargeBacklog.GetByDeviceId(uint.Parse(record.DeviceId));
                        if (outRecord == null)
                        {
                            return;
                        }
                        // Forces the validation result to be sent back.
                        outRecord.NeedSendValidationResult = true;
                        EnterInfo enterInfo;
                        if (!string.IsNullOrEmpty(record.EnterRecordId))
                        {
                            // Uses the chosen entry record.
                            enterInfo = m_enterManager.GetEnterInfoByRecID(record.EnterRecordId);
                        }
                        else
                        {
                            // Only the credential number is needed for the log inside
                            // GetEnterRecordWhenMultiOut.
                            VehiclePassInfo passInfo = new VehiclePassInfo { CredentialNo = outRecord.CredentialNO };
                            enterInfo = GetEnterRecordWhenMultiOut(passInfo, new CheckValidationState
                            {
                                Credential = outRecord.Credential,
                                ParkingController = outRecord.ParkingController,
                                SetMealResult = outRecord.SetMeal
                            }, outRecord);
                            // Keeps the chosen entry time rather than the exit time.
                            enterInfo.EnterTime = record.EnterTime;
                            // Carries the chosen plate color.
                            enterInfo.PlateColor = record.PlateColor;
                            // A plate change updates both records before re-authentication. A
                            // refusal ends here, with the buffer flag already closed by
                            // CheckValid.
                            if (!string.IsNullOrEmpty(record.Plate) && outRecord.CredentialNO != record.Plate)
                            {
                                outRecord.Credential.No = record.Plate;
                                outRecord.CredentialNO = record.Plate;
                                outRecord.Plate = record.Plate;
                                enterInfo.Credential.No = record.Plate;
                                enterInfo.Plate = record.Plate;
                                // Set by re-authentication.
                                bool isFailed = false;
                                CheckValid(outRecord, out isFailed);
                                if (isFailed)
                                {
                                    return;
                                }
                            }
                            // The synthesized entry is stored, so later lookups by its ID succeed.
                            m_enterManager.Add(enterInfo);
                        }
                        // A missing entry record leaves the exit parked.
                        if (enterInfo == null)
                        {
                            return;
                        }
                        // Plate color follows the choice on both records.
                        outRecord.PlateColor = record.PlateColor;
                        enterInfo.PlateColor = record.PlateColor;
                        // Attaches the entry to the exit.
                        outRecord.EnterInfo = enterInfo;
                        // Clears the pending view before billing.
                        RefreshView(new AccountReveiveableViewInfo() { TaskID = outRecord.ID, IsAlreadyProcess = true }, true);
                        // Sounds play again during billing.
                        outRecord.SoundFlag = false;
                        // Re-parks the updated record.
                        ChargeBacklog.Set(outRecord.ID, outRecord);
                        // Bills and opens.
                        MatchSuccessfulOut(outRecord);
                        return;
                    }
                case "OpenGateByPersonFromCenter":
                    // Handled by the base class, with true for a manual opening.
                    OpenGateByPersonFromCenter(tbInfo, true);
                    return;
                case "CorrectPlate":
                    // Same base handler with false, for a plate correction.
                    OpenGateByPersonFromCenter(tbInfo, false);
                    return;
                case "TraceColudBill":
                    {
                        // DeserializeAnonymousType fills an object shaped like the sample.
                        var data = JsonConvert.DeserializeAnonymousType(tbInfo.Data.ToString(), new { RecordId = "", Plate = "", DeviceId = 0 });
                        // A missing RecordId is answered with a refusal carrying set meal index 54
                        // to the given device.
                        if (string.IsNullOrEmpty(data.RecordId))
                        {
                            CheckValidationState failState = new CheckValidationState();
                            failState.Result = EnumCheckValidationResult.拒绝;
                            failState.Reason = "recordid 为null，直接返回失败";
                            ParkingController controller = new ParkingController();
                            // The device ID comes from the payload.
                            controller.ID = (uint)data.DeviceId;
                            failState.ParkingController = controller;
                            failState.SetMealResult = m_setMealManager.GetByIndex(54);
                            // Sends the refusal.
                            SendValidateResult(failState, "", 0, null, true);
                            return;
                        }
                        // The parked exit is found by its entry record ID.
                        OutInfo outInfo = ChargeBacklog.GetByEnterRecordId(data.RecordId);
                        if (outInfo != null)
                        {
                            outInfo.NeedSendValidationResult = true;
                            // Re-traces the bill. A paid bill opens the gate silently and clears
                            // the view.
                            AccountReveiveableViewInfo view = ReChargeWhenColudWaitPay(outInfo.ID, outInfo.IsLock);
                            if (view != null && view.AccountReceivable == 0)
                            {
                                outInfo.SoundFlag = false;
                                // Opens and saves.
                                AutoOpenGate(outInfo);
                                // Clears the view.
                                RefreshView(view, true);
                            }
                        }
                        return;
                    }
            }
        }
        #endregion

        #region 算费
        /// <summary>
        /// 检查算费结果，费用小于0时表示收费标准异常
        /// </summary>
        /// <param name="outRecord"></param>
        /// <returns>true 收费标准异常</returns>
        private bool CheckChargeStandard(OutInfo outRecord)
        {
            // Negative fees are error codes from the bill manager. Each known code is logged with
            // its text, and -994 restarts the application through StartLorlaDexWatcher.
            Bill bill = outRecord.Bill;
            // Any negative amount is treated as an error.
            if (bill.Fees < 0)
            {
                string reason = "";
                // Plays the broken-standard prompt.
                Sound(EnumSound.收费标准异常, GetVehiclePassInfo(outRecord));
                // The exit is abandoned, so its buffer flag is closed.
                m_ucRequestBuffer.ProcessEndingUpdateFlag(true, outRecord.ID.ToString());
                if (bill.Fees == -999M)
                {
                    reason = "没有配置收费标准";
                }
                else if (bill.Fees == -998M)
                {
                    reason = "没有配置收费标准参数";
                }
                else if (bill.Fees == -997M)
                {
                    reason = "没有相应的套餐类型收费标准";
                }
                else if (bill.Fees == -995M)
                {
                    reason = "收费组件初始化异常";
                }
                else if (bill.Fees == -994M)
                {
                    reason = "收费组件返回内存异常";
                    // Ends the process; nothing after this line runs.
                    StartLorlaDexWatcher();
                }
                else
                {
                    // Unknown negative values are logged as raw numbers.
                    reason = string.Format("算费返回的结果为{0}", bill.Fees.ToString());
                }
                string msg = string.Format("车牌:{0} {1}", outRecord.CredentialNO, reason);
                AddBllLogs(outRecord.CredentialNO, msg);
                // Warns the operator.
                ShowWarningMessage(reason);
                // Amounts are zeroed so no negative value is saved or shown. A true return tells
                // callers to stop.
                bill.Fees = 0;
                outRecord.AllCharge = 0;
                // Tells the caller to stop.
                return true;
            }
            return false;
        }

        /// <summary>
        /// 启动守护进程并退出当前进程
        /// </summary>
        private void StartLorlaDexWatcher()
        {
            // Starts the watcher executable from the application folder unless a process with that
            // name already runs, then ends this process with exit code 1.
            string processName = "LorlaDexWatcher";
            // Looks for a running watcher.
            Process[] processes = Process.GetProcessesByName(processName);
            if (processes.Length < 1)
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, processName);
                // Starts the watcher.
                Process.Start(path);
            }
            // Logs before exiting.
            EnvironmentInfo.Log.WriteWarnLog("收费组件内存异常，结束进程，守护进程自启动");
            // Environment.Exit ends the process immediately.
            Environment.Exit(1);
        }

        /// <summary>
        /// 没有匹配到入场记录时按多出处理，生成入场记录
        /// </summary>
        /// <param name="outInfo"></param>
        /// <param name="state"></param>
        /// <param name="outRecord"></param>
        /// <returns></returns>
        public EnterInfo GetEnterRecordWhenMultiOut(VehiclePassInfo outInfo, CheckValidationState state, OutInfo outRecord)
        {
            // Synthesizes an entry for an exit with no usable entry. The entry gets a new record
            // ID and uses the exit time as the entry time, so MatchSuccessfulOut bills it as free
            // unless the time is changed later. State.Credential must not be null.
            EnterInfo enterInfo = new EnterInfo
            {
                ID = m_EnterOutRecord.GetRecordID(),
                Credential = state.Credential,
                ParkingController = state.ParkingController,
                EnterTime = outRecord.OutTime,
                Operator = m_operator.CurrentOperator,
                SetMeal = state.SetMealResult,
                Remark = "",
                EnterOutType = 1,
                EventType = outRecord.EventType,
                OriginalPlate = outRecord.Plate,
                Plate = outRecord.Plate,
                CredibleDegree = outRecord.CredibleDegree,
                PlateColor = outRecord.PlateColor,
                EnterPicturePath = "",
                PlaceShareInfo = new PlaceShareInfo
                {
                    PlaceShareFlag = false,
                    ShareOrderID = "",
                    PlaceShareEvent = enumPlaceShareEvent.无
                },
                WithHold = new WithHoldInfo
                {
                    RecordId = "",
                    UserId = "",
                    CarNo = "",
                    IsSignatory = 0
                },
                Flags = outRecord.Flags
            };
            // A cancelled credential's set meal is converted to its temporary counterpart.
            if (enterInfo.Credential.State == EnumCredentialState.已注销)
            {
                enterInfo.SetMeal = m_setMealManager.ConvertToTempSetMeal(enterInfo.SetMeal);
            }
            // Logs the multi-out handling.
            string msg = string.Format("车牌:{0} 大出没有匹配到大入记录，多出处理", outInfo.CredentialNo);
            AddBllLogs(outInfo.CredentialNo, msg);
            // Returns the synthesized entry.
            return enterInfo;
        }

        /// <summary>
        /// 根据鉴权结果生成出场记录
        /// </summary>
        /// <param name="outInfo"></param>
        /// <param name="state"></param>
        /// <param name="needPrintWaterStr">是否需要图片水印</param>
        /// <returns></returns>
        private OutInfo GetOutInfo(VehiclePassInfo outInfo, CheckValidationState state, bool needPrintWaterStr = true)
        {
            OutInfo outRecord;
            // Builds the exit record from the pass event and authentication. For 允许放行 a white-list
            // owner with set meal index 54 is used, and both outInfo.ParkEventType and
            // state.SetMealResult are changed as side effects. Both branches read
            // state.Credential.No.
            if (state.enumReason != EnumCheckValidationReason.允许放行)
            {
                // The EnterInfo is a blank placeholder until an entry is matched.
                outRecord = new OutInfo
                {
                    ID = outInfo.SerialNo,
                    EnterInfo = new EnterInfo(),
                    Credential = state.Credential,
                    ParkingController = state.ParkingController,
                    Operator = string.IsNullOrEmpty(outInfo.OperatorNo) ? m_operator.CurrentOperator : m_operator.GetOperatorByNO(outInfo.OperatorNo),
                    OutTime = outInfo.EventTime,
                    CredentialNO = state.Credential.No,
                    CredentialType = state.CredentialType,
                    Plate = outInfo.Vehicle.Plate,
                    OriginalPlate = outInfo.Vehicle.OriginalPlate,
                    EventType = outInfo.ParkEventType,
                    SetMeal = state.SetMealResult,
                    Remark = "",
                    BoxID = EnvironmentInfo.BoxID,
                    Flags = new RecordFlags
                    {
                        ExtendFlag = outInfo.ExtendFlag,
                        OfflineFlag = outInfo.OfflineFlag,
                        TrusteeFlag = outInfo.TrusteeFlag
                    },
                    EnterOutType = outInfo.EnterOutType,
                    AllBenefit = outInfo.AllBenefit,
                    AllCharge = outInfo.AllCharge,
                    AllDerate = outInfo.AllDerate,
                    AccountReceivable = outInfo.AccountReceivable,
                    SoundFlag = outInfo.SoundFlag,
                    PlateColor = outInfo.Vehicle.PlateColor,
                    Logo = outInfo.Vehicle.Logo,
                    VehicleColor = outInfo.Vehicle.VehicleColor,
                    CredibleDegree = outInfo.CredibleDegree,
                    NeedSendValidationResult = outInfo.NeedSendValidationResult
                };
            }
            else
            {
                //白名单车辆
                CredentialInfo cretInfo = new CredentialInfo();
                // Synthetic white-list owner.
                PersonnelInfo person = new PersonnelInfo();
                person.Name = "贵宾车(白名单)";
                person.ID = 0;
                person.No = "00000000";
                List<VirtualSlotInfo> slots = new List<VirtualSlotInfo>();
                VirtualSlotInfo slotInfo = new VirtualSlotInfo();
                // Uses set meal index 54.
                slotInfo.SetMeal = m_setMealManager.GetByIndex(54);
                // The state follows the white-list set meal.
                state.SetMealResult = slotInfo.SetMeal;
                slots.Add(slotInfo);
                person.VirtualSlot = slots;
                cretInfo.Owner = person;
                // The pass event becomes an exempt release.
                outInfo.ParkEventType = EnumParkEventType.除外放行;
                // Built like the other branch, but with the white-list credential and set meal.
                outRecord = new OutInfo
                {
                    ID = outInfo.SerialNo,
                    EnterInfo = new EnterInfo(),
                    Credential = cretInfo,
                    ParkingController = state.ParkingController,
                    Operator = string.IsNullOrEmpty(outInfo.OperatorNo) ? m_operator.CurrentOperator : m_operator.GetOperatorByNO(outInfo.OperatorNo),
                    OutTime = outInfo.EventTime,
                    CredentialNO = state.Credential.No,
                    CredentialType = state.CredentialType,
                    Plate = outInfo.Vehicle.Plate,
                    OriginalPlate = outInfo.Vehicle.OriginalPlate,
                    EventType = EnumParkEventType.除外放行,
                    SetMeal = slotInfo.SetMeal,
                    Remark = "",
                    BoxID = EnvironmentInfo.BoxID,
                    Flags = new RecordFlags
                    {
                        ExtendFlag = outInfo.ExtendFlag,
                        OfflineFlag = outInfo.OfflineFlag,
                        TrusteeFlag = outInfo.TrusteeFlag
                    },
                    EnterOutType = outInfo.EnterOutType,
                    AllBenefit = outInfo.AllBenefit,
                    AllCharge = outInfo.AllCharge,
                    AllDerate = outInfo.AllDerate,
                    AccountReceivable = outInfo.AccountReceivable,
                    SoundFlag = outInfo.SoundFlag,
                    PlateColor = outInfo.Vehicle.PlateColor,
                    Logo = outInfo.Vehicle.Logo,
                    VehicleColor = outInfo.Vehicle.VehicleColor,
                    CredibleDegree = outInfo.CredibleDegree,
                    NeedSendValidationResult = outInfo.NeedSendValidationResult
                };
            }
            // Remarks mark big (2) and small (4) exits; other types keep an empty remark.
            if (outInfo.EnterOutType == 2)
            {
                outRecord.Remark = "大出直接保存";
            }
            else if (outInfo.EnterOutType == 4)
            {
                outRecord.Remark = "小出直接保存";
            }
            // Watermarking is skipped when the picture was already processed.
            if (needPrintWaterStr)
            {
                CommHelper.ProcessPicture(outInfo, outRecord.Operator.OperatorName);
            }
            // Copies the pass picture path onto the record.
            outRecord.OutPicture = outInfo.PicturePath;
            return outRecord;
        }

        /// <summary>
        /// 生成不收费的默认账单
        /// </summary>
        /// <param name="outRecord"></param>
        public void GetDefaultBill(OutInfo outRecord)
        {
            // Zero bill for free exits. The ID prefix is the box ID as eight hex digits; for
            // example, 255 gives 000000FF. All exit totals are reset to match.
            outRecord.Bill = new Bill
            {
                ID = StringHelper.GetUniqueId(EnvironmentInfo.BoxID.ToString("X8")),
                EnterInfo = outRecord.EnterInfo,
                CreateTime = outRecord.OutTime,
                BillType = EnumBillType.正常账单,
                Fees = 0,
                Benefit = 0,
                AccountReceivable = 0,
                FeesTime = outRecord.OutTime,
                Derate = 0,
                AllBenefit = 0,
                AllPaid = 0,
                SetMeal = outRecord.SetMeal,
                Discounts = new List<Discount>(),
                CredentialNo = outRecord.Plate,
                CredentialType = outRecord.CredentialType,
                ReplaceDeduct = 0,
                AppUserId = "",
                IsTrustee = false,
                Payment = GetDefaultPayMent(),
                ChargeDeviceID = EnvironmentInfo.BoxID,
                ChargeDetails = "无计费详情"
            };
            // Resets the exit totals to match the zero bill.
            outRecord.AllDerate = 0;
            outRecord.AllCharge = 0;
            outRecord.AllBenefit = 0;
            outRecord.AccountReceivable = 0;
        }

        /// <summary>
        /// 根据出场记录中的费用生成默认账单
        /// </summary>
        /// <param name="outRecord"></param>
        /// <param name="enterInfo"></param>
        /// <param name="bill"></param>
        /// <param name="pay"></param>
        private void GetOfflineDefaultBill(OutInfo outRecord, EnterInfo enterInfo, out Bill bill, out PayMent pay)
        {
            // Bill from the amounts already on the exit. Receivable is AllCharge minus AllBenefit
            // minus AllDerate. IsDefaultBill true keeps monthly bills of this kind from being
            // saved in SaveAndShowRecord, and CreateBill starts from it as the fallback.
            bill = new Bill
            {
                ID = StringHelper.GetUniqueId(EnvironmentInfo.BoxID.ToString("X8")),
                EnterInfo = enterInfo,
                CreateTime = outRecord.OutTime,
                BillType = EnumBillType.正常账单,
                Fees = outRecord.AllCharge,
                Benefit = outRecord.AllBenefit,
                AccountReceivable = outRecord.AllCharge - outRecord.AllBenefit - outRecord.AllDerate,
                FeesTime = outRecord.OutTime,
                Derate = outRecord.AllDerate,
                SetMeal = enterInfo.SetMeal,
                Discounts = new List<Discount>(),
                CredentialNo = outRecord.Plate,
                CredentialType = outRecord.CredentialType,
                ReplaceDeduct = 0,
                AppUserId = "",
                WithHoldLimit = 100,
                SignatoryCode = 1007,
                IsTrustee = false,
                IsDefaultBill = true,
                ChargeDeviceID = EnvironmentInfo.BoxID,
                ChargeDetails = "无计费详情"
            };
            // Payment of the full fees with pay type ID 13 from the supported list.
            pay = new PayMent
            {
                PayTime = outRecord.OutTime,
                ActualPaid = bill.Fees,
                PayType = GetSupportPayTypes().Find(x => x.ID == 13),
                Cashier = outRecord.Operator
            };
        }

        /// <summary>
        /// 默认现金支付
        /// </summary>
        /// <returns></returns>
        private PayMent GetDefaultPayMent()
        {
            // Pay type ID 13, named 现金, is built inline, so the supported list is not consulted.
            // The cashier is the current operator.
            PayMent pay = new PayMent
            {
                PayTime = DateTimeHelper.CurrentTime,
                ActualPaid = 0M,
                Exchange = 0M,
                PayType = new PayTypeInfo
                {
                    ID = 13,
                    Name = "现金",
                    Description = "现金",
                    WitholdFlag = false
                },
                Cashier = EnvironmentInfo.Dependency.ResolveType<OperatorManage.OperatorManage>().CurrentOperator
            };
            // Returns the payment.
            return pay;
        }

        /// <summary>
        /// 出场记录转换成过车信息
        /// </summary>
        /// <param name="outInfo"></param>
        /// <returns></returns>
        public VehiclePassInfo GetVehiclePassInfo(OutInfo outInfo)
        {
            // Lossy conversion used for sounds and re-authentication. Plate color becomes 0,
            // ExtendFlag 1 and gate state 关闭. SetMeal and Credential must be set; a missing bill
            // yields an amount of 0.
            return new VehiclePassInfo
            {
                SerialNo = outInfo.ID,
                Vehicle = new Vehicle
                {
                    Plate = outInfo.Plate,
                    Logo = "",
                    PlateColor = 0,
                    VehicleColor = "",
                    OriginalPlate = ""
                },
                CredentialNo = outInfo.CredentialNO,
                CredentialType = outInfo.CredentialType,
                Controller = outInfo.ParkingController,
                EnterOutType = outInfo.EnterOutType,
                EventTime = outInfo.OutTime,
                PicturePath = outInfo.OutPicture,
                OpenGateStatus = EnumOpenGateStatus.关闭,
                SetMealIndex = outInfo.SetMeal.ID,
                SetMealInfo = outInfo.SetMeal,
                Person = outInfo.Credential.Owner,
                ExtendFlag = 1,
                ParkEventType = outInfo.EventType,
                AccountReceivable = outInfo.Bill == null ? 0M : outInfo.Bill.AccountReceivable
            };
        }

        /// <summary>
        /// 获取界面显示的收费信息
        /// </summary>
        /// <param name="outRecord"></param>
        /// <returns></returns>
        private AccountReveiveableViewInfo GetViewInfo(OutInfo outRecord)
        {
            // Compare-fail modes have no real entry. The view then shows zero stay, the exit
            // picture as the entry picture and the exit device as the entry device.
            bool isCompareFail = false;
            if (outRecord.CompareFailProcessMode == enumCompareFailMode.套餐计费 || outRecord.CompareFailProcessMode == enumCompareFailMode.绿灯放行)
            {
                isCompareFail = true;
            }
            // Gathers the bill, times, pictures and devices for the charge screen.
            AccountReveiveableViewInfo info = new AccountReveiveableViewInfo
            {
                CredentialNo = outRecord.CredentialNO,
                CredentialType = outRecord.CredentialType,
                Plate = outRecord.Plate,
                EnterTime = outRecord.EnterInfo.EnterTime,
                FeesTime = outRecord.Bill.FeesTime,
                SetMeal = outRecord.SetMeal,
                Fees = outRecord.Bill.Fees,
                Benefit = outRecord.Bill.Benefit,
                AccountReceivable = outRecord.Bill.AccountReceivable,
                Paid = outRecord.Bill.Paid,
                StayTimes = isCompareFail ? DateTimeHelper.GetStayTimes(outRecord.OutTime, outRecord.OutTime) : DateTimeHelper.GetStayTimes(outRecord.EnterInfo.EnterTime, outRecord.OutTime),
                TaskID = outRecord.ID,
                EnterPicture = isCompareFail ? CommHelper.GetEnterPicPath(outRecord.OutPicture) : CommHelper.GetEnterPicPath(outRecord.EnterInfo.EnterPicturePath),
                OutPicture = CommHelper.GetEnterPicPath(outRecord.OutPicture),
                IsLock = outRecord.IsLock,
                EnterFlag = false,
                Discounts = outRecord.Bill.Discounts,
                EnterDevice = isCompareFail ? outRecord.ParkingController : outRecord.EnterInfo.ParkingController,
                OutDevice = outRecord.ParkingController,
                IsFixCharge = outRecord.EventType == EnumParkEventType.固定价格放行,
                EnterRecordId = outRecord.EnterInfo.ID,
                ChargeDetails = outRecord.Bill.ChargeDetails,
                EventType = outRecord.EventType
            };
            // For locked exits the view also carries whether the lane is configured to confirm.
            if (info.IsLock)
            {
                info.OrgConfigConfirmOpenGate = IsConfirmOpenGate(outRecord.ParkingController, info.SetMeal.ID);
            }
            // Logs the amounts shown.
            EnvironmentInfo.Log.WriteDebugLog(string.Format("获取AccountReveiveableViewInfo,Fees={0} AccountReceivable={1}", info.Fees.ToString(), info.AccountReceivable.ToString()));
            // Returns the view.
            return info;
        }

        /// <summary>
        /// 根据账单金额判定交易类型
        /// </summary>
        /// <param name="bill"></param>
        private void GetChargeType(Bill bill)
        {
            // Only bills still marked 正常收费 are reclassified, so an earlier classification such as
            // 全部免费 is kept.
            if (bill.ChargeType != EnumParkChargeType.正常收费)
            {
                return;
            }
            // Fees, Derate and Benefit decide the class when nothing is receivable.
            if (bill.AccountReceivable == 0)
            {
                // Nothing charged at all.
                if (bill.Fees == 0)
                {
                    // No fee and no derate.
                    if (bill.Derate == 0)
                    {
                        // Nothing charged and nothing derated.
                        bill.ChargeType = EnumParkChargeType.无费用;
                        return;
                    }
                    // No fee but a derate.
                    if (bill.Derate > 0)
                    {
                        // All derated.
                        bill.ChargeType = EnumParkChargeType.全部减免;
                        return;
                    }
                }
                else
                {
                    // Checked in order. For example, Fees 10 with Derate 10 is 全部减免, and Fees 10
                    // with Benefit 10 is 全部优惠. If none match, the bill stays 正常收费.
                    if (bill.Fees == bill.Derate)
                    {
                        // All derated.
                        bill.ChargeType = EnumParkChargeType.全部减免;
                        return;
                    }
                    // All covered by benefits.
                    if (bill.Fees == bill.Benefit)
                    {
                        // All covered by benefits.
                        bill.ChargeType = EnumParkChargeType.全部优惠;
                        return;
                    }
                    // Fully paid.
                    if (bill.Fees == bill.Paid)
                    {
                        // Fully paid counts as normal charging.
                        bill.ChargeType = EnumParkChargeType.正常收费;
                        return;
                    }
                }
            }
            else
            {
                // Anything still receivable is normal charging.
                bill.ChargeType = EnumParkChargeType.正常收费;
            }
        }

        /// <summary>
        /// 代扣时获取优惠券并上传代扣订单
        /// </summary>
        /// <param name="outInfo"></param>
        private void ReChargeWhenReplaceDeduct(OutInfo outInfo)
        {
            // Runs only for deducted bills. It fetches center coupons and recomputes the bill,
            // then in WithHoldMode 1 uploads a deduction order. A failed upload clears
            // ReplaceDeduct so the exit is treated as unpaid.
            if (outInfo.Bill.ReplaceDeduct == 0)
            {
                return;
            }
            // Builds the coupon request.
            CouponParameter parameter = new CouponParameter();
            parameter.carNo = outInfo.CredentialNO;
            parameter.recordId = outInfo.EnterInfo.ID;
            // Amounts in cents, stay in whole seconds.
            parameter.serviceFee = (int)(outInfo.Bill.AccountReceivable * 100);
            TimeSpan stayTime = outInfo.OutTime - outInfo.EnterInfo.EnterTime;
            // Stay in whole seconds.
            parameter.serviceFeeTime = (int)stayTime.TotalSeconds;
            // A fresh bill ID doubles as the coupon order number.
            outInfo.Bill.ID = StringHelper.GetUniqueId(EnvironmentInfo.BoxID.ToString("X8"));
            parameter.orderNo = outInfo.Bill.ID;
            // Requests coupons from the center.
            ReturnData<Discount> couponReply = m_webApiProxy.Coupons(parameter);
            // Coupons are applied only on success with data, and the exit totals are refreshed
            // from the recomputed bill.
            if (couponReply.Code == 0 && couponReply.LstData != null)
            {
                outInfo.Bill.Discounts.AddRange(couponReply.LstData);
                // Recomputes the bill with the added coupons.
                Bill newBill = m_billManager.UpdateBill(outInfo.Bill);
                // Copies the recomputed amounts back onto the bill.
                outInfo.Bill.AccountReceivable = newBill.AccountReceivable;
                outInfo.Bill.Fees = newBill.Fees;
                outInfo.Bill.Benefit = newBill.Benefit;
                outInfo.Bill.Paid = newBill.Paid;
                outInfo.Bill.Derate = newBill.Derate;
                // Copies the recomputed totals onto the exit.
                outInfo.AllBenefit = newBill.AllBenefit;
                outInfo.AllCharge = newBill.Fees;
                outInfo.AccountReceivable = newBill.AllPaid;
                outInfo.AllDerate = newBill.Derate;
                outInfo.AllFreeMoney = newBill.AllFreeMoney;
            }
            // WithHoldMode 1 uploads an order under yet another bill ID.
            if (EnvironmentInfo.WithHoldMode == 1)
            {
                // Another fresh bill ID for the order.
                outInfo.Bill.ID = StringHelper.GetUniqueId(EnvironmentInfo.BoxID.ToString("X8"));
                // Builds the deduction order.
                UploadOrderParam order = new UploadOrderParam();
                order.OrderNo = outInfo.Bill.ID;
                order.PartNer = "";
                order.CredentialType = outInfo.CredentialType;
                order.CredentialNo = outInfo.CredentialNO;
                order.VehicleInfo = new Vehicle { Plate = outInfo.Plate, PlateColor = outInfo.PlateColor };
                order.StartTime = outInfo.EnterInfo.EnterTime;
                order.EndTime = outInfo.OutTime;
                // Stay in whole seconds.
                order.ServiceFeeTime = (int)(order.EndTime - order.StartTime).TotalSeconds;
                order.GoodsTitle = "";
                order.CurType = 1;
                // Service fee is fees minus paid, in cents.
                order.ServiceFee = (int)((outInfo.Bill.Fees - outInfo.Bill.Paid) * 100);
                order.DeductFee = 0;
                // Discount in cents.
                order.DiscountFee = (int)(outInfo.Bill.Benefit * 100);
                order.TransportFee = 0;
                order.OtherFee = 0;
                // Total in cents.
                order.TotalFee = (int)(outInfo.Bill.AccountReceivable * 100);
                order.CreateTime = outInfo.OutTime;
                // Free minutes of the entry's set meal.
                int freeMinutes = m_billManager.GetFreeMinutes(outInfo.EnterInfo.SetMeal.ID);
                order.FreeMinute = freeMinutes.ToString();
                order.SurplusMinute = "0";
                // For a free bill, the remaining free minutes are reported. For example, 30 free
                // minutes and a 12-minute stay give 18.
                if (outInfo.Bill.Fees == 0)
                {
                    // Stay in whole minutes.
                    int stayMinutes = (int)(order.EndTime - order.StartTime).TotalMinutes;
                    order.SurplusMinute = (freeMinutes - stayMinutes).ToString();
                }
                // Defaults to no policy minutes.
                order.PolicyMinute = "0";
                // Time-derate discounts are summed into policy minutes.
                if (outInfo.Bill.Benefit > 0)
                {
                    // Sum of the time-derate values.
                    decimal policyMinute = 0;
                    IEnumerable<Discount> timeDiscounts = outInfo.Bill.Discounts.Where(x => x.DiscountType == EnumDiscountType.时间减免);
                    foreach (Discount discount in timeDiscounts)
                    {
                        policyMinute += discount.DiscountValue;
                    }
                    // Reports the summed minutes.
                    order.PolicyMinute = policyMinute.ToString();
                }
                // 1 when something was paid already.
                order.ChargeType = outInfo.Bill.Paid > 0 ? 1 : 0;
                order.Desc = "";
                // A failed upload is logged and clears the deduction.
                try
                {
                    // Sends the order.
                    PayResult payResult = m_syncProxy.OnlineBillPayRequest(order);
                    // Status "0" and "100" are the only accepted answers.
                    if (payResult == null || (payResult.Status != "0" && payResult.Status != "100"))
                    {
                        EnvironmentInfo.Log.WriteWarnLog(string.Format("车牌:{0} 场内代扣失败，标记为不允许代扣", outInfo.CredentialNO));
                        // Clears the deduction.
                        outInfo.Bill.ReplaceDeduct = 0;
                    }
                    else
                    {
                        // The order number from the center becomes the bill ID.
                        outInfo.Bill.ID = payResult.OrderNo;
                        // The pay type follows the center's answer.
                        outInfo.Bill.Payment.PayType = GetSupportPayTypes().Find(x => x.ID == (int)payResult.PayType);
                    }
                }
                catch (Exception ex)
                {
                    // Logs the exception.
                    EnvironmentInfo.Log.WriteErrorLog(ex);
                    // Clears the deduction.
                    outInfo.Bill.ReplaceDeduct = 0;
                }
            }
        }

        /// <summary>
        /// 等待云支付时反查云账单或本地账单
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="isLock"></param>
        /// <returns>已支付完成时返回界面信息，否则返回null</returns>
        public AccountReveiveableViewInfo ReChargeWhenColudWaitPay(string taskID, bool isLock)
        {
            // Re-checks a parked exit's bill. A cloud trace that succeeds decides the outcome
            // alone and does not fall back to local. Otherwise the local bill is traced (or
            // skipped when disabled) and recomputed. A view is returned only when nothing is left
            // to pay.
            OutInfo outInfo = ChargeBacklog.Get(taskID);
            if (outInfo != null)
            {
                // Traces the cloud bill first.
                if (m_billManager.TraceCloudBill(outInfo.Bill))
                {
                    Bill bill = outInfo.Bill;
                    // A zero receivable means the bill is paid.
                    if (bill.AccountReceivable == 0)
                    {
                        // Logs the paid cloud bill.
                        string msg = string.Format("车牌:{0} 反查云账单成功", bill.CredentialNo);
                        AddBllLogs(bill.CredentialNo, msg);
                        // Writes the paid bill back and builds the view.
                        return WaitColudPaySuccessView(outInfo, bill);
                    }
                }
                else if ((EnvironmentInfo.IsTraceLocalBill && m_billManager.TraceLocalBill(outInfo.Bill)) || !EnvironmentInfo.IsTraceLocalBill)
                {
                    // Fees are recomputed up to the exit time.
                    outInfo.Bill.FeesTime = outInfo.OutTime;
                    // Recomputes the local bill.
                    Bill bill = m_billManager.UpdateBill(outInfo.Bill);
                    // A zero receivable means the bill is paid.
                    if (bill.AccountReceivable == 0)
                    {
                        // Logs the paid local bill.
                        string msg = string.Format("车牌:{0} 获取本地账单成功", bill.CredentialNo);
                        AddBllLogs(bill.CredentialNo, msg);
                        // Writes the paid bill back and builds the view.
                        return WaitColudPaySuccessView(outInfo, bill);
                    }
                }
            }
            // Not paid or not parked.
            return null;
        }

        /// <summary>
        /// Records a paid bill on the exit: pay type ID 13 with the full fees, totals copied.
        /// Returns the view that ends the wait.
        /// </summary>
        private AccountReveiveableViewInfo WaitColudPaySuccessView(OutInfo outInfo, Bill bill)
        {
            // Builds the payment record.
            PayMent pay = new PayMent
            {
                PayTime = DateTimeHelper.CurrentTime,
                ActualPaid = bill.Fees,
                PayType = GetSupportPayTypes().Find(x => x.ID == 13),
                Cashier = EnvironmentInfo.Dependency.ResolveType<OperatorManage.OperatorManage>().CurrentOperator
            };
            // Attaches the payment.
            bill.Payment = pay;
            // Stores the paid bill on the exit.
            outInfo.Bill = bill;
            // Copies the totals onto the exit.
            outInfo.AllBenefit = bill.AllBenefit;
            outInfo.AllCharge = bill.Fees;
            outInfo.AccountReceivable = bill.AllPaid;
            outInfo.AllDerate = bill.Derate;
            outInfo.AllFreeMoney = bill.AllFreeMoney;
            // Builds the view that ends the wait.
            return GetViewInfo(outInfo);
        }

        /// <summary>
        /// 计算出场费用
        /// </summary>
        /// <param name="outRecord"></param>
        /// <param name="needCharge">是否强制算费</param>
        /// <returns>true 收费标准异常</returns>
        private bool CreateBill(OutInfo outRecord, bool needCharge = false)
        {
            // Computes the bill for an exit, starting from the offline default bill so paths that
            // do not charge still have one. needCharge forces charging for temporary parts.
            // Returns true when the charge standard is broken; otherwise any deduction is applied
            // and the bill is stored as temporary.
            m_stopwatch.Restart();
            EnterInfo enterInfo = outRecord.EnterInfo;
            // The entry carries the cloud flag into the bill manager.
            enterInfo.IsOnlineReqeust = outRecord.IsOnlineReqeust;
            Bill bill;
            PayMent pay;
            // Fallback bill for paths that do not charge.
            GetOfflineDefaultBill(outRecord, enterInfo, out bill, out pay);
            // Monthly means 某月某天 or 某月某时 on the entry.
            bool isMonth = enterInfo.SetMeal.SetMealType == EnumSetMealType.某月某天 || enterInfo.SetMeal.SetMealType == EnumSetMealType.某月某时;
            // Small exits (4) are never charged here; place-sharing only changes their event type.
            if (outRecord.EnterOutType == 4)
            {
                // Place-sharing entries change the event type only.
                if (enterInfo.PlaceShareInfo.PlaceShareFlag)
                {
                    // Marks a place-sharing exit.
                    outRecord.EventType = EnumParkEventType.车位共享出场;
                    // Refreshes the sharing order.
                    enterInfo.PlaceShareInfo = m_placeShareManager.GetByShareOrderID(enterInfo.PlaceShareInfo.ShareOrderID);
                    // Marks an overtime sharing exit.
                    if (m_ucPlaceShare.IsShareOverTime(outRecord))
                    {
                        // Overtime sharing exit, still not charged here.
                        outRecord.EventType = EnumParkEventType.车位共享超时出场;
                    }
                }
            }
            else if (outRecord.EnterOutType == 2)
            {
                // Online calculation needs both the global switch and the entry flag.
                if (EnvironmentInfo.EnableOnlineCalc && enterInfo.IsOnlineCalc == 1)
                {
                    // The state is loaded from the database when the entry lacks it.
                    if (enterInfo.OnlineCalcState == null)
                    {
                        // Loads the state by entry ID.
                        enterInfo.OnlineCalcState = m_enterManager.GetOnlineCalcStateByInID(enterInfo.ID);
                        // Without a state, online calculation is off.
                        if (enterInfo.OnlineCalcState == null)
                        {
                            // Turns online calculation off.
                            enterInfo.IsOnlineCalc = 0;
                            // Logs why online calculation is off.
                            EnvironmentInfo.Log.WriteWarnLog(string.Format("plate={0},inRecordID={1},enterInfo.OnlineCalcState==null,不使用线上运营", outRecord.Plate, enterInfo.ID));
                        }
                    }
                    // Leaving after the state's EndTime drops back to normal temporary charging.
                    if (enterInfo.OnlineCalcState != null && outRecord.OutTime > enterInfo.OnlineCalcState.EndTime)
                    {
                        // Turns online calculation off.
                        enterInfo.IsOnlineCalc = 0;
                        // Remark records the deadline that was missed.
                        outRecord.Remark = "超过规定时间+" + enterInfo.OnlineCalcState.EndTime.ToString("yyyy-MM-dd HH:mm") + "出场,按普通临时车计费";
                        // Logs the late exit.
                        EnvironmentInfo.Log.WriteWarnLog(string.Format("plate={0},inRecordID={1},outRecord.OutTime > enterInfo.OnlineCalcState.EndTime,不使用线上运营", outRecord.Plate, enterInfo.ID));
                    }
                }
                else
                {
                    // Turns online calculation off.
                    enterInfo.IsOnlineCalc = 0;
                }
                // Online-calculated exits are not charged; the amounts are zeroed and the state's
                // text and type are recorded.
                if (enterInfo.IsOnlineCalc == 1)
                {
                    // Zeroes the amounts.
                    bill.AccountReceivable = bill.AllBenefit = bill.AllFreeMoney = bill.AllPaid = 0;
                    // Records the state's text.
                    outRecord.Remark = enterInfo.OnlineCalcState.SoftText;
                    // Records the calculation type.
                    outRecord.Flags.OnlineCalcType = enterInfo.OnlineCalcState.OnlineCalcType;
                    // Marks the exit as a no-charge online exit.
                    outRecord.EventType = EnumParkEventType.离场有费道闸提示信息开关;
                    // Logs the no-charge exit.
                    EnvironmentInfo.Log.WriteInfoLog("错峰出行车辆不计费：" + outRecord.Plate);
                }
                else if (enterInfo.PlaceShareInfo.PlaceShareFlag)
                {
                    // Place-sharing exit.
                    outRecord.EventType = EnumParkEventType.车位共享出场;
                    // Saved because the entry time is moved during billing.
                    DateTime enterTime = enterInfo.EnterTime;
                    // Refreshes the sharing order.
                    enterInfo.PlaceShareInfo = m_placeShareManager.GetByShareOrderID(enterInfo.PlaceShareInfo.ShareOrderID);
                    // Only overtime sharing is charged, from the sharing's CalcFreeStartTime; the
                    // entry time is restored after.
                    if (m_ucPlaceShare.IsShareOverTime(outRecord))
                    {
                        outRecord.EventType = EnumParkEventType.车位共享超时出场;
                        // Bills from the sharing's free start time.
                        enterInfo.EnterTime = enterInfo.PlaceShareInfo.CalcFreeStartTime;
                        // Bills the overtime part.
                        bill = m_billManager.CreateBill(enterInfo, outRecord.OutTime, new Discount[0]);
                        // Restores the entry time.
                        enterInfo.EnterTime = enterTime;
                    }
                }
                else
                {
                    //月租车没有全天套餐或有违规停留时间时需要算费
                    bool isNeedCalc = false;
                    // A monthly car is charged when its set meal lacks full-day coverage or when
                    // violated-stay minutes are configured.
                    if (isMonth)
                    {
                        // Monthly set meals that cover full days.
                        List<SetMealInfo> fullDateMeals = m_setMealManager.GetAllMonthMealHaveFullDate();
                        // Not in the full-day list, or violated-stay minutes configured.
                        if (fullDateMeals.FindIndex(x => x.ID == enterInfo.SetMeal.ID) < 0 || m_passageRules.GetPassageRules().MonthCarStayViolatedTime > 0)
                        {
                            // Charge.
                            isNeedCalc = true;
                        }
                    }
                    // Otherwise, charge when either set meal is temporary or a charge is forced.
                    if (!isNeedCalc)
                    {
                        // Temporary set meal on either side, or forced.
                        isNeedCalc = enterInfo.SetMeal.SetMealType == EnumSetMealType.常时段 || outRecord.SetMeal.SetMealType == EnumSetMealType.常时段 || needCharge;
                    }
                    if (isNeedCalc)
                    {
                        // Multi-car model 1 for a registered-only entry: when fewer of the owner's
                        // cars have left than VehicleCount, the bill runs to the owner's last exit
                        // time. Otherwise the full stay is charged. If no last exit is found, the
                        // default bill stays.
                        if (EnvironmentInfo.MulitMonthOverTempModel == 1 && !isMonth && enterInfo.EventType == EnumParkEventType.月租车未登记)
                        {
                            // Counts the owner's cars that have left.
                            int outCount = m_enterManager.IsMonthOut(outRecord.Credential.Owner.ID, outRecord.CredentialNO, enterInfo.EnterTime);
                            // Compares with the slot's vehicle count.
                            if (outCount < outRecord.Credential.Owner.VirtualSlot[0].VehicleCount)
                            {
                                // The owner's last exit inside this stay.
                                OutInfo lastOut = m_outInfoManager.GetOutInfoByPersonId(outRecord.Credential.Owner.ID, enterInfo.EnterTime, outRecord.OutTime);
                                if (lastOut != null)
                                {
                                    // Logs the dynamic charge.
                                    EnvironmentInfo.Log.WriteWarnLog(string.Format("车牌:{0} 多位多车动态算费，计费时间{1}", outRecord.CredentialNO, DateTimeHelper.ConvertToTimeString(lastOut.OutTime)));
                                    // Bills up to the last exit's time.
                                    bill = m_billManager.CreateBill(enterInfo, lastOut.OutTime, new Discount[0]);
                                }
                            }
                            else
                            {
                                // Full stay is charged.
                                bill = CreateBill(outRecord, enterInfo);
                            }
                        }
                        else if (isMonth && m_passageRules.GetPassageRules().MonthCarStayViolatedTime > 0)
                        {
                            // Violated-stay check. Time in the big area beyond the time spent in
                            // the small area is compared against the configured minutes. The entry
                            // set meal is converted to temporary before that comparison, whatever
                            // it decides.
                            EnterInfo smallEnterInfo = m_enterManager.GetSmallInEnterInfo(EnumCredentialType.车牌, outRecord.CredentialNO, enterInfo.EnterTime);
                            // Converts the entry set meal to temporary.
                            enterInfo.SetMeal = m_setMealManager.ConvertToTempSetMeal(enterInfo.SetMeal);
                            if (smallEnterInfo != null)
                            {
                                // Saved because OutTime is moved during billing.
                                DateTime outTime = outRecord.OutTime;
                                // Exit from the small area, if any.
                                OutInfo smallOutInfo = m_outInfoManager.GetOutInfoByEnterId(smallEnterInfo.ID);
                                // Configured minutes.
                                int violatedTime = m_passageRules.GetPassageRules().MonthCarStayViolatedTime;
                                if (smallOutInfo != null)
                                {
                                    // Time in the big area.
                                    TimeSpan bigStay = outRecord.OutTime - enterInfo.EnterTime;
                                    // Time in the small area.
                                    TimeSpan smallStay = smallOutInfo.OutTime - smallEnterInfo.EnterTime;
                                    // For example, 4 hours in the big area with 3 hours in the
                                    // small area leaves 1 hour. Against 30 minutes that is a
                                    // violation, billed as 1 hour by moving OutTime back 3 hours;
                                    // OutTime is then restored.
                                    if (bigStay.TotalSeconds - smallStay.TotalSeconds > violatedTime * 60)
                                    {
                                        // Marks the violation.
                                        outRecord.EventType = EnumParkEventType.月租车违规停留;
                                        // Moves OutTime back by the small stay.
                                        outRecord.OutTime = outRecord.OutTime.AddSeconds(-smallStay.TotalSeconds);
                                        // Bills the violated time.
                                        bill = CreateBill(outRecord, enterInfo);
                                        // Restores the real exit time.
                                        outRecord.OutTime = outTime;
                                    }
                                }
                                else
                                {
                                    // Still inside the small area: the time before entering it is
                                    // compared instead.
                                    TimeSpan stayBeforeSmall = smallEnterInfo.EnterTime - enterInfo.EnterTime;
                                    // Compares with the configured minutes.
                                    if (stayBeforeSmall.TotalSeconds > violatedTime * 60)
                                    {
                                        // Marks the violation.
                                        outRecord.EventType = EnumParkEventType.月租车违规停留;
                                        // Bills up to the small-area entry.
                                        outRecord.OutTime = smallEnterInfo.EnterTime;
                                        // Bills the violated time.
                                        bill = CreateBill(outRecord, enterInfo);
                                        // Restores the real exit time.
                                        outRecord.OutTime = outTime;
                                    }
                                }
                            }
                            else
                            {
                                // Never entered the small area, so the whole stay counts as
                                // violated.
                                outRecord.EventType = EnumParkEventType.月租车违规停留;
                                // Bills the whole stay.
                                bill = CreateBill(outRecord, enterInfo);
                            }
                        }
                        else
                        {
                            // Ordinary charging over the full stay.
                            bill = CreateBill(outRecord, enterInfo);
                        }
                    }
                }
            }
            else
            {
                // Exit types other than 2 and 4 are logged and not charged.
                EnvironmentInfo.Log.WriteWarnLog(string.Format("车牌:{0} 小车场出口不算费", outRecord.CredentialNO));
            }
            // A missing deduction record gets defaults with limit 100 and code 1007.
            if (enterInfo.WithHold == null)
            {
                // Logs the missing deduction record.
                string withHoldMsg = string.Format("enterrecordid={0} 获取代扣信息失败，赋值默认信息", enterInfo.ID.ToString());
                AddBllLogs(outRecord.CredentialNO, withHoldMsg);
                enterInfo.WithHold = new WithHoldInfo
                {
                    IsSignatory = 0,
                    RecordId = enterInfo.ID,
                    CarNo = enterInfo.Credential.No,
                    UserId = "",
                    WithHoldLimit = 100,
                    SignatoryCode = 1007
                };
            }
            // Bills from the bill manager may lack a payment; the default one is attached.
            if (bill.Payment == null)
            {
                bill.Payment = pay;
            }
            // Deduction stays only when flagged and within the limit. For example, 80 against 100
            // keeps it with pay type ID 27, and 150 clears it.
            if (bill.ReplaceDeduct == 1 && bill.AccountReceivable <= bill.WithHoldLimit)
            {
                // Pay type ID 27 from the supported list.
                bill.Payment.PayType = GetSupportPayTypes().Find(x => x.ID == 27);
            }
            else
            {
                // Clears the deduction.
                bill.ReplaceDeduct = 0;
            }
            // Exit totals mirror the bill. AccountReceivable takes the bill's AllPaid.
            outRecord.Bill = bill;
            outRecord.AllBenefit = bill.AllBenefit;
            outRecord.AllCharge = bill.Fees;
            // Takes the bill's AllPaid.
            outRecord.AccountReceivable = bill.AllPaid;
            outRecord.AllDerate = bill.Derate;
            outRecord.AllFreeMoney = bill.AllFreeMoney;
            // Stops the timer.
            m_stopwatch.Stop();
            // Logs how long billing took.
            string msg = string.Format("车牌:{0} 大出匹配成功，算费耗时{1}ms", outRecord.CredentialNO, m_stopwatch.ElapsedMilliseconds.ToString());
            AddBllLogs(outRecord.CredentialNO, msg);
            // Checks for a broken standard.
            bool isChargeError = CheckChargeStandard(outRecord);
            // Deduction and the temporary bill store are skipped when the standard is broken.
            if (!isChargeError)
            {
                // Fetches coupons and uploads any deduction order.
                ReChargeWhenReplaceDeduct(outRecord);
                // Stores the bill as temporary.
                m_billManager.AddTempBill(outRecord.Bill);
            }
            // Returns true for a broken standard.
            return isChargeError;
        }

        /// <summary>
        /// Logs both set meal IDs and charges the entry up to the record's current OutTime, which
        /// callers may have moved temporarily, with no discounts.
        /// </summary>
        private Bill CreateBill(OutInfo outRecord, EnterInfo enterInfo)
        {
            // Logs both set meal IDs.
            string msg = string.Format("车牌:{0} 上位机算费，提交算费的入场套餐ID:{1}，出场套餐ID:{2}", outRecord.CredentialNO, enterInfo.SetMeal.ID.ToString(), outRecord.SetMeal.ID.ToString());
            AddBllLogs(outRecord.CredentialNO, msg);
            // Bills with no discounts.
            return m_billManager.CreateBill(enterInfo, outRecord.OutTime, new Discount[0]);
        }
        #endregion

        #region 提示音通知
        /// <summary>
        /// 播放声音，适用于匹配不成功的出场记录
        /// </summary>
        /// <param name="enumSound"></param>
        /// <param name="outInfo"></param>
        /// <returns></returns>
        public void Sound(EnumSound enumSound, VehiclePassInfo outInfo)
        {
            // Plays a simple exit prompt through the display-and-sound use case.
            m_ucDisplayAndSound.SoundSimpleOut(enumSound, outInfo);//播放语音只提供出口开头的语音播报
        }


        /// <summary>
        /// 播放付款语音
        /// </summary>
        /// <param name="outInfo"></param>
        void SoundCharge(OutInfo outInfo)
        {
            // Shows the failed-verification reason under the same code test as UnMannedTips, then
            // plays the charge prompt.
            if (EnvironmentInfo.WithHoldMode != 2 && outInfo.Bill.SignatoryCode != 1004 && outInfo.Bill.SignatoryCode != 1007 && outInfo.Bill.SignatoryCode != 1000 && outInfo.Bill.SignatoryCode != 0)
            {
                // Shows the verification failure.
                ShowWarningMessage(GetReplaceDeductFaildMsg(outInfo.Bill.SignatoryCode, outInfo.CredentialNO));
            }
            // Plays the charge prompt.
            m_ucDisplayAndSound.SoundCharge(outInfo);
        }

        /// <summary>
        /// Codes without a case give an empty reason, but the code itself is still printed.
        /// </summary>
        string GetReplaceDeductFaildMsg(int code, string plate)
        {
            // Empty for unknown codes.
            string result = "";
            switch (code)
            {
                case 1001:
                    result = "验签参数为空";
                    break;
                case 1002:
                    result = "验签参数不是标准JSON";
                    break;
                case 1003:
                    result = "验签数据为空";
                    break;
                case 1004:
                    result = "车场未开通无感";
                    break;
                case 1005:
                    result = "车场未配置无感扣款渠道";
                    break;
                case 1006:
                    result = "存在未支付订单";
                    break;
                case 1007:
                    result = "车辆未签约无感";
                    break;
                case 1008:
                    result = "车场支持的代扣方式中不包含渠道商的代扣方式";
                    break;
                case 1009:
                    result = "云平台渠道商验签URL未配置";
                    break;
                case 1010:
                    result = "云平台渠道商验签beanId未配置";
                    break;
                case 1011:
                    result = "云平台渠道商验签beanId配置错误";
                    break;
                case 1012:
                    result = "云平台渠道商验签失败";
                    break;

            }
            // Formats the plate, code and reason.
            return string.Format("车牌:{0}验签失败，原因:{1} {2}", plate, code, result);
        }

        /// <summary>
        /// 播放再见声音
        /// </summary>
        /// <param name="outInfo"></param>
        void SoundByeBye(OutInfo outInfo)
        {
            // Plays the goodbye prompt.
            m_ucDisplayAndSound.SoundByeBye(outInfo);
        }

        /// <summary>
        /// 只保存账单
        /// </summary>
        /// <param name="outInfo"></param>
        public void SaveBill(OutInfo outInfo)
        {
            // Saves only the bill.
            m_billManager.SaveBill(outInfo.Bill);
        }
        /// <summary>
        /// 保存出场记录，并通知界面待确认开闸
        /// </summary>
        /// <param name="outInfo"></param>
        /// <param name="isShowRecord">true则通知界面显示记录，有的时候不需要通知</param>
        /// <returns></returns>
        public void SaveAndShowRecord(OutInfo outInfo, bool isShowRecord = true)
        {
            // Final step for a completed exit. It saves the bill where it applies and adds the
            // exit record, then closes the buffer flag, marks entries gone, updates reservations,
            // sends events, refreshes space counts and shows the record.
            m_stopwatch.Restart();
            // The device's cached pass event is cleared once the exit is final.
            DeviceBacklogCache.Remove(outInfo.ParkingController.ID);
            // Marks exits opened by the trustee.
            if (outInfo.Flags.TrusteeFlag == 1)
            {
                // Appends the trustee remark.
                outInfo.Remark += ";托管方开闸";
            }
            // Classifies the bill before saving.
            GetChargeType(outInfo.Bill);
            // The bill takes the record's current credential, which may have been corrected.
            outInfo.Bill.CredentialNo = outInfo.CredentialNO;
            // The bill takes the record's credential type.
            outInfo.Bill.CredentialType = outInfo.CredentialType;
            // Marks the bill as saved here.
            outInfo.Bill.Remark += ";盒子保存";
            //保存账单
            if (!outInfo.Bill.Payment.PayType.IsCloudPay
                && outInfo.EventType != EnumParkEventType.除外放行
                && outInfo.EnterOutType != 4)
            {
                // A bill is saved unless the payment is cloud, the exit exempt, or the exit small
                // (4). Monthly bills are saved only when actually computed, while temporary bills
                // are always saved.
                if (outInfo.SetMeal.SetMealType == EnumSetMealType.某月某天 || outInfo.SetMeal.SetMealType == EnumSetMealType.某月某时)
                {
                    //月租车没有收费时为预估账单不用入库，多月车已经在过期之前生成了应收账单也会为预估账单
                    if (!outInfo.Bill.IsDefaultBill)
                    {
                        // Saves the computed monthly bill.
                        m_billManager.SaveBill(outInfo.Bill);
                        // Fetches the bill IDs for the entry.
                        outInfo.ChargeIdList = m_billManager.GetChargeIdList(outInfo.EnterInfo.ID);
                    }
                }
                else if (outInfo.SetMeal.SetMealType == EnumSetMealType.常时段)
                {
                    //临时车不管是否收费保存下账单，如果没有收费，则账单清除
                    m_billManager.SaveBill(outInfo.Bill);
                    // Fetches the bill IDs for the entry.
                    outInfo.ChargeIdList = m_billManager.GetChargeIdList(outInfo.EnterInfo.ID);
                }
            }
            //出场车辆更新入场记录，并更新心跳消息盒子状态
            m_outInfoManager.Add(outInfo);

            //对UDP
            m_ucRequestBuffer.ProcessEndingUpdateFlag(true, outInfo.ID.ToString());
            // The matched entry is marked gone. A big exit also marks earlier small-entrance
            // entries for the same credential as gone.
            m_enterManager.SetWasGone(outInfo.EnterInfo.ID);
            //通过作废该车在小口入的记录，避免了大入小出，小口没有会员账号的情况
            if (outInfo.EnterOutType == 2)
            {
                m_enterManager.SetWasGone(outInfo.CredentialNO,
                        (int)EnumDeviceEntryType.小入口, outInfo.OutTime);
            }
            // Stops the timer.
            m_stopwatch.Stop();
            // Logs how long saving took.
            string msg = string.Format("车牌:{0} 大出保存记录耗时{1}ms", outInfo.CredentialNO, m_stopwatch.ElapsedMilliseconds.ToString());
            AddBllLogs(outInfo.CredentialNO, msg);

            // A reservation visitor's booking is marked used (status 1).
            if (outInfo.EnterInfo.EventType == EnumParkEventType.预约车访客登记放行)
            {
                // Resolved on demand.
                ISlotBookManager slotBookManager = EnvironmentInfo.Dependency.ResolveType<ISlotBookManager>();
                // Finds the booking for this plate.
                SlotBook slotBook = slotBookManager.JudgeIsSlotBookCar(outInfo.Plate);
                if (slotBook != null)
                {
                    //已使用
                    slotBook.Status = 1;
                    // Marks the booking used.
                    slotBookManager.UpdateStatus(slotBook);
                }
            }

            // Built before the event is sent.
            MonitorInterfaceInfo info = GetMonitorInterfaceInfo(outInfo);
            //发送事件
            m_ucEvent.SendEnterOutEvent(outInfo);
            // Space counts are refreshed for 某月 and 常时段 exits. Other set meals refresh only when
            // IsCountMonthCar is on.
            if (outInfo.SetMeal.SetMealType == EnumSetMealType.某月 || outInfo.SetMeal.SetMealType == EnumSetMealType.常时段)
            {
                // Refreshes space counts.
                m_AreaParkingPlace.EnterOutProcessRequestCenter(outInfo.ParkingController);
            }
            else
            {
                if (EnvironmentInfo.IsCountMonthCar)
                {
                    // Refreshes space counts for other set meals.
                    m_AreaParkingPlace.EnterOutProcessRequestCenter(outInfo.ParkingController);
                }
            }
            if (m_notifyToView != null)
            {
                if (isShowRecord)
                {
                    // Shows the record unless the caller asked not to.
                    m_notifyToView.ShowRecordSafety(info);
                }
            }



        }

        /// <summary>
        /// Builds the record-list row. Charge reads like 12.50(现金), and is 0(现金) when there is no
        /// bill.
        /// </summary>
        private static MonitorInterfaceInfo GetMonitorInterfaceInfo(OutInfo outInfo)
        {
            MonitorInterfaceInfo info = new MonitorInterfaceInfo
            {
                RecordId = outInfo.ID,
                SetMealName = outInfo.SetMeal.NickName,
                PlateOrCredentialNo = outInfo.Plate,
                VehicleBrand = outInfo.Logo,
                EventTime = outInfo.OutTime,
                PersonName = outInfo.Credential.Owner.Name,
                EnterOrOut = false,
                PassModeType = (int)outInfo.EventType,
                DeviceName = outInfo.ParkingController.Name,
                LstImagePath = CommHelper.GetEnterPicPath(outInfo.OutPicture),
                DeviceId = outInfo.ParkingController.ID,
                ChargeDetails = outInfo.Bill.ChargeDetails,
            };
            if (outInfo.Bill != null)
            {
                // Formats the amount and pay type name.
                info.Charge = string.Format("{0}({1})", outInfo.Bill.AccountReceivable.ToString("0.00"), outInfo.Bill.Payment.PayType.Name);
            }
            else
            {
                // Fallback text when there is no bill.
                info.Charge = "0(现金)";
            }
            // Returns the row.
            return info;
        }

        #endregion
        #region 开闸相关，主要是方法都是有其存在意义的

        /// <summary>
        /// 现场待开闸显示，和账单
        /// </summary>
        /// <param name="taskId"></param>
        public void AskOpenGate(string taskId)
        {
            // Re-shows a parked exit. An unknown task just closes its buffer flag.
            ChangeCloudSeatMode(false);
            // Looks up the parked exit.
            var outInfo = ChargeBacklog.Get(taskId);
            if (outInfo == null)
            {
                // Closes the flag for an unknown task.
                m_ucRequestBuffer.ProcessEndingUpdateFlag(true, taskId.ToString());
                return;
            }
            // Re-shows the parked exit.
            AskOpenGate(outInfo);
        }

        /// <summary>
        /// Parks the exit in ChargeBacklog and shows the confirm view after the right prompt. The
        /// prompt is custom online-calculation text, a charge prompt with QR code, or an
        /// entry-selection prompt for free unlocked monthly cars.
        /// </summary>
        public void AskOpenGate(OutInfo outRecord)
        {
            // Views go to the standard registration.
            ChangeCloudSeatMode(false);
            // Builds the view.
            AccountReveiveableViewInfo info = GetViewInfo(outRecord);
            // The operator can confirm.
            info.EnableConfirmBtn = true;
            // Marks the view as processed.
            info.IsAlreadyProcess = true;
            // Online-calculation exits with custom sound text play it, with up to three screen
            // lines; missing lines are empty.
            if ((outRecord.EventType == EnumParkEventType.离场有费道闸提示信息开关) && (outRecord.EnterInfo.OnlineCalcState != null)
                && !string.IsNullOrEmpty(outRecord.EnterInfo.OnlineCalcState.OutSoundText))
            {
                // Screen lines default to empty.
                string strScreen1 = "";
                string strScreen2 = "";
                string strScreen3 = "";
                if (outRecord.EnterInfo.OnlineCalcState.OutScreenText != null)
                    if (outRecord.EnterInfo.OnlineCalcState.OutScreenText.Length > 0) strScreen1 = outRecord.EnterInfo.OnlineCalcState.OutScreenText[0] ?? "";

                if (outRecord.EnterInfo.OnlineCalcState.OutScreenText != null)
                    if (outRecord.EnterInfo.OnlineCalcState.OutScreenText.Length > 1) strScreen2 = outRecord.EnterInfo.OnlineCalcState.OutScreenText[1] ?? "";

                if (outRecord.EnterInfo.OnlineCalcState.OutScreenText != null)
                    if (outRecord.EnterInfo.OnlineCalcState.OutScreenText.Length > 2) strScreen3 = outRecord.EnterInfo.OnlineCalcState.OutScreenText[2] ?? "";

                // Plays the custom prompt.
                m_ucDisplayAndSound.SoundCustom(outRecord.ParkingController, outRecord.EnterInfo.OnlineCalcState.OutSoundText, strScreen1, strScreen2, strScreen3);
                // Records that a sound was played.
                outRecord.SoundFlag = true;
            }
            else if (
                    (outRecord.Bill.AccountReceivable >= 0 && outRecord.SetMeal.SetMealType == EnumSetMealType.常时段)
                    || (outRecord.Bill.AccountReceivable > 0 && outRecord.SetMeal.SetMealType == EnumSetMealType.某月某天)
                    || (outRecord.Bill.AccountReceivable > 0 && outRecord.SetMeal.SetMealType == EnumSetMealType.某月某时)
                    )   //应收金额>0，弹收费界面
            {
                // Plays the charge prompt and sends the QR code. Temporary cars get this even at
                // 0; monthly cars only when something is due.
                SoundCharge(outRecord);   //播放语言
                // Pushes the charge view and QR code.
                SendToHDMI(outRecord);
            }
            else if (outRecord.SetMeal.SetMealType == EnumSetMealType.某月某天 || outRecord.SetMeal.SetMealType == EnumSetMealType.某月某时)//免费车出场,弹账单界面
            {
                // Locked cars skip the entry-selection prompt.
                if (!outRecord.IsLock)//不等于车牌受控 
                {
                    // Plays the entry-selection prompt.
                    Sound(EnumSound.出场选择进场, GetVehiclePassInfo(outRecord));
                    // ReSound replays this prompt.
                    outRecord.DisplayAndSoundData.ChangingId = EnumSound.出场选择进场;
                }
            }
            // Remembers the entry set meal per lane so ChangePlate can restore it before
            // re-billing.
            m_setMealId[outRecord.ParkingController.ID] = outRecord.EnterInfo.SetMeal.ID;
            // Parks the exit under its ID.
            ChargeBacklog.Set(outRecord.ID, outRecord);//新增脱机待确认记录
            // Logs that the exit awaits confirmation.
            string msg = string.Format("车牌:{0} 发送界面待确认开闸", info.Plate);
            AddBllLogs(info.Plate, msg);
            if (EnvironmentInfo.IsStackModel && _updateViewCallBack != null)
            {
                // In stack mode the view also goes through the update callback.
                _updateViewCallBack(info);
            }
            if (m_notifyToView != null)
            {
                // Shows the confirm view.
                m_notifyToView.ShowAccountReceiveableInfo(info);
            }
        }
        /// <summary>
        /// 确认开闸
        /// </summary>
        /// <param name="taskID"></param>
        public void OK(string taskID, PayMent payMent, bool bolCenterOpenGate = false, string operatorNo = "")
        {
            //现金和特权车不用查库
            if (!payMent.PayType.IsCloudPay)
            {
                // A non-cloud payment is replaced by the registered pay type with the same ID;
                // Find returns null when none matches.
                payMent.PayType = GetSupportPayTypes().Find(x => x.ID == payMent.PayType.ID);
            }
            // Looks up the parked exit.
            var outInfo = ChargeBacklog.Get(taskID);
            if (outInfo == null)
            {
                // Unknown task: close its flag and stop.
                m_ucRequestBuffer.ProcessEndingUpdateFlag(true, taskID.ToString());
                return;
            }
            //更改操作员信息
            outInfo.Operator = m_operator.CurrentOperator;
            //可能发生减免
            payMent.ActualPaid = outInfo.Bill.AccountReceivable;
            // The payment records what is due now, which may be lower after derates.
            outInfo.Bill.Payment = payMent;
            // Center openings take the named operator or the current one, and are marked as
            // trustee actions.
            if (bolCenterOpenGate)
            {
                // Marks the trustee action.
                outInfo.Flags.TrusteeFlag = 1;
                outInfo.Bill.IsTrustee = true;
                if (string.IsNullOrEmpty(operatorNo))
                {
                    // Current operator.
                    outInfo.Operator = m_operator.CurrentOperator;
                }
                else
                {
                    // Named operator.
                    outInfo.Operator = m_operator.GetOperatorByNO(operatorNo);
                }
            }
            else
            {
                // Current operator.
                outInfo.Operator = m_operator.CurrentOperator;
            }
            // Falls back when the operator lookup returned null.
            if (outInfo.Operator == null)
            {
                //默认第一个用户为操作员
                outInfo.Operator = m_operator.CurrentOperator;
            }
            // The cashier is the final operator.
            payMent.Cashier = outInfo.Operator;
            // Sounds play again on opening.
            outInfo.SoundFlag = false;
            // Opens and saves; the record leaves the backlog only afterwards.
            AutoOpenGate(outInfo);
            ChargeBacklog.Remove(taskID);
        }

        bool IsMultiEnterOut(PassageRulesInfo rule, SetMealInfo setMeal)
        {
            // Temporary set meals are never multi-entry.
            if (setMeal.SetMealType == EnumSetMealType.常时段)
            {
                return false;
            }
            else if (rule.MonthCredentialEnterOutMode == EnumEnterOutMode.多位多车到期续费 && setMeal.SetMealType == EnumSetMealType.某月某天)
            {
                // Only 某月某天 under the 多位多车到期续费 rule counts as multi-entry.
                return true;
            }
            // Any other combination is not multi-entry.
            return false;
        }

        /// <summary>
        /// 当正常车辆存在匹配到村进场记录，且解闸成功则播放在见语言
        /// </summary>
        /// <param name="outInfo"></param>
        public void AutoOpenGate(OutInfo outInfo)
        {
            // Barrier behaviour comes from the passage set for this set meal; without one, 收费不落闸
            // is used.
            PassageSet passageSet = m_passageRules.GetPassageSet().Find(x => x.SetMeal.ID == outInfo.SetMeal.ID);


            EnumPassBarrierOpen passBarrierOpen;
            if (passageSet != null)
            {
                // Configured behaviour.
                passBarrierOpen = passageSet.PassBarrierOpen;
            }
            else
            {
                // Default behaviour.
                passBarrierOpen = EnumPassBarrierOpen.收费不落闸;
            }


            // The command is skipped when an app cancelled it, but the record is still saved.
            if (outInfo.IsNeedSendOpenGateCmd)
            {
                // A failed opening is logged and warned, and saving still follows.
                if (!m_parkingControllerProxy.OpenGate(outInfo.ParkingController, passBarrierOpen))
                {
                    //开闸失败播放在见语言，记录错误日志
                    string msg = string.Format("设备:{0} 车牌:{1} 时间:{2} 开闸失败！", outInfo.ParkingController.Name,
                        outInfo.CredentialNO, outInfo.OutTime.ToString());
                    // Warns the operator about the failed opening.
                    ShowWarningMessage(msg);
                    // Logs the failed opening.
                    AddBllLogs(outInfo.CredentialNO, msg);

                }
            }
            // Plays goodbye, then saves and shows the record.
            SoundByeBye(outInfo);   //播放语言
            SaveAndShowRecord(outInfo, true);
        }
        #endregion

        /// <summary>
        /// 加载鉴权管理
        /// </summary>
        /// <returns></returns>
        public virtual ICheckValidationManager LoadCheckValidationManager()
        {
            // Resolves the validation manager by its registration name; subclasses may override.
            ICheckValidationManager manager = EnvironmentInfo.Dependency.ResolveType<ICheckValidationManager>("VehicleValidation");
            return manager;
        }

        /// <summary>
        /// 设置界面回调
        /// </summary>
        /// <param name="refreshViewCallBack"></param>
        /// <param name="updateViewCallBack"></param>
        /// <param name="confirmOpenGateCallBack"></param>
        public void SetCallBack(Action<AccountReveiveableViewInfo, bool> refreshViewCallBack, Func<AccountReveiveableViewInfo, bool> updateViewCallBack, Func<AccountReveiveableViewInfo, bool> confirmOpenGateCallBack)
        {
            // Stores the three view callbacks used by RefreshView, AskOpenGate, OpenGateWay and
            // OfflineRecordSave.
            m_refreshViewCallBack = refreshViewCallBack;
            _updateViewCallBack = updateViewCallBack;
            _confirmOpenGateCallBack = confirmOpenGateCallBack;
        }

        /// <summary>
        /// 刷新业务窗口
        /// </summary>
        /// <param name="view">出场记录</param>
        /// <param name="isClear">isClear true 清除待确认信息；false 自动待跳转的继续信息</param>
        /// <returns></returns>
        public void RefreshView(AccountReveiveableViewInfo view, bool isClear)
        {
            // Under trustee, clear requests are ignored and other views go to the notify view.
            // Otherwise the refresh callback handles both.
            if (m_trusteeInfo.TrusteeStatus)
            {
                if (isClear)
                {
                    // Clear requests are ignored under trustee.
                    return;
                }
                if (m_notifyToView != null)
                {
                    // Shows the view.
                    m_notifyToView.ShowAccountReceiveableInfo(view);
                }
            }
            else
            {
                if (m_refreshViewCallBack != null)
                {
                    // Passes the view and the clear flag.
                    m_refreshViewCallBack(view, isClear);
                }
            }
        }

        /// <summary>
        /// 修改黑名单汽车信息时根据数据库中的变化进行动态调整
        /// 当是临时车时候并且更改套餐后应收金额为0则自动按开，否则需要确认开闸
        /// 当是月租车和固定时段停车时则重新获取费用并通知界面
        /// </summary>
        /// <param name="taskID"></param>
        public bool ChangePlate(string taskID, string plate)
        {
            // Re-runs a parked exit under a corrected plate. True means the exit still waits on
            // screen; false means it finished, failed or was refused. An unknown task returns
            // true.
            OutInfo outInfo = ChargeBacklog.Get(taskID);
            if (outInfo != null)
            {
                // An unrecognized plate is not accepted as a correction.
                if (plate == "未识别")
                {
                    return false;
                }
                // The entry set meal goes back to the one AskOpenGate remembered for this lane, or
                // index 54 when none was recorded.
                outInfo.EnterInfo.SetMeal = m_setMealManager.GetByIndex(m_setMealId.TryGetValue(outInfo.ParkingController.ID, out int setMealId) ? setMealId : 54);
                // Logs the correction.
                string msg = string.Format("车牌:{0} 车牌校正...", outInfo.CredentialNO);
                AddBllLogs(outInfo.CredentialNO, msg);
                // Set by re-authentication.
                bool isCheckFailed = false;
                // After a correction, the credential is always a plate.
                outInfo.Credential.Type = EnumCredentialType.车牌;
                // The record's credential type follows.
                outInfo.CredentialType = EnumCredentialType.车牌;
                // The entry plate follows the correction.
                outInfo.EnterInfo.Plate = plate;
                // In 套餐计费 mode the entry takes the exit's credential and set meal; otherwise only
                // the entry credential's number is changed.
                if (outInfo.CompareFailProcessMode == enumCompareFailMode.套餐计费)
                {
                    // Entry takes the exit's credential.
                    outInfo.EnterInfo.Credential = outInfo.Credential;
                    // Entry takes the exit's set meal.
                    outInfo.EnterInfo.SetMeal = outInfo.SetMeal;
                }
                else
                {
                    // Changes only the number.
                    outInfo.EnterInfo.Credential.No = plate;
                }

                // The exit plate follows the correction.
                outInfo.Plate = plate;
                // The exit credential number follows the correction.
                outInfo.CredentialNO = plate;
                // Re-authenticates under the new plate.
                CheckValidationState state = CheckValid(outInfo, out isCheckFailed);
                // A refusal clears the view; CheckValid has closed the buffer flag.
                if (isCheckFailed)
                {
                    // Clears the view.
                    RefreshView(new AccountReveiveableViewInfo() { TaskID = taskID }, true);
                    // Refused.
                    return false;
                }
                // Pass event for the sound checks.
                VehiclePassInfo passInfo = GetVehiclePassInfo(outInfo);
                // A stopping result ends the exit.
                if (MatchSuccessThenSound(state, passInfo, outInfo.EnterInfo))
                {
                    //直接更新数据库中的销账标志
                    m_ucRequestBuffer.ProcessEndingUpdateFlag(true, outInfo.ID.ToString());
                    //鉴权失败直接返回
                    msg = string.Format("车牌:{0} 鉴权失败，大出流程结束，原因:{1}", outInfo.CredentialNO, state.Reason);
                    // Logs why the exit ended.
                    AddBllLogs(outInfo.CredentialNO, msg);
                    // Clears the view.
                    RefreshView(new AccountReveiveableViewInfo() { TaskID = taskID }, true);
                    // Ended.
                    return false;
                }
                //算费事件类型
                outInfo.EventType = passInfo.ParkEventType;
                // A default event type becomes a manual release after correction.
                if (outInfo.EventType == EnumParkEventType.大入出放行)
                {
                    // Marks the manual release.
                    outInfo.EventType = EnumParkEventType.手动受控;
                }

                //未登记匹配到登记记录则换套餐
                if (state.enumReason == EnumCheckValidationReason.允许放行)
                {
                    // A white-listed plate leaves free at once under a synthetic owner with set
                    // meal index 54.
                    CredentialInfo cretInfo = new CredentialInfo();
                    PersonnelInfo person = new PersonnelInfo();
                    // Synthetic owner name.
                    person.Name = "贵宾车";
                    person.ID = 0;
                    person.No = "00000000";
                    List<VirtualSlotInfo> slots = new List<VirtualSlotInfo>();
                    VirtualSlotInfo slotInfo = new VirtualSlotInfo();
                    // Uses set meal index 54.
                    slotInfo.SetMeal = m_setMealManager.GetByIndex(54);
                    // The state follows.
                    state.SetMealResult = slotInfo.SetMeal;
                    slots.Add(slotInfo);
                    person.VirtualSlot = slots;
                    cretInfo.Owner = person;
                    // Exempt release.
                    outInfo.EventType = EnumParkEventType.除外放行;
                    // Attaches the synthetic credential.
                    outInfo.Credential = cretInfo;
                    // Zero bill.
                    GetDefaultBill(outInfo);
                    // Exit set meal follows.
                    outInfo.SetMeal = slotInfo.SetMeal;
                    // Replacement sound for the free exit.
                    outInfo.DisplayAndSoundData.ChangingId = EnumSound.月租车逢出免费;
                    // Opens and saves.
                    AutoOpenGate(outInfo);
                    // Clears the view.
                    RefreshView(new AccountReveiveableViewInfo() { TaskID = taskID }, true);
                    // Finished.
                    return false;
                }
                //套餐发生改变需要重新计算费用
                if (!WhenSetMealNotMatch(state, outInfo, outInfo.EnterInfo) && outInfo.CompareFailProcessMode != enumCompareFailMode.套餐计费 && outInfo.EnterOutType == 2)
                {
                    // Totals are cleared before re-billing. Re-billing happens only for big exits
                    // outside 套餐计费 whose set meal reconciliation did not bill already, and a
                    // broken standard ends the correction.
                    outInfo.AllBenefit = 0;
                    outInfo.AllCharge = 0;
                    outInfo.AccountReceivable = 0;
                    outInfo.AllDerate = 0;
                    // Re-bills.
                    if (CreateBill(outInfo))
                    { return false; }
                }
                //重新计算费用后如果费用不为0则需要进行提示，如果费用为0则自动抬杆
                SendToHDMI(outInfo);
                // The payment resets to the default cash payment.
                outInfo.Bill.Payment = GetDefaultPayMent();
                // View for the corrected exit.
                AccountReveiveableViewInfo view = GetViewInfo(outInfo);
                // Sounds play again.
                outInfo.SoundFlag = false;
                // Something still due and not deducted: replay the charge prompt and keep the view
                // open.
                if ((outInfo.Bill.AccountReceivable > 0) && (0 == outInfo.Bill.ReplaceDeduct))
                {
                    // Logs the replayed prompt.
                    msg = string.Format("车牌:{0} 车牌纠正后，重报收费语音...", outInfo.CredentialNO);
                    AddBllLogs(outInfo.CredentialNO, msg);
                    // Replays the charge prompt.
                    SoundCharge(outInfo);
                    // Keeps the view open.
                    RefreshView(view, false);
                    // Still waiting.
                    return true;
                }
                else
                {
                    // Nothing due: confirm or open depending on configuration.
                    bool isConfirmOpenGate = IsConfirmOpenGate(outInfo);
                    if (isConfirmOpenGate)
                    {
                        // Sounds play again.
                        outInfo.SoundFlag = false;
                        // Plays the entry-selection prompt.
                        Sound(EnumSound.出场选择进场, passInfo);
                        // ReSound replays this prompt.
                        outInfo.DisplayAndSoundData.ChangingId = EnumSound.出场选择进场;
                        // Keeps the view open.
                        RefreshView(view, false);
                        // Still waiting.
                        return true;
                    }
                    else
                    {
                        // Sounds play again.
                        outInfo.SoundFlag = false;
                        // Opens and saves.
                        AutoOpenGate(outInfo);
                        // Clears the view.
                        RefreshView(view, true);
                        // Finished.
                        return false;
                    }
                }
            }
            // Unknown task.
            return true;
        }

        /// <summary>
        /// Appends an identity capture to the exit pictures, separated by ";". Unknown tasks are
        /// ignored.
        /// </summary>
        public void SaveIdentityCapture(string taskID, string imgPath)
        {
            OutInfo outInfo = ChargeBacklog.Get(taskID);
            if (outInfo != null)
            {
                //把抓拍到人员图片补充到现有图片列表中
                outInfo.OutPicture = outInfo.OutPicture + ";" + imgPath;
            }
        }
        /// <summary>
        /// 当类型套餐发生变化后相应处理并重新收费，并返回重新获取的费用
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="setmeal"></param>
        /// <returns></returns>
        public AccountReveiveableViewInfo ChangeSetmeal(string taskID, SetMealInfo setmeal)
        {
            // Applies a chosen set meal to both records and drops the bill's discounts. Big exits
            // outside 套餐计费 are re-billed. Returns the new view, or null when the task is unknown
            // or the standard is broken.
            OutInfo outInfo = ChargeBacklog.Get(taskID);
            if (outInfo != null)
            {
                //入场记录修改入场套餐类型
                outInfo.EnterInfo.SetMeal = setmeal;
                // Exit set meal follows the choice.
                outInfo.SetMeal = setmeal;
                // Discounts are dropped.
                outInfo.Bill.Discounts = new List<Discount>();
                // Only big exits outside 套餐计费 are re-billed.
                if (outInfo.CompareFailProcessMode != enumCompareFailMode.套餐计费 && outInfo.EnterOutType == 2)
                {
                    // Clears totals before re-billing.
                    outInfo.AllBenefit = 0;
                    outInfo.AllCharge = 0;
                    outInfo.AccountReceivable = 0;
                    outInfo.AllDerate = 0;
                    //重新计算费用
                    if (CreateBill(outInfo))
                    { return null; }
                }
                // Logs the change.
                string msg = string.Format("车牌:{0} 套餐发生改变，重新计费后，重新获取AccountReveiveableViewInfo", outInfo.CredentialNO);
                AddBllLogs(outInfo.CredentialNO, msg);
                // Sounds play again.
                outInfo.SoundFlag = false;
                // Replays the charge prompt.
                SoundCharge(outInfo);
                // Pushes the charge view and QR code.
                SendToHDMI(outInfo);
                // Returns the new view.
                return GetViewInfo(outInfo);

            }

            // Unknown task.
            return null;
        }

        /// <summary>
        /// 取消开闸
        /// </summary>
        /// <param name="taskID">交易号</param>
        /// <param name="operatorNo"></param>
        /// <param name="isAutoCancel"></param>
        public void Cancel(string taskID, string operatorNo = "", bool isAutoCancel = false)
        {
            // Removes a parked exit and closes its buffer flag even when nothing is parked. Only a
            // manual cancel while attended sends the 按取消 event.
            OutInfo outInfo = ChargeBacklog.Get(taskID);
            if (outInfo != null)
            {
                // Removes the parked exit.
                ChargeBacklog.Remove(taskID);
                // A given operator number replaces the operator.
                if (!string.IsNullOrEmpty(operatorNo))
                {
                    // Named operator.
                    outInfo.Operator = m_operator.GetOperatorByNO(operatorNo);
                }
                // Manual cancel while attended.
                if (!EnvironmentInfo.UnMannedMode && !isAutoCancel)
                {
                    // Marks the cancel.
                    outInfo.EventType = EnumParkEventType.按取消;
                    m_ucEvent.SendEnterOutEvent(outInfo);   //按取消，目前只在界面确认开闸的情况下按取消才产生，改成在ChargeBacklog中查找OutInfo
                }
            }
            // Always closes the flag.
            m_ucRequestBuffer.ProcessEndingUpdateFlag(true, taskID.ToString());
        }
        /// <summary>
        /// 获取优惠券状态
        /// </summary>
        /// <returns></returns>
        public Discount GetTicketStatus(string taskID, string No, string text)
        {
            // Always returns a Discount; UseCloudDiscount fills it when the task is parked. A
            // negative result sets the failure remark.
            Discount ticket = new Discount();
            // Looks up the parked exit.
            OutInfo outInfo = ChargeBacklog.Get(taskID);
            if (outInfo != null)
            {
                // Builds the query.
                QueryDiscount query = new QueryDiscount();
                query.CredentialNo = outInfo.Bill.EnterInfo.Credential.No;
                query.DiscountNo = No;
                query.Text = text;
                query.EnterRecordId = outInfo.EnterInfo.ID;
                // Queries the center.
                int result = m_discountProxy.UseCloudDiscount(query, ticket);
                // A negative result is a failure.
                if (result < 0)
                {
                    // Sets the failure remark.
                    ticket.Remark = "中心查询返回失败！";
                    return ticket;
                }
            }
            // Returns the discount.
            return ticket;
        }
        /// <summary>
        /// 使用优惠劵
        /// </summary>
        /// <returns></returns>
        public bool UseCoupon(Discount coupon, string taskID, string No, Action<AccountReveiveableViewInfo, bool> refreshViewCallBack)
        {
            // Adds a coupon to a parked exit's bill and recomputes it. A ticket number already on
            // the bill is rejected. The given callback is invoked directly, so it must not be
            // null.
            OutInfo outInfo = ChargeBacklog.Get(taskID);
            if (outInfo != null)
            {
                // Duplicate check by ticket number.
                if (outInfo.Bill.Discounts.FindIndex(x => x.TicketNO == coupon.TicketNO) >= 0)
                {
                    // Tells the operator the ticket is already used.
                    ShowMessage(string.Format("TicketNo:{0} 该优惠券已在账单中，不能重复使用", coupon.TicketNO));
                    return false;
                }
                // The coupon takes the entry credential.
                coupon.Credential = outInfo.Bill.EnterInfo.Credential;
                // Adds the coupon.
                outInfo.Bill.Discounts.Add(coupon);
                // Recomputes the bill.
                outInfo.Bill = m_billManager.UpdateBill(outInfo.Bill);
                //获取账单数据，进行计费播报
                if (CheckChargeStandard(outInfo))
                {
                    // Broken standard.
                    return false;
                }
                // Totals mirror the recomputed bill.
                outInfo.AllBenefit = outInfo.Bill.AllBenefit;
                outInfo.AllCharge = outInfo.Bill.Fees;
                outInfo.AccountReceivable = outInfo.Bill.AllPaid;
                outInfo.AllDerate = outInfo.Bill.Derate;
                // Sounds play again.
                outInfo.SoundFlag = false;
                // Replays the charge prompt.
                SoundCharge(outInfo);
                // View for the updated bill.
                AccountReveiveableViewInfo viewInfo = GetViewInfo(outInfo);
                // Refreshes the view without clearing.
                refreshViewCallBack(viewInfo, false);
                // Pushes the charge view and QR code.
                SendToHDMI(outInfo);
                // Coupon applied.
                return true;
            }
            // Unknown task.
            return false;
        }

        /// <summary>
        /// Replays the last prompt of a parked exit. The entry-selection prompt is replayed
        /// directly, any other through the saved display data, then the charge view and QR code are
        /// resent.
        /// </summary>
        public void ReSound(string taskID)
        {
            OutInfo outInfo = ChargeBacklog.Get(taskID);
            if (outInfo != null)
            {
                if (outInfo.DisplayAndSoundData.ChangingId == EnumSound.出场选择进场)
                {
                    Sound(EnumSound.出场选择进场, GetVehiclePassInfo(outInfo));
                }
                else
                {
                    m_ucDisplayAndSound.ReSound(outInfo.ParkingController, outInfo.DisplayAndSoundData);
                }
                SendToHDMI(outInfo);
            }
        }

        /// <summary>
        /// Pay types supported by the pay type manager.
        /// </summary>
        public List<PayTypeInfo> GetSupportPayTypes()
        {
            return m_payTypeManager.GetSupportPayTypes();
        }

        /// <summary>
        /// All discount policies.
        /// </summary>
        public List<DiscountPolicy> GetDiscountPolicies()
        {
            return m_discountPolicyManager.GetAllPolicy();
        }

        /// <summary>
        /// Temporary set meals ordered by the last character of DefaultName, for example ...A
        /// before ...B. The name must not be empty.
        /// </summary>
        public List<SetMealInfo> GetAllTempSetMeal()
        {
            var allSetMeal = m_setMealManager.GetAll();
            return allSetMeal.FindAll(x => x.SetMealType == EnumSetMealType.常时段).OrderBy(x => x.SetMealType).ThenBy(x => x.DefaultName.Substring(x.DefaultName.Length - 1)).ToList();
        }

        /// <summary>
        /// 收到远程搬运出场事件
        /// </summary>
        /// <param name="Info"></param>
        public void VehicleRequestOutBySoftware(VehiclePassInfo Info)
        {
            // Software-triggered exits always get a fresh serial before entering the normal flow.
            Info.SerialNo = m_EnterOutRecord.GetRecordID();
            VehicleRequestOut(Info);
        }
        /// <summary>
        /// 直接保存记录
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public int SaveServiceOutRec(OutInfo info)
        {
            // Adds the record directly, with no billing, flag or notification; returns the
            // manager's count.
            return m_outInfoManager.Add(info);
        }

        /// <summary>
        /// 远程开闸，生成出场记录
        /// </summary>
        /// <param name="Info"></param>
        /// <param name="controller"></param>
        /// <returns></returns>
        public bool RemoteOperateOut(RemoteControlInfo Info, ParkingController controller)
        {
            // Records a remote gate opening as an unrecognized exit with a zero bill. It is saved
            // directly without a gate command or buffer flag here, and shown. Returns false on any
            // exception.
            try
            {
                OutInfo outInfo = new OutInfo();
                // Fresh record ID.
                outInfo.ID = m_EnterOutRecord.GetRecordID();
                // Empty entry.
                outInfo.EnterInfo = new EnterInfo();
                outInfo.EnterInfo.ID = "";
                outInfo.ParkingController = controller;
                outInfo.Operator = m_operator.GetOperatorByNO(Info.OperatorNO);
                // Uses set meal index 54.
                outInfo.SetMeal = m_setMealManager.GetByIndex(54);
                // Credential for an unrecognized plate.
                CredentialInfo credential = new CredentialInfo
                {
                    No = "未识别",
                    Type = EnumCredentialType.未识别,
                    Plate = "未识别",
                    State = EnumCredentialState.正常,
                    Owner = m_Person.GetTempPersonnel()
                };
                outInfo.Credential = credential;
                outInfo.CredentialNO = "未识别";
                outInfo.CredentialType = EnumCredentialType.未识别;
                outInfo.Plate = "未识别";
                // Operator number from the request.
                outInfo.Operator.OperatorNO = Info.OperatorNO;
                outInfo.OutTime = DateTime.Now;
                // Exit type from the controller.
                outInfo.EnterOutType = (int)controller.EnterOutType;
                outInfo.CredibleDegree = 1000;
                outInfo.Logo = "";
                outInfo.OriginalPlate = "";
                outInfo.PlateColor = 0;
                outInfo.VehicleColor = "";
                outInfo.EventType = EnumParkEventType.三联按钮开闸;
                // Requests a snapshot.
                outInfo.OutPicture = m_parkingControllerProxy.RequestSnap(controller, 2);
                // Zero bill.
                if (outInfo.Bill == null)
                {
                    GetDefaultBill(outInfo);
                }
                outInfo.Remark = "远程开闸";
                outInfo.BoxID = EnvironmentInfo.BoxID;
                outInfo.Flags = new RecordFlags { ExtendFlag = 1, OfflineFlag = 0 };
                outInfo.OriginalPlate = "未识别";
                // Clears the cached device event.
                DeviceBacklogCache.Remove(outInfo.ParkingController.ID);
                VehiclePassInfo passInfo = GetVehiclePassInfo(outInfo);
                // Watermarks the snapshot.
                CommHelper.ProcessPicture(passInfo, outInfo.Operator.OperatorName);
                // Saves the record directly.
                int count = m_outInfoManager.Add(outInfo);
                MonitorInterfaceInfo info = GetMonitorInterfaceInfo(outInfo);
                // Shows the record.
                if (m_notifyToView != null)
                {
                    m_notifyToView.ShowRecordSafety(info);
                }
                // True when at least one row was saved.
                return count > 0;
            }
            catch
            {
                // Any exception returns false.
                return false;
            }
        }

        #region 车牌解锁
        /// <summary>
        /// 解锁车牌
        /// </summary>
        /// <param name="info"></param>
        public bool UnLock(string taskID, PlateLockInfo info)
        {

            // Runs the unlock follow-up first, which may open the gate. The center is then
            // notified with type 1 before the lock is released.
            AppUnLockSuccess(taskID);
            // Status 2 marks the unlock.
            info.Status = 2;
            info.Message = "盒子解锁车牌";
            // Owner number from the stored lock.
            info.PersonNo = m_plateLockManager.GetPlateLockInfo(info).PersonNo;
            //先通知中心

            NotifyLockCarOut notify = new NotifyLockCarOut();
            notify.PersonNo = info.PersonNo;
            notify.Plate = info.Plate;
            notify.Time = DateTimeHelper.CurrentTime;
            notify.OperatorNo = EnvironmentInfo.Dependency.ResolveType<OperatorManage.OperatorManage>().CurrentOperator.OperatorNO;
            notify.DeviceId = info.DeviceId;
            // Type 1 is the unlock notification.
            notify.NotifyType = 1;
            // Notifies the center.
            m_syncProxy.NotifyLockCarOut(notify);
            // Releases the lock.
            return m_plateLockManager.UnPlateLock(info);
        }
        /// <summary>
        /// 用APP解锁成功后对相应资源处理 具体是走auto还是confirm 
        /// 重新算费
        /// </summary>
        /// <param name="taskID"></param>
        public void AppUnLockSuccess(string taskID)
        {
            // Clears the lock on a parked exit and re-checks the bill; a paid bill is written back
            // onto the record. Confirm mode then prompts for any amount due, while other exits
            // follow the unattended rules.
            OutInfo outInfo = ChargeBacklog.Get(taskID);
            if (outInfo != null)
            {
                // Clears the lock.
                outInfo.IsLock = false;
                // Sounds play again.
                outInfo.SoundFlag = false;
                // Re-checks the bill.
                ReChargeWhenColudWaitPay(taskID, false);
                // Confirm mode: prompt when something is due.
                if (IsConfirmOpenGate(outInfo))
                {
                    if (outInfo.Bill.AccountReceivable > 0)
                    {
                        // Plays the charge prompt.
                        SoundCharge(outInfo);
                        // Pushes the charge view and QR code.
                        SendToHDMI(outInfo);
                    }
                }
                else
                {
                    // View for the unlocked exit.
                    AccountReveiveableViewInfo viewInfo = GetViewInfo(outInfo);
                    //解锁成功后使用无人值守相关配置进行处理
                    if (!UnMannedTips(outInfo))
                    {
                        // Nothing due: open and clear the view.
                        AutoOpenGate(outInfo);
                        // Clears the view.
                        RefreshView(viewInfo, true);
                    }
                    else
                    {
                        // Still unpaid: without cloud waiting the view is cleared; with it, the
                        // view stays open with confirm disabled.
                        if (!EnvironmentInfo.WaitCloudPayFlag)
                        {
                            // Clears the view.
                            RefreshView(viewInfo, true);
                        }
                        else
                        {
                            // Confirm disabled while waiting.
                            viewInfo.EnableConfirmBtn = false;
                            // Keeps the view open.
                            RefreshView(viewInfo, false);
                        }

                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// 取消云支付等待
        /// </summary>
        /// <param name="taskId"></param>
        public void CloudPayCancel(string taskId)
        {
            // Ends a cloud-pay wait. Confirm-mode exits stay parked and hear the charge prompt
            // again; other exits are cancelled and their view cleared.
            OutInfo outInfo = ChargeBacklog.Get(taskId);
            if (outInfo != null)
            {
                // Sounds play again.
                outInfo.SoundFlag = false;
                // Confirm mode keeps the exit parked.
                if (IsConfirmOpenGate(outInfo))
                {
                    if (outInfo.Bill.AccountReceivable > 0)
                    {
                        // Replays the charge prompt.
                        SoundCharge(outInfo);   //播放语言
                    }
                }
                else
                {
                    // Cancels the exit.
                    Cancel(taskId);
                    // Clears the view.
                    RefreshView(new AccountReveiveableViewInfo() { TaskID = taskId }, true);
                }
            }
        }
        /// <summary>
        /// 全减免
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="pay"></param>
        /// <param name="freeReason"></param>
        /// <param name="bolCenterOpenGate"></param>
        /// <param name="operatorNo"></param>
        public void Free(string taskId, PayMent pay, string freeReason, bool bolCenterOpenGate = false, string operatorNo = "")
        {
            // Frees a parked exit. What was due moves into the free money and the exit's
            // receivable drops by it, floored at zero; then the gate opens.
            var outInfo = ChargeBacklog.Get(taskId);
            if (outInfo == null)
            {
                return;
            }
            //更改全减免金额
            outInfo.AccountReceivable = outInfo.AccountReceivable - outInfo.Bill.AccountReceivable;
            // Floors the result at zero. For example, 20 minus 15 leaves 5.
            if (outInfo.AccountReceivable < 0)
            {
                // Floored at zero.
                outInfo.AccountReceivable = 0;
            }
            // Adds the freed amount to the exit's free money.
            outInfo.AllFreeMoney += outInfo.Bill.AccountReceivable;
            // Nothing is actually paid.
            pay.ActualPaid = 0;
            // Attaches the payment.
            outInfo.Bill.Payment = pay;
            // FreeMoney is taken before the receivable is zeroed on the next line.
            outInfo.Bill.FreeMoney = outInfo.Bill.AccountReceivable;
            // Nothing left to pay.
            outInfo.Bill.AccountReceivable = 0;
            // Marks the bill as fully free.
            outInfo.Bill.ChargeType = EnumParkChargeType.全部免费;
            // Sounds play again.
            outInfo.SoundFlag = false;
            // The reason becomes the remark.
            outInfo.Remark = freeReason;
            // Center-freed exits are marked as trustee actions.
            if (bolCenterOpenGate)
            {
                // Marks the trustee action.
                outInfo.Flags.TrusteeFlag = 1;
                outInfo.Bill.IsTrustee = true;
                if (string.IsNullOrEmpty(operatorNo))
                {
                    // Current operator.
                    outInfo.Operator = m_operator.CurrentOperator;
                }
                else
                {
                    // Named operator.
                    outInfo.Operator = m_operator.GetOperatorByNO(operatorNo);
                }
            }
            else
            {
                // Current operator.
                outInfo.Operator = m_operator.CurrentOperator;
            }
            // The cashier is the final operator.
            outInfo.Bill.Payment.Cashier = outInfo.Operator;
            // Opens and saves before removing from the backlog.
            AutoOpenGate(outInfo);
            ChargeBacklog.Remove(taskId);
        }

        /// <summary>
        /// Opens an exit free with a zero bill. A 绿灯放行 compare failure gets a zero-stay entry with
        /// a fresh ID at the exit time.
        /// </summary>
        public void Free(OutInfo outInfo)
        {
            GetDefaultBill(outInfo);

            if (outInfo.CompareFailProcessMode == enumCompareFailMode.绿灯放行)
            {
                // Entry timed at the exit.
                outInfo.EnterInfo.EnterTime = outInfo.OutTime;
                // Entry device is the exit device.
                outInfo.EnterInfo.ParkingController = outInfo.ParkingController;
                // Fresh entry ID.
                outInfo.EnterInfo.ID = m_EnterOutRecord.GetRecordID();
                // The bill points at the new entry.
                outInfo.Bill.EnterInfo = outInfo.EnterInfo;
            }
            // No benefit.
            outInfo.Bill.Benefit = 0;
            // Nothing to pay.
            outInfo.Bill.AccountReceivable = 0;
            //App交易类型为全部免费
            outInfo.Bill.ChargeType = EnumParkChargeType.全部免费;
            // Opens and saves.
            AutoOpenGate(outInfo);
        }
        /// <summary>
        /// 固定收费。输入固定收费金额后开闸，同时产生应收账单
        /// </summary>
        /// <param name="outInfo"></param>
        /// <returns></returns>
        public void FixCharge(OutInfo outInfo)
        {
            // Charges the fixed compare-fail amount, stored in cents. For example, 1500 becomes
            // 15.00 as fees and as receivable. The exit gets a zero-stay entry and goes to the
            // confirm screen.
            GetDefaultBill(outInfo);
            // Entry timed at the exit.
            outInfo.EnterInfo.EnterTime = outInfo.OutTime;
            // Entry device is the exit device.
            outInfo.EnterInfo.ParkingController = outInfo.ParkingController;
            // Entry takes the exit's set meal.
            outInfo.EnterInfo.SetMeal = outInfo.SetMeal;
            // Fresh entry ID.
            outInfo.EnterInfo.ID = m_EnterOutRecord.GetRecordID();
            // The bill points at the new entry.
            outInfo.Bill.EnterInfo = outInfo.EnterInfo;
            // Fixed amount converted from cents.
            outInfo.Bill.AccountReceivable = (decimal)(outInfo.CompareFailProcessCharge) / 100;
            outInfo.Bill.Fees = (decimal)(outInfo.CompareFailProcessCharge) / 100;
            outInfo.AllBenefit = 0;
            outInfo.AllCharge = outInfo.Bill.Fees;
            outInfo.AllDerate = 0;
            outInfo.AccountReceivable = outInfo.Bill.Fees;
            // Marks a fixed-price release.
            outInfo.EventType = EnumParkEventType.固定价格放行;
            outInfo.Bill.ChargeType = EnumParkChargeType.固定价格;
            // Not a default bill, so SaveAndShowRecord saves it even for monthly set meals.
            outInfo.Bill.IsDefaultBill = false;
            outInfo.Bill.ChargeDetails = "固定收费";
            // Shows the confirm screen.
            AskOpenGate(outInfo);
        }


        /// <summary>
        /// Appends a voucher picture path to the parked bill, separated by ";".
        /// </summary>
        public void UpdateImagePath(string taskID, string path)
        {
            OutInfo outInfo = ChargeBacklog.Get(taskID);
            if (outInfo == null)
            {
                return;
            }
            outInfo.Bill.VoucherPicPath += ";" + path;
        }

        /// <summary>
        /// Appends an ID picture path to the parked exit pictures, separated by ";".
        /// </summary>
        public void AddIdImagePath(string taskId, string path)
        {
            OutInfo outInfo = ChargeBacklog.Get(taskId);
            if (outInfo == null)
            {
                return;
            }
            outInfo.OutPicture += ";" + path;
        }
        /// <summary>
        /// 原扫码支付保留备份
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public bool FacePayRequest(FacePayRequest request)
        {
            // Result 0 is success; the center's order number and pay type are copied onto the
            // request.
            var reply = m_syncProxy.FacePayRequest(request);
            if (reply != null && reply.Result == 0)
            {
                request.OrderNo = reply.OrderNo;
                request.PayType = reply.payTypeId;
                return true;
            }
            return false;
        }
        /// <summary>
        /// 扫码支付处理入口，仅查询待确认记录
        /// </summary>
        /// <param name="taskid"></param>
        /// <param name="prkPayCode"></param>
        public void FacePayProcess(string taskid, string prkPayCode)
        {
            ChargeBacklog.Get(taskid);
        }
        /// <summary>
        /// 当面付处理扫码支付
        /// </summary>
        /// <param name="outinfo"></param>
        /// <param name="fpr"></param>
        public void FacePayProcess(OutInfo outinfo, FacePayRequest fpr, string strTaskID)
        {

            // A successful face payment records the pay type from the reply (ID 2 named 微信, any
            // other 支付宝), reclassifies and saves the bill. It neither opens the gate nor saves the
            // exit record here. A failure replays the charge prompt and QR code.
            if (outinfo != null)
            {
                // Sends the payment request.
                FacePayReply reply = m_syncProxy.FacePayRequest(fpr);
                if (reply != null && reply.Result == 0)
                {
                    // Logs the successful payment.
                    LorlaDex.Entities.Utility.EnvironmentInfo.Log.WriteWarnLog("当面付成功，开始保存订单，车牌:" + fpr.CarNO + " payTypeID:" + (int)reply.payTypeId);
                    // Pay type from the reply.
                    PayTypeInfo payInfo = new PayTypeInfo();
                    payInfo.ID = (int)reply.payTypeId;
                    payInfo.Description = "YZF";
                    payInfo.Name = payInfo.ID == 2 ? "微信" : "支付宝";
                    payInfo.WitholdFlag = false;
                    // Attaches the pay type.
                    outinfo.Bill.Payment.PayType = payInfo;
                    //扫码交易方式为自定义时，强制重新判定交易方式，否则交易方式与付费方式一致
                    GetChargeType(outinfo.Bill);
                    //重新赋值下账单信息
                    outinfo.Bill.CredentialNo = outinfo.CredentialNO;
                    // The bill takes the record's credential type.
                    outinfo.Bill.CredentialType = outinfo.CredentialType;
                    // Marks the bill as saved here.
                    outinfo.Bill.Remark += ";盒子保存";
                    //当面付账单直接入库
                    m_billManager.SaveBill(outinfo.Bill);
                    // Logs the saved bill.
                    LorlaDex.Entities.Utility.EnvironmentInfo.Log.WriteWarnLog("当面付，账单保存成功。");
                }
                else
                {
                    // Logs the failure with the reply details.
                    string msg = string.Format("车牌:{0} 当面付失败,重新触发扫码，原因描述:{1};订单编号：{2};支付时间：{3}", outinfo.CredentialNO, reply?.Msg, reply?.OrderNo, reply?.PayTime);
                    AddBllLogs(outinfo.CredentialNO, msg);
                    // Replays the charge prompt.
                    SoundCharge(outinfo); //播放语言
                    // Resends the charge view and QR code.
                    SendToHDMI(outinfo);
                }
            }
            else
            {
                // No parked exit was found.
                string msg = string.Format("出场记录为null，出场ID：{0}；付款码：{1}", strTaskID, fpr.AuthCode);
                AddBllLogs(fpr.CarNO, msg);
            }


        }
        /// <summary>
        /// 刷新找零二维码数据
        /// </summary>
        /// <param name="outInfo"></param>
        /// <param name="req"></param>
        /// <returns></returns>
        public ChangeQrcodeResponse ChangeQrcodeProcess(OutInfo outInfo, ChangeQrcodeRequest req)
        {
            // Result 0 returns the change-QR response; every other case returns null.
            if (outInfo != null)
            {
                // Requests the change QR code.
                var response = m_syncProxy.ChangeQrcodeRequest(req);
                if (response.result == 0)
                {
                    // Logs the order number and QR data.
                    LorlaDex.Entities.Utility.EnvironmentInfo.Log.WriteWarnLog("请求找零二维码成功，订单号:" + response.orderNo + "；二维码信息：" + response.oddUrl);
                    return response;
                }
            }
            // Failure or no exit.
            return null;

        }
        /// <summary>
        /// 下载路内车场打印助手信息
        /// </summary>
        /// <param name="outInfo"></param>
        /// <param name="parkPrintInfo"></param>
        /// <returns></returns>
        public void DownLoadParkPrintInfo(OutInfo outInfo, BoxPrinterInfo parkPrintInfo)
        {
            // Logs the print data as JSON, then sends it to the exit's controller.
            var msg = string.Format("BoxPrinterInfo={0}", JsonHelper.Encode(parkPrintInfo));
            AddBllLogs(outInfo.CredentialNO, msg);
            m_parkingControllerProxy.DownLoadParkPrintInfo(outInfo.ParkingController, parkPrintInfo);
        }

        /// <summary>
        /// 当APP获取到二维码图片时候取消下发开闸指令
        /// </summary>
        /// <param name="taskId"></param>
        public void IsCancelSendOpenGateCmd(string taskId)
        {
            // Makes AutoOpenGate skip the gate command for this parked exit while still saving it.
            OutInfo outInfo = ChargeBacklog.Get(taskId);
            if (outInfo == null)
            {
                return;
            }
            outInfo.IsNeedSendOpenGateCmd = false;
        }

        #region 一单一密
        /// <summary>
        /// 修改车牌一单一密内容
        /// </summary>
        /// <param name="carNoInfo"></param>
        /// <returns></returns>
        public bool UpdateCarNoInfo(CarNoInfo carNoInfo)
        {
            // Passes the update to the center.
            return m_syncProxy.UpdateCarNoInfo(carNoInfo);
        }
        /// <summary>
        /// 获取路内车牌一单一密服务器中心更新的数据
        /// </summary>
        /// <returns></returns>
        public CarNoInfo GetCarNoInfo(string strPlate)
        {
            // Fetches the plate's data from the center.
            return m_syncProxy.GetCarNoInfo(strPlate);
        }

        #endregion
    }
}
