/*
 * Tracks one trustee (托管) session for this box. Requests and cancels go out through ITrusteeProxy,
 * and their confirmations arrive later through RequestTrusteeConfirm and CancelTrusteeConfirm.
 * m_bolTrusteeing is set by RequestTrustee and cleared by the confirm or by RequestTrusteeTimeOut;
 * a confirm that arrives after the flag is cleared changes nothing. A successful confirm switches
 * OperatorManage.CurrentOperator to the receiving operator and keeps the previous one in
 * TrusteeBeforeOperator, and CancelTrusteeConfirm switches back. Both confirms save m_trusteeInfo
 * as JSON under the "TrusteeInfo" setting, which GetTrusteeInfoFromDB loads again.
 */
using System;
using LorlaDex.Entities.CredentialManage;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.EnterOutManage.Trustee;
using LorlaDex.Entities.EnterOutManage.VideoTalk;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.OperatorManage;
using LorlaDex.Entities.Task;
using LorlaDex.Entities.Utility;
using LorlaDex.Entities.Utility.Log;
using LorlaDex.UseCases.EnterOutManage.IView;
using LorlaDex.UseCases.OperatorManage;

namespace LorlaDex.UseCases.EnterOutManage
{
    public class UCTrustee
    {
        /// <summary>
        /// 是否正在发起托管请求
        /// </summary>
        private bool m_bolTrusteeing=false;
        /// <summary>
        /// 托管信息
        /// </summary>
        private TrusteeInfo m_trusteeInfo = new TrusteeInfo();
        /// <summary>
        /// 托管中看门人号
        /// </summary>
        private string m_operatorNo = "";
        /// <summary>
        /// 托管代理
        /// </summary>
        private ITrusteeProxy m_trusteeProxy;
        /// <summary>
        /// 当前操作员
        /// </summary>
        private IOperator m_operator;
        /// <summary>
        /// 停车机代理
        /// </summary>
        private IParkingControllerProxy m_parkingControllerProxy;
        /// <summary>
        /// 停车器具管理
        /// </summary>
        private IDeviceInfoManager m_parkingControllerManager;

        public UCTrustee(ITrusteeProxy trusteeProxy, IOperator operators, IParkingControllerProxy parkingControllerProxy, IDeviceInfoManager parkingControllerManager)
        {
            m_trusteeProxy = trusteeProxy;
            m_operator = operators;
            m_parkingControllerProxy = parkingControllerProxy;
            m_parkingControllerManager = parkingControllerManager;
        }

        /// <summary>
        /// 远程请求超时
        /// </summary>
        public void RequestTrusteeTimeOut()
        {
            // Only the pending flag is cleared. m_trusteeInfo keeps the request with TrusteeStatus
            // false.
            m_bolTrusteeing = false;
        }

        /// <summary>
        /// 发出托管申请
        /// </summary>
        /// <returns></returns>
        public int RequestTrustee(TrusteeInfo info)
        {
            if (m_trusteeInfo.TrusteeStatus)//如果已经托管成功了，就返回已经托管，免得托管应用里面托管两次
            {
                // Returns 4 without calling the proxy, so the pending flag and the stored info
                // stay as they are.
                return 4;
            }
            m_bolTrusteeing = true;
            // The caller's object is stamped with the current operator and this box's IP, then
            // stored and sent, so the proxy gets the same object that m_trusteeInfo holds.
            info.OperNo = m_operator.CurrentOperator.OperatorNO;
            info.OperName = m_operator.CurrentOperator.OperatorName;
            info.TrusteeIP = EnvironmentInfo.IP;
            m_trusteeInfo = info;
            // Stays false until RequestTrusteeConfirm reports Result 0.
            m_trusteeInfo.TrusteeStatus = false;
            return m_trusteeProxy.RequestTrustee(info);
        }

        /// <summary>
        /// 取消托管申请
        /// </summary>
        /// <returns></returns>
        public int CancelTrustee()
        {
            if (!m_trusteeInfo.TrusteeStatus)
            {
                // Returns 3 when no trustee is active, and the proxy is not called.
                return 3;
            }
            return m_trusteeProxy.CancelTrustee(m_trusteeInfo);
        }

        /// <summary>
        /// 取消托管申请超时
        /// </summary>
        /// <returns></returns>
        public int CancelTrusteeTimeOut()
        {
            // Skips the TrusteeStatus check that CancelTrustee makes, so the stored info is sent
            // again whatever its state.
            return m_trusteeProxy.CancelTrustee(m_trusteeInfo);
        }

        /// <summary>
        /// 托管业务
        /// </summary>
        /// <returns></returns>
        public int RequestTrusteeBussiness(TrusteeBussinessInfo info)
        {
            return m_trusteeProxy.RequestTrusteeBussiness(info);
        }

        /// <summary>
        /// 从数据库获取托管信息
        /// </summary>
        public void GetTrusteeInfoFromDB()
        {
            ISetting setting = EnvironmentInfo.Dependency.ResolveType<ISetting>();
            string strTrusteeInfo = setting.Get("TrusteeInfo");
            // A missing or empty setting leaves the in-memory info and m_operatorNo unchanged.
            if (!String.IsNullOrEmpty(strTrusteeInfo))
            {
                m_trusteeInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<TrusteeInfo>(strTrusteeInfo);
                m_operatorNo = m_trusteeInfo.OperNo;//托管前的操作员，解除托管时换回
            }
        }
        /// <summary>
        /// Writes all of m_trusteeInfo to the same "TrusteeInfo" setting that GetTrusteeInfoFromDB
        /// reads, so the session state is kept across a reload.
        /// </summary>
        private void UpdateTrusteeInfo()
        {
            string strTrusteeInfo = Newtonsoft.Json.JsonConvert.SerializeObject(m_trusteeInfo);
            ISetting setting = EnvironmentInfo.Dependency.ResolveType<ISetting>();
            setting.Set("TrusteeInfo", strTrusteeInfo);
        }
        /// <summary>
        /// Raised at the end of both confirms, after the state is saved and the view has been
        /// called.
        /// </summary>
        public event Action OnTrusteeNotify;

        /// <summary>
        /// 发起托管确认
        /// </summary>
        /// <returns></returns>
        public bool RequestTrusteeConfirm(RequestTrusteeConfirmInfo info)
        {
            // Returns true only when no request is pending. After a confirm has been processed it
            // returns false, whatever the value of info.Result.
            bool bolOK = true;
            //针对超时情况，当点击确认的时候，托管请求已经超时了。
            if (!m_bolTrusteeing)
            {
                return bolOK;
            }
            bolOK = false;
            m_trusteeInfo.ReveiveableOperName = info.OperName;
            // The receiving operator is recorded whether the trustee succeeded or failed.
            m_trusteeInfo.ReveiveableOperNo = info.OperNo;
            #region 托管成功
            // Result 0 is the only success value, and any other value marks the trustee as not
            // active.
            if (info.Result == 0)
            {
                m_trusteeInfo.TrusteeStatus = true;
                // Order matters here. The current operator's number is saved, and that operator is
                // copied into TrusteeBeforeOperator with its login times, before CurrentOperator
                // is replaced by the receiving operator. Doing it the other way round would save
                // the receiver as the earlier operator.
                m_operatorNo = EnvironmentInfo.Dependency.ResolveType<OperatorManage.OperatorManage>().CurrentOperator.OperatorNO;
                EnvironmentInfo.Dependency.ResolveType<OperatorManage.OperatorManage>().TrusteeBeforeOperator = m_operator.GetOperatorByNO(m_operatorNo);
                EnvironmentInfo.Dependency.ResolveType<OperatorManage.OperatorManage>().TrusteeBeforeOperator.FirstLoginTime = EnvironmentInfo.Dependency.ResolveType<OperatorManage.OperatorManage>().CurrentOperator.FirstLoginTime;
                EnvironmentInfo.Dependency.ResolveType<OperatorManage.OperatorManage>().TrusteeBeforeOperator.LoginTime = EnvironmentInfo.Dependency.ResolveType<OperatorManage.OperatorManage>().CurrentOperator.LoginTime;

                EnvironmentInfo.Dependency.ResolveType<OperatorManage.OperatorManage>().CurrentOperator = m_operator.GetOperatorByNO(info.OperNo);
                // A null OperTime leaves ReveiveableTime unchanged.
                if (info.OperTime != null)
                {
                    m_trusteeInfo.ReveiveableTime = DateTime.Parse(info.OperTime);
                }
            }
            else//托管不成功
            {
                m_trusteeInfo.TrusteeStatus = false;
            }
            #endregion
            // Saved before the flag is cleared and before the view and event are notified, so
            // GetTrusteeInfo already returns the updated info when they run.
            UpdateTrusteeInfo();
            m_bolTrusteeing = false; 
            var viewTrustee = EnvironmentInfo.Dependency.ResolveType<IViewTrustee>();
            // When no view resolves, only the event below is raised.
            if (viewTrustee != null)
            {
                viewTrustee.RequestTrusteeConfirm(info);
            }
            if (OnTrusteeNotify!=null)
            {
                OnTrusteeNotify();
            }
            return bolOK;
        }

        /// <summary>
        /// 取消托管确认
        /// </summary>
        public void CancelTrusteeConfirm(RequestTrusteeConfirmInfo info)
        {
            // There is no pending-request check: whenever a cancel confirm arrives, the status is
            // cleared and the earlier operator is restored.
            m_trusteeInfo.TrusteeStatus = false;
            m_trusteeInfo.ReveiveableOperName = info.OperName;
            m_trusteeInfo.ReveiveableOperNo = info.OperNo;
            #region 解除托管成功
            // The earlier operator is looked up again by m_operatorNo and given the login times
            // kept in TrusteeBeforeOperator. TrusteeBeforeOperator is then cleared.
            EnvironmentInfo.Dependency.ResolveType<OperatorManage.OperatorManage>().CurrentOperator = m_operator.GetOperatorByNO(m_operatorNo);
            if (EnvironmentInfo.Dependency.ResolveType<OperatorManage.OperatorManage>().TrusteeBeforeOperator != null)  
            {
                EnvironmentInfo.Dependency.ResolveType<OperatorManage.OperatorManage>().CurrentOperator.FirstLoginTime = EnvironmentInfo.Dependency.ResolveType<OperatorManage.OperatorManage>().TrusteeBeforeOperator.FirstLoginTime;
                EnvironmentInfo.Dependency.ResolveType<OperatorManage.OperatorManage>().CurrentOperator.LoginTime = EnvironmentInfo.Dependency.ResolveType<OperatorManage.OperatorManage>().TrusteeBeforeOperator.LoginTime;
            }
            EnvironmentInfo.Dependency.ResolveType<OperatorManage.OperatorManage>().TrusteeBeforeOperator = null;
            if (info.OperTime != null)
            {
                m_trusteeInfo.ReveiveableTime = DateTime.Parse(info.OperTime);
            }

            #endregion
            UpdateTrusteeInfo();
            var viewCancelTrustee = EnvironmentInfo.Dependency.ResolveType<IViewCancelTrustee>();
            if (viewCancelTrustee != null)
            {
                viewCancelTrustee.CancelTrusteeConfirm(info);
            }
            if (OnTrusteeNotify != null)
            {
                OnTrusteeNotify();
            }
        }

        public TrusteeInfo GetTrusteeInfo()
        {
            return m_trusteeInfo;
        }

        /// <summary>
        /// 托管中心呼叫座席
        /// </summary>
        /// <param name="voip"></param>
        public void NotifyCenterCallSeat(string voip, int source, uint deviceId)
        {
            // Builds a "CallSeat" business request for the device, with this box's ID as the
            // trustee number, and sends it through RequestTrusteeBussiness.
            TrusteeBussinessInfo info = new TrusteeBussinessInfo();
            info.TrusteeNo = EnvironmentInfo.BoxID.ToString();
            info.BussinessType = "CallSeat";
            CallSeatInfo dataInfo = new CallSeatInfo();
            dataInfo.VoipId = voip;
            dataInfo.DeviceId = deviceId;
            dataInfo.Source = source;
            var parkingController = m_parkingControllerManager.GetByDeviceId(deviceId);
            dataInfo.Picture = m_parkingControllerProxy.RequestSnap(parkingController, 2);

            // Exit machines and 疏导通道 take their data only when the charge backlog has entry info
            // and the device backlog exists. If the exit task's credential differs from the charge
            // plate, that credential is sent with an empty RecordId; if they match, the entry
            // record ID and the charge plate are sent. For example, task credential A with charge
            // plate B sends Plate A and an empty RecordId.
            if (parkingController.EnterOutType == EnumDeviceEntryType.出口机 ||
                parkingController.EnterOutType == EnumDeviceEntryType.疏导通道)
            {
                var deviceBacklog = DeviceBacklogCache.Get(deviceId);
                var chargeBacklog = ChargeBacklog.GetByDeviceId(deviceId);
                if (chargeBacklog!=null&&chargeBacklog.EnterInfo!=null)
                {
                    if (deviceBacklog!=null&&deviceBacklog.CredentialNo!=chargeBacklog.Plate)//出口任务中的车牌和入口业务中的车牌不一致
                    {
                        dataInfo.RecordId = "";
                        dataInfo.Plate = deviceBacklog.CredentialNo;
                        dataInfo.PlateColor = deviceBacklog.Vehicle.PlateColor;
                        dataInfo.EventTime = deviceBacklog.EventTime;
                    }
                    else if(deviceBacklog!=null)//一致，取入口业务中入场记录编号
                    {
                        dataInfo.RecordId = chargeBacklog.EnterInfo.ID;
                        dataInfo.Plate = chargeBacklog.Plate;
                        dataInfo.PlateColor = chargeBacklog.PlateColor;
                        dataInfo.EventTime = deviceBacklog.EventTime;
                    }
                }
            }
            else
            {
                // Other device types use the device backlog's SerialNo as RecordId. Without a
                // backlog, the plate fields stay unset.
                var task = DeviceBacklogCache.Get(deviceId);
                if (task!=null)
                {
                    dataInfo.RecordId = task.SerialNo;
                    dataInfo.Plate = task.CredentialNo;
                    dataInfo.PlateColor = task.Vehicle.PlateColor;
                    dataInfo.EventTime = task.EventTime;
                }
            }
            string strSoundContent =m_parkingControllerProxy.TryGetSoundContent(dataInfo.DeviceId);
            // The markers "[n2]", "[h1]" and "[n1]" are removed from the sound text before it
            // becomes EventReson. UCVIPVehicleRequestPass removes the same three for its view
            // message.
            dataInfo.EventReson = strSoundContent.Replace("[n2]","").Replace("[h1]","").Replace("[n1]","");
            info.Data = dataInfo;
            RequestTrusteeBussiness(info);
        }
    }
}
