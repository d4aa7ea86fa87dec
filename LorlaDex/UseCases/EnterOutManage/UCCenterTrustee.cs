/*
 * Runs a lane in trustee (unattended) mode and routes each bill view either to the center or to
 * the cloud-payment waiter. ShowAccountReceiveableInfo sends an open-gate request through
 * UCTrustee at once, unless the view is an exit that still owes money and cloud-pay waiting is
 * enabled; in that case StartWaitPay hands the view to UCWaitingForCloudPay. The constructor
 * resolves the collaborators and reads the passage rules. It also wires the waiter's delegates and
 * events, so the waiter can poll IsHaveCar and IsCloudSuccess and report success or timeout back
 * to handlers that send OutOpen. Fuzzy-match views go to ShowPictureWall, which searches enter
 * records and then either bills a fixed charge or reports a failed validation.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Timers;
using LorlaDex.Entities.CredentialManage;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.EnterOutManage.Trustee;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.Task;
using LorlaDex.Entities.Utility;
using LorlaDex.UseCases.Maintainance;
using LorlaDex.UseCases.OperatorManage;
using Timer = System.Timers.Timer;

namespace LorlaDex.UseCases.EnterOutManage
{
    public class UCCenterTrustee : INotifyMsg
    {
        #region 成员变量

        private UCTrustee m_ucTrustee;

        private UCPictureWall m_ucPictureWall;

        private UCEnterOutRecord m_EnterOutRecord;

        private INotifyWhenTrustee m_notify;

        private IParkingControllerProxy m_prkProxy;

        private IPayTypeManager m_payTypeManager;

        private UCRequestBuffer m_ucRequestBuffer;

        private UCWaitingForCloudPay m_ucWaitingForCloudPay;

        /// <summary>
        /// Replaced with a fresh device-state snapshot on every IsHaveCar call.
        /// </summary>
        private List<ParkingController> m_lstDevice;

        private UCDeviceStatus m_ucDeviceStatus;
        //临时存放支付成功的view
        private AccountReveiveableViewInfo m_viewInfo;
        // 记录业务规则
        private PassageRulesInfo m_ruleInfo;
        //临时存储账单信息
        private AbsBillManage m_billManager;

        /// <summary>
        /// Resolved on the first ShowPictureWall call rather than in the constructor.
        /// </summary>
        private UCRequestOut m_ucRequestOut;

        private IPassageRules m_passageRules;
        #endregion
        #region 构造函数
        public UCCenterTrustee(INotifyWhenTrustee notify, IParkingControllerProxy prkProxy,IPayTypeManager payTypeManager, IPassageRules passageRules)
        {
            // The use-case collaborators come from the shared dependency container; only the
            // notifier, proxy, pay-type manager and rules are passed in.
            m_ucTrustee = EnvironmentInfo.Dependency.ResolveType<UCTrustee>();
            m_ucPictureWall = EnvironmentInfo.Dependency.ResolveType<UCPictureWall>();
            m_ucRequestBuffer = EnvironmentInfo.Dependency.ResolveType<UCRequestBuffer>();
            m_ucWaitingForCloudPay = EnvironmentInfo.Dependency.ResolveType<UCWaitingForCloudPay>();
            m_ucDeviceStatus = EnvironmentInfo.Dependency.ResolveType<UCDeviceStatus>();
            m_billManager = EnvironmentInfo.Dependency.ResolveType<AbsBillManage>();
            m_EnterOutRecord = EnvironmentInfo.Dependency.ResolveType<UCEnterOutRecord>();

            m_notify = notify;
            m_prkProxy = prkProxy;
            m_payTypeManager = payTypeManager;
            m_passageRules = passageRules;
            m_ruleInfo = m_passageRules.GetPassageRules();
            // Wiring must be done before any StartWaitPay call, because the waiter reaches
            // IsHaveCar and IsCloudSuccess only through these delegates.
            InitWaitPay();
        }
        #endregion
        #region 外部方法

        private void InitWaitPay()
        {
            m_ucWaitingForCloudPay.FuncIsHaveACar = IsHaveCar;
            m_ucWaitingForCloudPay.FuncJudgeCloudPay = IsCloudSuccess;
            m_ucWaitingForCloudPay.OnSetView += m_ucWaitingForCloudPay_OnSetView;
            m_ucWaitingForCloudPay.OnCloudPaySuccess += m_ucWaitingForCloudPay_OnCloudPaySuccess;
            m_ucWaitingForCloudPay.OnCancelCloudPay += m_ucWaitingForCloudPay_OnCancelCloudPay;
            m_ucWaitingForCloudPay.OnShowWaitCloudPayMsg += m_ucWaitingForCloudPay_OnShowWaitCloudPayMsg;
        }
        
        /// <summary>
        /// Only a positive amount receivable starts a wait; zero or a negative amount returns
        /// without touching m_viewInfo or the waiter.
        /// </summary>
        public void StartWaitPay(AccountReveiveableViewInfo viewInfo)
        {
            if (viewInfo.AccountReceivable > 0)
            {
                m_viewInfo = viewInfo;
                m_ucWaitingForCloudPay.InitWaitPayThread(m_viewInfo);
                m_ucWaitingForCloudPay.Start();
            }
        }
        private void m_ucWaitingForCloudPay_OnShowWaitCloudPayMsg(string msg)
        {
            EnvironmentInfo.Log.WriteDebugLog("托管状态:" + msg);
        }
        /// <summary>
        /// Only logs the plate; a null view is ignored.
        /// </summary>
        private void m_ucWaitingForCloudPay_OnSetView(AccountReveiveableViewInfo viewInfo)
        {
            if (viewInfo != null)
            {
                EnvironmentInfo.Log.WriteWarnLog(string.Format("车牌:{0} 托管状态:支付成功",viewInfo.Plate));
            }
        }
        //线程超时没有收到支付成功的回执，则主动发送开闸给中心
        private void m_ucWaitingForCloudPay_OnCancelCloudPay(AccountReveiveableViewInfo viewInfo)
        {
            // Sends the same OutOpen request as the success handler, stamped with this box's ID as
            // TrusteeNo; a null view sends nothing.
            if (viewInfo != null)
            {
                TrusteeBussinessInfo tInfo = new TrusteeBussinessInfo();
                tInfo.BussinessType = "OutOpen";
                tInfo.TrusteeNo = EnvironmentInfo.BoxID.ToString();
                tInfo.Data = viewInfo;
                EnvironmentInfo.Log.WriteWarnLog(string.Format("车牌:{0} 托管状态:云支付等待超时，向中心请求确认开闸",viewInfo.Plate));

                m_ucTrustee.RequestTrusteeBussiness(tInfo);
            }
        }
        //只要收到支付成功的回执，则主动发送开闸给中心
        private void m_ucWaitingForCloudPay_OnCloudPaySuccess(AccountReveiveableViewInfo viewInfo)
        {
            // Apart from the log text, this request is identical to the one the timeout handler
            // sends.
            if (viewInfo != null)
            {
                TrusteeBussinessInfo tInfo = new TrusteeBussinessInfo();
                tInfo.BussinessType = "OutOpen";
                tInfo.TrusteeNo = EnvironmentInfo.BoxID.ToString();
                tInfo.Data = viewInfo;
                EnvironmentInfo.Log.WriteWarnLog(string.Format("车牌:{0} 托管状态:云支付成功后，向中心请求确认开闸",viewInfo.Plate));

                m_ucTrustee.RequestTrusteeBussiness(tInfo);
            }
        }
        //判断车辆是否还在线圈
        private bool IsHaveCar(bool enterFlag, AccountReveiveableViewInfo viewInfo)
        {
            // Every call reads the current buffered device states, so the answer reflects the
            // latest sensor report.
            m_lstDevice = m_ucDeviceStatus.GetBufferMemoryState();
            ParkingController controller;
            // enterFlag picks the controller to check: the view's EnterDevice for entries, its
            // OutDevice for exits.
            if (enterFlag)
            {
                controller = m_lstDevice.Find(x => x.ID == viewInfo.EnterDevice.ID);
            }
            else
            {
                controller = m_lstDevice.Find(x => x.ID == viewInfo.OutDevice.ID);
            }
            
            if (controller == null)
            {
                return false;
            }
            else
            {
                if (controller.SubDeviceInfos == null)
                {
                    return false;
                }
                else
                {
                    // Only the first sub-device whose runtime type is exactly Sense is checked, so
                    // a subclass would not match. The car counts as present only at LowLevelSense;
                    // a missing controller, a null sub-device list or no sensor all answer false.
                    Sense sense = controller.SubDeviceInfos.Find(x => x.GetType() == typeof (Sense)) as Sense;
                    if (sense != null)
                    {
                        if (sense.SenseState == EnumSenseState.LowLevelSense)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }

            }

        }
        //判断云账单是否支付成功
        private AccountReveiveableViewInfo IsCloudSuccess(AccountReveiveableViewInfo viewInfo)
        {
            // The pending exit is looked up in ChargeBacklog by the view's TaskID, which
            // ShowPictureWall fills; no entry returns null, so the waiter keeps waiting.
            OutInfo outInfo = ChargeBacklog.Get(viewInfo.TaskID);
            if (outInfo != null)
            {
                // The cloud trace is tried first and the local trace only when it returns false.
                // In both branches a receivable other than 0 falls through to null; for example, a
                // successful trace that leaves 5 owing returns null. The cloud branch uses the
                // stored bill as is, while the local branch uses the bill returned by UpdateBill.
                if (m_billManager.TraceCloudBill(outInfo.Bill))
                {
                    Bill bill = outInfo.Bill;
                    if (bill.AccountReceivable == 0)
                    {
                        EnvironmentInfo.Log.WriteWarnLog(string.Format("车牌:{0} 反查云账单成功",bill.CredentialNo));
                        return WaitCloudPaySuccessView(viewInfo.IsLock,outInfo,bill);
                    }
                }
                else if (m_billManager.TraceLocalBill(outInfo.Bill))
                {
                    Bill bill = m_billManager.UpdateBill(outInfo.Bill);

                    if (bill.AccountReceivable == 0)
                    {
                        EnvironmentInfo.Log.WriteWarnLog(string.Format("车牌:{0} 获取本地账单成功",bill.CredentialNo));
                        return WaitCloudPaySuccessView(viewInfo.IsLock, outInfo, bill); 
                    }
                }

            }

            return null;

        }

        private AccountReveiveableViewInfo WaitCloudPaySuccessView(bool isLock, OutInfo outInfo, Bill bill)
        {

            // The payment is recorded under the pay type with ID 13; if the supported list lacks
            // it, Find returns null and PayType stays null.
            List<PayTypeInfo> lstPayType = GetSupportPayTypes();
            PayTypeInfo payTypeInfo = lstPayType.Find(x => x.ID == 13);

            // ActualPaid is the bill's full Fees, and the cashier is whoever the operator manager
            // currently holds.
            PayMent payMent = new PayMent
            {
                PayTime = DateTimeHelper.CurrentTime,
                ActualPaid = bill.Fees,
                PayType = payTypeInfo,
                Cashier = EnvironmentInfo.Dependency.ResolveType<OperatorManage.OperatorManage>().CurrentOperator,
            };
            //计费信息
            bill.Payment = payMent;
            outInfo.Bill = bill;
            outInfo.AllBenefit = bill.AllBenefit;
            outInfo.AllCharge = bill.Fees;
            // The out record's receivable takes bill.AllPaid, not bill.AccountReceivable, which
            // the caller has already checked is 0.
            outInfo.AccountReceivable = bill.AllPaid;
            outInfo.AllDerate = bill.Derate;
            outInfo.AllFreeMoney = bill.AllFreeMoney;
            return GetViewInfo(outInfo, isLock);
        }
        /// <summary>
        /// Flattens an out record into a bill view, so EnterInfo and Bill must be non-null or these
        /// reads throw. EnterFlag is always false, so these views are treated as exits. TaskID
        /// carries the out record ID, which IsCloudSuccess later uses as the ChargeBacklog key.
        /// </summary>
        private static AccountReveiveableViewInfo GetViewInfo(OutInfo outRecord, bool bolIsLock)
        {
            AccountReveiveableViewInfo info = new AccountReveiveableViewInfo
            {
                CredentialNo = outRecord.CredentialNO,
                CredentialType = outRecord.CredentialType,
                Plate = outRecord.Plate,
                EnterTime = outRecord.EnterInfo.EnterTime,
                FeesTime = outRecord.Bill.FeesTime,
                SetMeal = outRecord.EnterInfo.SetMeal,
                Fees = outRecord.Bill.Fees,
                Benefit = outRecord.Bill.Benefit,
                AccountReceivable = outRecord.Bill.AccountReceivable,//应收金额
                Paid = outRecord.Bill.Paid,
                StayTimes = DateTimeHelper.GetStayTimes(outRecord.EnterInfo.EnterTime, outRecord.OutTime),
                TaskID = outRecord.ID,
                EnterPicture = CommHelper.GetEnterPicPath(outRecord.EnterInfo.EnterPicturePath),
                IsLock = bolIsLock,
                EnterFlag = false,
                Discounts = outRecord.Bill.Discounts,
                EnterDevice = outRecord.EnterInfo.ParkingController,
                OutDevice = outRecord.ParkingController,
                EnterRecordId = outRecord.EnterInfo.ID
            };
            return info;
        }

        /// <summary>
        /// 获取所有支持的支付方式
        /// </summary>
        /// <returns></returns>
        public List<PayTypeInfo> GetSupportPayTypes()
        {
            return m_payTypeManager.GetSupportPayTypes();
        }
        /// <summary>
        /// 托管状态下显示提示信息
        /// </summary>
        /// <param name="enumMsgType"></param>
        /// <param name="msg"></param>
        public void ShowMsg(EnumMsgType enumMsgType, string msg)
        {
            m_notify.ShowMsgWhenTrustee(enumMsgType, msg);
        }

        /// <summary>
        /// Sends the center a request of business type "3" whose payload is a SendMessage with
        /// error code 1, rather than a bill view.
        /// </summary>
        public void NotifyOpenGateFailure()
        {
            SendMessage msg = new SendMessage();
            msg.ErrorCode = 1;
            msg.Message = "开闸失败";
            TrusteeBussinessInfo tInfo = new TrusteeBussinessInfo();
            tInfo.BussinessType = "3";
            tInfo.TrusteeNo = EnvironmentInfo.BoxID.ToString();
            tInfo.Data = msg;
            m_ucTrustee.RequestTrusteeBussiness(tInfo);
        }
        /// <summary>
        /// 托管状态下显示车辆信息
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="vehicle"></param>
        public void ShowPlate(string ip, Vehicle vehicle)
        {
            m_notify.ShowPlateWhenTrustee(ip, vehicle);
        }

        /// <summary>
        /// 托管状态下显示账单信息
        /// </summary>
        /// <param name="viewInfo"></param>
        public void ShowAccountReceiveableInfo(AccountReveiveableViewInfo viewInfo)
        {
            // The buffer entry for this task is flagged before any branching, so the fuzzy-match
            // and waiting paths update it too.
            m_ucRequestBuffer.ProcessEndingUpdateFlag(true, viewInfo.TaskID);
            if (viewInfo.IsFuzzyMatch)//进入模糊匹配状态，中心未找到匹配记录并返回模糊记录标识，需要工作人员选择进入记录，并进行补单收费
            {
                ShowPictureWall(viewInfo.OutInfo);
            }
            else
            {
                // Status is reset to 0 before the view is either sent or handed to the waiter.
                viewInfo.Status = 0;
                m_viewInfo = viewInfo;

                TrusteeBussinessInfo tInfo = new TrusteeBussinessInfo();
                // Entries always request EnterOpen at once. Exits request OutOpen unless waiting
                // is enabled and money is owed: AccountReceivable 5 with WaitCloudPayFlag set
                // starts the waiter, while 0 sends OutOpen immediately.
                if (viewInfo.EnterFlag)
                {
                    tInfo.BussinessType = "EnterOpen";
                }
                else
                {
                    tInfo.BussinessType = "OutOpen";

                    if (EnvironmentInfo.WaitCloudPayFlag)
                    {
                        //启用了等待云支付
                        if (viewInfo.AccountReceivable > 0)
                        {
                            EnvironmentInfo.Log.WriteWarnLog(string.Format("车牌:{0} 托管状态:启用支付线程，等待支付...",viewInfo.Plate));
                            StartWaitPay(viewInfo);
                            // After this return, the center hears about this exit only later, from
                            // the waiter's success or timeout handler.
                            return;
                        }
                    }
                }
                tInfo.TrusteeNo = EnvironmentInfo.BoxID.ToString();
                tInfo.Data = viewInfo;
                EnvironmentInfo.Log.WriteWarnLog(string.Format("车牌:{0} 托管状态:向中心请求确认开闸",viewInfo.Plate));

                m_ucTrustee.RequestTrusteeBussiness(tInfo);
            }
        }

        /// <summary>
        /// 托管状态下进出场监控抓拍照片
        /// </summary>
        public void ShowRecordSafety(MonitorInterfaceInfo interfaceInfo)
        {
            m_notify.ShowRecordSafetyWhenTrustee(interfaceInfo);
        }
        public void ShowPictureWall(OutInfo outEnterInfo)
        {
            if (m_ucRequestOut == null)
            {
                m_ucRequestOut = EnvironmentInfo.Dependency.ResolveType<UCRequestOut>();
            }
            // EnterOutType 2 maps to search type 1, and any other value maps to 3.
            int iEnterType = outEnterInfo.EnterOutType == 2 ? 1 : 3;
            // Caching the out record under its ID lets IsCloudSuccess find it later, because
            // GetViewInfo copies that ID into TaskID.
            ChargeBacklog.Set(outEnterInfo.ID, outEnterInfo);
            FuzzyEnterRecord fuzzyRecord = new FuzzyEnterRecord();
            fuzzyRecord.OutRecordId = outEnterInfo.ID;
            fuzzyRecord.EnterRecordId = "0";
            fuzzyRecord.DeviceId = outEnterInfo.ParkingController.ID.ToString();
            fuzzyRecord.Plate = outEnterInfo.Plate;
            fuzzyRecord.LstEnterRecord = new List<EnterInfo>();
            // Each later match mode runs only if every earlier one returned nothing, so the list
            // holds the results of the first mode that matched.
            fuzzyRecord.LstEnterRecord.AddRange(m_ucPictureWall.GetFuzzyRecord(outEnterInfo.Plate, iEnterType, (int)enumMatchMode.FullMatch, outEnterInfo.OutTime));
            if (fuzzyRecord.LstEnterRecord.Count <= 0)
            {
                fuzzyRecord.LstEnterRecord.AddRange(m_ucPictureWall.GetFuzzyRecord(outEnterInfo.Plate, iEnterType, (int)enumMatchMode.ThreeMatch, outEnterInfo.OutTime));
            }
            if (fuzzyRecord.LstEnterRecord.Count <= 0)
            {
                fuzzyRecord.LstEnterRecord.AddRange(m_ucPictureWall.GetFuzzyRecord(outEnterInfo.Plate, iEnterType, (int)enumMatchMode.TwoMatch, outEnterInfo.OutTime));
            }
            if (fuzzyRecord.LstEnterRecord.Count <= 0)
            {
                fuzzyRecord.LstEnterRecord.AddRange(m_ucPictureWall.GetFuzzyRecord(outEnterInfo.Plate, iEnterType, (int)enumMatchMode.NoMatching, outEnterInfo.OutTime));
            }
            // The fixed-charge fallback applies only when even NoMatching found nothing and cloud
            // seat is disabled. With cloud seat enabled, an empty list goes to the else branch
            // instead.
            if (fuzzyRecord.LstEnterRecord.Count == 0&&!EnvironmentInfo.EnabledCloudSeat)
            {
                //电子支付收费标准按固定方式查找计费
                //云座位未匹配到入场记录也按固定费用 中心开闸
                EnterInfo enterInfo = new EnterInfo()
                {
                    ID = m_EnterOutRecord.GetRecordID(),
                    Credential = outEnterInfo.Credential,
                    ParkingController = outEnterInfo.ParkingController,
                    EnterTime = outEnterInfo.OutTime,
                    Operator = outEnterInfo.Operator,
                    SetMeal = outEnterInfo.SetMeal,
                    Remark = "",
                    EnterOutType = (int)enumRecordType.EnterRecord,
                    EventType = outEnterInfo.EventType,
                    PlaceShareInfo = new PlaceShareInfo()
                    {
                        PlaceShareFlag = false,
                        ShareOrderID = "",
                        PlaceShareEvent = enumPlaceShareEvent.NoConsumption,
                    },
                    WithHold = new WithHoldInfo()
                    {
                        RecordId = "",
                        UserId = "",
                        CarNo = "",
                        IsSignatory = 0,
                    },
                };
                outEnterInfo.EnterInfo = enterInfo;
                // The default bill is built before the rule check, so under FixedCharge its
                // receivable and fees are then replaced.
                m_ucRequestOut.GetDefaultBill(outEnterInfo);

                if (m_ruleInfo.CompareFailProcessMode == enumCompareFailMode.FixedCharge)
                {
                    // Receivable and fees both become the configured charge divided by 100; for
                    // example, 500 gives 5.
                    outEnterInfo.Bill.AccountReceivable = m_ruleInfo.CompareFailProcessCharge / 100;
                    outEnterInfo.Bill.Fees = m_ruleInfo.CompareFailProcessCharge / 100;
                }

                GetViewInfo(outEnterInfo, false);
                m_ucRequestOut.AskOpenGate(outEnterInfo);
                EnvironmentInfo.Log.WriteWarnLog(string.Format("车牌:{0} 托管没有匹配到任何的记录，当固定收费请求中心开闸",outEnterInfo.CredentialNO));
            }
            else
            {
                // This branch runs whenever records were found or cloud seat is enabled, and it
                // reports the validation as NotPass with the reason that no in-lot record matched.
                m_ucRequestOut.SendValidateResult(new CheckValidationState()
                {
                    Result = EnumCheckValidationResult.NotPass,
                    Reason = "未匹配到场内记录",
                    ParkingController = outEnterInfo.ParkingController,
                    SetMealResult = outEnterInfo.SetMeal
                }, outEnterInfo.CredentialNO, outEnterInfo.PlateColor, outEnterInfo.Bill, outEnterInfo.NeedSendValidationResult);
                // When no validation result is to be sent, the candidate list goes to the center
                // as a PlateOpen request instead.
                if (!outEnterInfo.NeedSendValidationResult)
                {
                    TrusteeBussinessInfo tInfo = new TrusteeBussinessInfo();
                    tInfo.BussinessType = "PlateOpen";
                    tInfo.TrusteeNo = EnvironmentInfo.BoxID.ToString();
                    tInfo.Data = fuzzyRecord;
                    m_ucTrustee.RequestTrusteeBussiness(tInfo);
                }
            }
        }

        public void Cancel()
        {
            // Cancels the wait started by StartWaitPay.
            m_ucWaitingForCloudPay.Cancel();
        }
        /// <summary>
        /// 托管状态下发送访问合法性结果
        /// </summary>
        /// <param name="result"></param>
        public void SendValidateResult(ValidationResult result)
        {
            // Wraps the result in a ValidationResult business request stamped with this box's ID.
            TrusteeBussinessInfo tInfo = new TrusteeBussinessInfo();
            tInfo.BussinessType = "ValidationResult";
            tInfo.TrusteeNo = EnvironmentInfo.BoxID.ToString();
            tInfo.Data = result;
            m_ucTrustee.RequestTrusteeBussiness(tInfo);
        }
        #endregion
    }


    /// <summary>
    /// Payload of the ValidationResult request that SendValidateResult sends.
    /// </summary>
    public class ValidationResult
    {
        public int Code { get; set; }

        public string Plate { get; set; }

        public int PlateColor { get; set; }

        public uint DeviceId { get; set; }

        public string Message { get; set; }

        public int SeatMealId { get; set; }

        public string SeatMealName { get; set; }

        public ValidationOutResult OutSeatInfo { get; set; }
    }
    /// <summary>
    /// Exit details carried in ValidationResult.OutSeatInfo.
    /// </summary>
    public class ValidationOutResult
    {
        public int inEquipId { get; set; }

        public string inRecordId { get; set; }

        public DateTime inTime { get; set; }

        public string StayTime { get; set; }

        public string plate { get; set; }

        public string payFlag { get; set; }

        public string payType { get; set; }
        public int ssMoney { get; set; }
        public int yhMoney { get; set; }
        public int ysMoney { get; set; }
    }
    /// <summary>
    /// 模糊匹配结果
    /// </summary>
    public class FuzzyEnterRecord
    {
        public string OutRecordId { get; set; }//离场记录编号
        public string DeviceId { get; set; }
        public string Plate { get; set; }//离场车牌
        public string EnterRecordId { get; set; }//进厂记录Id
        /// <summary>
        /// ShowPictureWall leaves EnterTime and PlateColor at their defaults.
        /// </summary>
        public DateTime EnterTime { get; set; }//进场时间
        public List<EnterInfo> LstEnterRecord { get; set; } //进场匹配记录
        public int PlateColor { get; set; }//车牌颜色
    }
    /// <summary>
    /// 云座位通知控制盒错误消息，需要语音报出来的消息
    /// </summary>
    public class SendMessage
    {
        /// <summary>
        /// NotifyOpenGateFailure sends ErrorCode 1.
        /// </summary>
        public int ErrorCode { get; set; }
        public string Message { get; set; }
    }
}
