/*
 * Requests a parking space from a central side when the lot is full, then reacts to the outcome
 * reported by a UCWaitingForInportResult. SendApply stores a new InPortInfo in UnApplied state,
 * sends it through the sync proxy, then hands it to the waiter and starts it. The constructor
 * wires the waiter back to this class: the waiter asks IsHaveCar whether a car still waits at a
 * device and asks IsApplySuccess whether the stored record has reached ApplySuccess. The waiter
 * reports success, cancellation and waiting messages through events. On success the record becomes
 * Paied, is saved, and its credential number is raised through OnApplySuccess.
 */
using System;
namespace LorlaDex.UseCases.EnterOutManage
{
    using System;
    using LorlaDex.Entities.EnterOutManage;
    using LorlaDex.Entities.Maintainance;
    using LorlaDex.Entities.Task;
    using LorlaDex.Entities.Utility;
    using LorlaDex.UseCases.Maintainance;

    public class UCRequestEnterApplyLot
    {
        /// <summary>
        /// Backing delegate for OnApplySuccess. The explicit add and remove accessors combine
        /// handlers here, so the class can null-check it before raising.
        /// </summary>
        private Action<string> applySuccess;
        private UCWaitingForInportResult m_waitResult;

        private IInPortInfoManager m_inPortInfoManager;
        private ISyncProxy m_syncProxy;
        private INotifyMsg m_notifyMessage;
        /// <summary>
        /// 是否有车要进场在等待
        /// </summary>
        public Func<UInt32, bool> FuncIsHaveACar;

        public event Action<string> OnApplySuccess
        {
            add
            {
                this.applySuccess += value;
            }

            remove
            {
                this.applySuccess -= value;
            }
        }

        public UCRequestEnterApplyLot(IInPortInfoManager inPortInfoManager, ISyncProxy syncProxy, INotifyMsg notifyMsg,
            UCWaitingForInportResult ucWaitResult)
        {
            this.m_inPortInfoManager = inPortInfoManager;
            this.m_syncProxy = syncProxy;
            this.m_notifyMessage = notifyMsg;
            this.m_waitResult = ucWaitResult;
            this.InitApply();
        }

        private void InitApply()
        {
            // The waiter calls back into this instance, so IsHaveCar reads FuncIsHaveACar at call
            // time. A delegate assigned after construction still takes effect.
            this.m_waitResult.FuncIsHaveACar = IsHaveCar;
            this.m_waitResult.FuncJudgeApply = IsApplySuccess;

            this.m_waitResult.OnApplySuccess += m_waitResult_OnApplySuccess;
            this.m_waitResult.OnCancelApply += m_waitResult_OnCancelApply;
            this.m_waitResult.OnShowWaitingMsg += m_waitResult_OnShowWaitingMsg;
        }

        private void m_waitResult_OnShowWaitingMsg(string msg)
        {
            this.m_notifyMessage.ShowMsg(EnumMsgType.LightOn, msg);
        }

        private void m_waitResult_OnCancelApply(InPortInfo inPortInfo)
        {
            // Only a timeout is handled: the record is saved with its ApplyOverTime status, sent
            // to the centre again, and a light-off message shown. A cancel with any other status
            // does nothing.
            if (inPortInfo.Status == EnumInPortStatus.ApplyOverTime)
            {
                this.m_inPortInfoManager.Update(inPortInfo);
                this.m_syncProxy.ApplyParkLotToCenter(inPortInfo);
                this.m_notifyMessage.ShowMsg(EnumMsgType.LightOff, "取消车位申请");
            }
        }

        private void m_waitResult_OnApplySuccess(InPortInfo inPortInfo)
        {
            // Only an ApplySuccess record is advanced. It is set to Paied before Update, so the
            // stored status is Paied, and subscribers receive just the credential number.
            if (inPortInfo.Status == EnumInPortStatus.ApplySuccess)
            {
                inPortInfo.Status = EnumInPortStatus.Paied;
                this.m_inPortInfoManager.Update(inPortInfo);
                if (this.applySuccess != null)
                {
                    this.applySuccess(inPortInfo.CredentialNo);
                }
            }
        }

        private InPortInfo IsApplySuccess(InPortInfo info)
        {
            // The manager's return value is not used. The status tested next is whatever info
            // holds after this call.
            this.m_inPortInfoManager.GetInPortInfo(info);
            if (info.Status == EnumInPortStatus.ApplySuccess)
            {
                return info;
            }
            return null;
        }

        private bool IsHaveCar(UInt32 deviceId)
        {
            // With no delegate assigned this answers false, meaning no car is waiting.
            return (this.FuncIsHaveACar != null && this.FuncIsHaveACar(deviceId));
        }

        public void SendApply(LorlaDex.Entities.EnterOutManage.CheckValidationState state)
        {
            InPortInfo inPortInfo = new InPortInfo();
            inPortInfo.CredentialType = LorlaDex.Entities.CredentialManage.EnumCredentialType.Car;
            inPortInfo.CredentialNo = state.CredentialNo;
            inPortInfo.EventTime = DateTimeHelper.CurrentTime;
            inPortInfo.DeviceId = state.ParkingController.ID;
            inPortInfo.Status = EnumInPortStatus.UnApplied;

            // The record is stored before it is sent and before the waiter gets the same object.
            // InitWaitApplyThread runs before Start, so the waiter has its record when it begins.
            this.m_inPortInfoManager.Add(inPortInfo);
            this.m_syncProxy.ApplyParkLotToCenter(inPortInfo);

            this.m_waitResult.InitWaitApplyThread(inPortInfo);
            this.m_waitResult.Start();
            var msg = string.Format("车牌:{0}，车场满位，发起车位申请",state.CredentialNo);
            EnvironmentInfo.Log.WriteWarnLog(msg);
            this.m_notifyMessage.ShowMsg(EnumMsgType.Normal,msg);
        }
    }
}
