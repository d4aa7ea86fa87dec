/*
 * Shared base for the entry and exit request flows. It turns a center-issued manual gate-open
 * command into a VehiclePassInfo and hands it to the overridable EventInvokor. It shows plate,
 * error, alarm and popup messages through a notifier resolved by name. It runs an optional
 * third-party authentication step and, when cloud seating is on, sends the validation result to
 * the center through a second named notifier. Its dependencies all come from the dependency
 * container in the constructor.
 */
using NewG3.Framework.Helper;
using LorlaDex.Entities.CredentialManage;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.EnterOutManage.Trustee;
using LorlaDex.Entities.EnterOutManage.ValidationManage;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.OperatorManage;
using LorlaDex.Entities.Utility;
using System;

namespace LorlaDex.UseCases.EnterOutManage
{
    public class UCRequestBase
    {
        IDeviceInfoManager m_parkingControllerManager;
        INotifyMsg m_notifyMsg;
        IRequstAuthenticationProxy m_requestAuthenticationProxy;//鉴权代理
        ISetMealManager m_setMealManager;//套餐
        public UCRequestBase()
        {
            // All four dependencies are resolved here, so the container must have them registered
            // before any request flow is built.
            this.m_parkingControllerManager = EnvironmentInfo.Dependency.ResolveType<IDeviceInfoManager>();
            this.m_notifyMsg = EnvironmentInfo.Dependency.ResolveType<INotifyMsg>("lorladex");
            m_requestAuthenticationProxy = EnvironmentInfo.Dependency.ResolveType<IRequstAuthenticationProxy>();
            m_setMealManager = EnvironmentInfo.Dependency.ResolveType<ISetMealManager>();
        }

        /// <summary>
        /// 中心端人工开闸
        /// </summary>
        /// <param name="tbInfo">开闸业务信息</param>
        /// <param name="IsManual">是否人工</param>
        public void OpenGateByPersonFromCenter(TrusteeBussinessInfo tbInfo, bool IsManual = true)
        {
            EnvironmentInfo.Log.WriteWarnLog("中心人工放行:" + tbInfo.Data.ToString());
            // The payload is logged as a warning and then decoded as JSON; a controller whose ID
            // matches the command's device ID is required, otherwise the method does nothing.
            OpenGateByPersonFromCenter openGateFromCenter = JsonHelper.Decode<OpenGateByPersonFromCenter>(tbInfo.Data.ToString());
            ParkingController controller = m_parkingControllerManager.GetAllParkingControllers().Find(
                x => x.ID == openGateFromCenter.DeviceId);//根据设备id查找
            if (controller != null)
            {
                VehiclePassInfo info = new VehiclePassInfo
                {
                    Controller = controller,
                    CredentialNo = openGateFromCenter.CredentialNo,
                    CredentialType = openGateFromCenter.CredentialType,
                    Vehicle = new Vehicle()
                    {
                        Plate = openGateFromCenter.CredentialNo,
                        PlateColor = openGateFromCenter.PlateColor
                    }
                };
                // An empty credential number is replaced by the unrecognised marker and the manual
                // plate type, and the plate is set to that marker too, so downstream handling
                // never sees a blank plate.
                if (info.CredentialNo == "")
                {
                    info.CredentialNo = "未识别";
                    info.CredentialType = LorlaDex.Entities.CredentialManage.EnumCredentialType.ManualCarNo;
                    info.Vehicle = new Vehicle()
                    {
                        Plate = "未识别",
                        PlateColor = openGateFromCenter.PlateColor
                    };
                }
                info.EventTime = openGateFromCenter.EventTime;
                info.EnterOutType = (int)controller.EnterOutType;
                info.ParkEventType = EnumParkEventType.passByOpenGate;
                info.IsVisitor = false;
                // A null operator number becomes an empty string, because storing the pass fails
                // without an operator value.
                info.OperatorNo = openGateFromCenter.OperNo ?? "";//操作员赋值，否则放行存入数据库失败
                info.ExtendFlag = 1;
                info.PicturePath = "";
                info.CredibleDegree = 1000;
                info.OpenGateStatus = EnumOpenGateStatus.NoWayNoPaymentOpenGate;
                info.SetMealIndex = 54;
                info.IsManual = IsManual;
                // A manual release does not ask for a validation result to be sent, while a
                // non-manual one does.
                info.NeedSendValidationResult = !IsManual;
                // The base EventInvokor is empty, so this built pass is only acted on when a
                // derived flow overrides it.
                EventInvokor(info);
            }
        }
        /// <summary>
        /// 事件调用
        /// </summary>
        /// <param name="info"></param>
        public virtual void EventInvokor(VehiclePassInfo info)
        {

        }
        /// <summary>
        /// 显示车牌信息
        /// </summary>
        /// <param name="enterInfo"></param>
        public void ShowVehicleInfo(VehiclePassInfo enterInfo)
        {
            if (m_notifyMsg != null)
            {
                // The plate is shown against the controller's IP, which lets the view pick the
                // display for that device.
                m_notifyMsg.ShowPlate(enterInfo.Controller.IP, enterInfo.Vehicle);
            }
        }
        /// <summary>
        /// 显示软件界面通知
        /// </summary>
        /// <param name="msg"></param>
        public void ShowMessage(string msg)
        {
            if (string.IsNullOrEmpty(msg))
            {
                return;
            }
            // Leading and trailing semicolons are trimmed before splitting, so "a;b;" gives the
            // two messages "a" and "b"; an inner ";;" still yields an empty message.
            msg = msg.Trim(new char[] { ';' });
            string[] lines = msg.Split(';');
            foreach (string line in lines)
            {
                if (this.m_notifyMsg != null)
                {
                    this.m_notifyMsg.ShowMsg(EnumMsgType.ExceptionMsg, line);
                }
            }
        }

        /// <summary>
        /// Same splitting as ShowMessage, but each part is shown as an alarm message instead of an
        /// exception message.
        /// </summary>
        public void ShowWarningMessage(string msg)
        {
            if (string.IsNullOrEmpty(msg))
            {
                return;
            }
            msg = msg.Trim(new char[] { ';' });
            string[] lines = msg.Split(';');
            foreach (string line in lines)
            {
                if (this.m_notifyMsg != null)
                {
                    this.m_notifyMsg.ShowMsg(EnumMsgType.AlarmMsg, line);
                }
            }
        }

        /// <summary>
        /// Popup text is shown as one message with no semicolon splitting.
        /// </summary>
        public void ShowPopupMessage(string msg)
        {
            if (string.IsNullOrEmpty(msg))
            {
                return;
            }

            if (this.m_notifyMsg != null)
            {
                this.m_notifyMsg.ShowMsg(EnumMsgType.PopupMsg, msg);
            }
        }

        /// <summary>
        /// 鉴权
        /// </summary>
        /// <param name="passInfo">车辆通行信息</param>
        /// <param name="result">鉴权是否成功</param>
        /// <param name="state">鉴权结果状态</param>
        /// <returns></returns>
        public bool CheckValidSdk(VehiclePassInfo passInfo, bool result, CheckValidationState state)
        {
            // Authentication runs only when the SDK is enabled, and it is skipped for passes
            // created by manual gate opening.
            if (EnvironmentInfo.IsEnabledSdk && passInfo.ParkEventType != EnumParkEventType.passByOpenGate)
            {
                RequestAuthentication requestAuthentication = new RequestAuthentication()
                {
                    TransactionId = passInfo.SerialNo,
                    CredentialType = (int)passInfo.CredentialType,
                    CredentialNo = passInfo.CredentialNo,
                    EventTime = passInfo.EventTime,
                    DeviceId = passInfo.Controller.ID,
                    DeviceName = passInfo.Controller.Name,
                    PictureFilePath = passInfo.PicturePath,
                    CarNo = passInfo.Vehicle.Plate,
                    PlateColor = passInfo.Vehicle.PlateColor
                };
                AuthenticationResult authResult = m_requestAuthenticationProxy.RequestAuthentication(requestAuthentication);
                // Any status other than Pass shows a failure message, marks the state as Fail with
                // a reason, and makes the method return true.
                if (authResult.Status != (int)EnumRequestAuthenticationResult.Pass)
                {
                    ShowMessage(string.Format(("设备:{0} 车牌:{1} 第三方鉴权失败，流程结束"),
                            passInfo.Controller.Name,passInfo.CredentialNo));
                    state.Reason = "第三方鉴权失败";
                    state.Result = EnumCheckValidationResult.Fail;
                    result = true;
                }
            }
            // When authentication is skipped or passes, the caller's own result value is returned
            // unchanged; since result is passed by value, only this return value carries the
            // outcome.
            return result;
        }
        /// <summary>
        /// 发送鉴权结果
        /// </summary>
        /// <param name="state"></param>
        /// <param name="plate"></param>
        /// <param name="plateColor"></param>
        /// <param name="bill"></param>
        public virtual void SendValidateResult(CheckValidationState state, string plate, int plateColor, Bill bill, bool needSend = false)
        { 
            //实时发送鉴权结果
            INotifyMsg notifyMsg = EnvironmentInfo.Dependency.ResolveType<INotifyMsg>("jalvitix");
            // Nothing is sent unless cloud seating is enabled and needSend is true. The field
            // notifier is reset to the constructor's named registration after the check whether or
            // not anything was sent.
            if (EnvironmentInfo.EnabledCloudSeat)
            {
                if (needSend)
                {
                    ValidationResult validation = new ValidationResult();
                    // A failed check gives code -1; every other result gives 0.
                    validation.Code = state.Result == EnumCheckValidationResult.Fail ? -1 : 0;
                    validation.DeviceId = state.ParkingController.ID;
                    validation.Message = state.Reason;
                    validation.SeatMealId = state.SetMealResult.ID;
                    validation.SeatMealName = state.SetMealResult.NickName;
                    validation.Plate = plate;
                    validation.PlateColor = plateColor;
                    // Exit details are attached only when a bill is passed, so entry validations
                    // send no payment section.
                    if (bill != null)
                    {
                        ValidationOutResult outResult = new ValidationOutResult();
                        outResult.inEquipId = (int)bill.EnterInfo.ParkingController.ID;
                        outResult.inRecordId = bill.EnterInfo.ID;
                        outResult.inTime =  bill.EnterInfo.EnterTime;
                        outResult.plate = plate;
                        outResult.payFlag = "未支付";
                        outResult.payType = bill.Payment.PayType.Name;
                        // Amounts are converted to hundredths and truncated by the int cast, for
                        // example a receivable of 12.345 becomes 1234.
                        outResult.ssMoney = (int)(bill.AccountReceivable * 100);
                        outResult.yhMoney = (int)(bill.Benefit * 100);
                        outResult.ysMoney = (int)(bill.Fees * 100);
                        validation.OutSeatInfo = outResult;
                    }
                    notifyMsg.SendValidateResult(validation);
                    EnvironmentInfo.Log.WriteWarnLog(string.Format("车牌:{0} 发送鉴权结果给中心", plate));
                }
            }
            //还原
            m_notifyMsg = EnvironmentInfo.Dependency.ResolveType<INotifyMsg>("lorladex");
        }
    }
}
