/*
 * Decides whether a vehicle passes as a special (VIP) vehicle and, if it does, plays a
 * free-vehicle sound, opens the gate and records the pass. A vehicle qualifies when its plate is
 * in the ISpecialVehicle list, or when the event type is 黑名单放行; in that case a one-day entry is
 * built in place of a list entry. The view notifier is resolved only on EnumClientType.小区收费箱
 * boxes, and every use of it is guarded by the same check. For a valid vehicle, Sound runs first,
 * then VipPlatePass, which opens the gate, saves a VIPPassInfo and shows a monitor record.
 */
using System;
using LorlaDex.Entities.CredentialManage;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.OperatorManage;
using LorlaDex.Entities.Utility;
using LorlaDex.Entities.Utility.Log;

namespace LorlaDex.UseCases.EnterOutManage
{
    /// <summary>
    /// VIP车辆请求放行
    /// </summary>
    public class UCVIPVehicleRequestPass
    {
        /// <summary>
        /// 设置VIP车牌对象
        /// </summary>
        private ISpecialVehicle m_vipPlateManager;
        /// <summary>
        /// vip通行管理
        /// </summary>
        private IVipPassManager m_vipPassManager;
        /// <summary>
        /// 当前的停车机代理类
        /// </summary>
        private IParkingControllerProxy m_parkingControllerProxy;
        /// <summary>
        /// 提示信息通知视图
        /// </summary>
        private INotifyMsg m_notifyToView;
        private ISetMealManager m_setMealManager;
        /// <summary>
        /// 获取凭证持有人
        /// </summary>
        private ICredentialManager m_credentialManager;
        private IOperator m_operatorManager;
        private UCEnterOutRecord m_ucEnterOutRecord;
        private UCDisplayAndSoundData m_ucDASData;

        public UCVIPVehicleRequestPass(ISpecialVehicle vipVehicleManager, IVipPassManager vipPassManager,
            IParkingControllerProxy proxy, ISetMealManager setMealManager,
            ICredentialManager credentialManager, IOperator operatorManager, UCEnterOutRecord uc,UCDisplayAndSoundData DASData)
        {
            m_vipPlateManager = vipVehicleManager;
            m_vipPassManager = vipPassManager;
            m_parkingControllerProxy = proxy;
            if (EnvironmentInfo.BoxType == (int)EnumClientType.小区收费箱)
            {
                m_notifyToView = EnvironmentInfo.Dependency.ResolveType<INotifyMsg>("lorladex");
            }
            m_setMealManager = setMealManager;
            m_credentialManager = credentialManager;
            m_operatorManager = operatorManager;
            m_ucEnterOutRecord = uc;
            m_ucDASData = DASData;
        }

        /// <summary>
        /// VIP车辆请求通行
        /// </summary>
        /// <param name="passInfo"></param>
        /// <returns></returns>
        public bool VIPVehicleRequestPass(VehiclePassInfo passInfo)
        {
            // The match is an exact comparison between the list entry's Plate and the vehicle's
            // plate.
            var plateObject = m_vipPlateManager.GetAll().Find(x => x.Plate == passInfo.Vehicle.Plate);
            if (plateObject != null || passInfo.ParkEventType == EnumParkEventType.黑名单放行)
            {
                SpecialVehicleInfo specialPlate = plateObject;
                if (specialPlate == null)
                {
                    // The built entry is valid from midnight today until this time tomorrow, and
                    // its Plate is the credential number. For example, an event at 15:00 gives
                    // validity from 00:00 today to 15:00 the next day.
                    specialPlate = new SpecialVehicleInfo() { EndTime = System.DateTime.Now.AddDays(1), Plate = passInfo.CredentialNo, StartTime = DateTime.Now.Date };
                }

                // When CheckValidity fails, the view only gets a warning and the method returns
                // false; no sound is played and no gate is opened.
                if (specialPlate != null && specialPlate.CheckValidity())
                {
                    if (EnvironmentInfo.BoxType == (int)EnumClientType.小区收费箱)
                    {
                        m_notifyToView.ShowPlate(passInfo.Controller.IP, passInfo.Vehicle);
                    }

                    // Entry machines and 入口脉冲 get the entry free-vehicle sound, and every other
                    // device type gets the exit sound.
                    if (passInfo.Controller.EnterOutType == EnumDeviceEntryType.入口机
                        || passInfo.Controller.EnterOutType == EnumDeviceEntryType.入口脉冲)
                    {
                        Sound(EnumSound.入场免费车, passInfo);
                    }
                    else
                    {
                        Sound(EnumSound.出场免费车, passInfo);
                    }


                    VipPlatePass(passInfo, specialPlate);
                    return true;
                }
                else
                {
                    if (EnvironmentInfo.BoxType == (int)EnumClientType.小区收费箱)
                    {
                        m_notifyToView.ShowMsg(EnumMsgType.警告, "该车辆不在有效期内！");
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Does nothing when the pass is marked 不开闸. Otherwise it builds a zero-amount
        /// DisplayAndSoundData, using the event time as both entry and exit time, lets
        /// UCDisplayAndSoundData fill it in, plays it on the controller and writes it to the
        /// warning log.
        /// </summary>
        public void Sound(EnumSound SoundType, VehiclePassInfo passInfo)
        {
           
            if (passInfo.OpenGateStatus == EnumOpenGateStatus.不开闸)
            {
                return;
            }
            DisplayAndSoundData DASData = new DisplayAndSoundData();
            DASData.ChangingId = SoundType;
            DASData.Plate = passInfo.CredentialNo;
            DASData.EnterTime = passInfo.EventTime;
            DASData.OutTime = passInfo.EventTime;
            DASData.AccountReceivable = 0;
            m_ucDASData.FillDisplayAndSoundData(DASData);
            m_parkingControllerProxy.Sound(passInfo.Controller, DASData);
            string strSoundLog = string.Format("设备:{0} 车牌:{1} 上位机报语音，语音内容:{2}:{3}", passInfo.Controller.Name, DASData.Plate, ((int)DASData.ChangingId).ToString(), DASData.Sound);
            if (EnvironmentInfo.BoxType == (int)EnumClientType.小区收费箱)
            {
                // The view gets the text with the [n2]/[h1]/[n1] markers removed, while the log
                // below keeps them.
                m_notifyToView.ShowMsg(EnumMsgType.警告, strSoundLog.Replace("[n2]", "").Replace("[h1]", "").Replace("[n1]", ""));
            }
            EnvironmentInfo.Log.WriteWarnLog(strSoundLog);
        }

        /// <summary>
        /// 保存VIP请求下来的车辆通行信息
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public bool Save(VIPPassInfo info)
        {
            // Counts as success when the manager returns a number above zero.
            return m_vipPassManager.Save(info) > 0;
        }

        private void VipPlatePass(VehiclePassInfo passInfo, SpecialVehicleInfo vipVehicle)
        {
            // A snapshot is requested only when the pass has no picture path yet.
            if (String.IsNullOrEmpty(passInfo.PicturePath))
            {
                passInfo.PicturePath = m_parkingControllerProxy.RequestSnap(passInfo.Controller, 2);
            }

            // If the gate fails to open, the error is shown, but the pass is still recorded below.
            if (!m_parkingControllerProxy.OpenGate(passInfo.Controller, EnumPassBarrierOpen.VIP通行))
            {
                string strOpenGateError = string.Format("设备:{0} 车牌:{1} 时间:{2} 开闸失败！", passInfo.Controller.Name,
                    passInfo.CredentialNo, passInfo.EventTime.ToString());
                if (EnvironmentInfo.BoxType == (int) EnumClientType.小区收费箱)
                {
                    m_notifyToView.ShowMsg(EnumMsgType.错误, strOpenGateError);
                }
            }

            VIPPassInfo objVipPassInfo = new VIPPassInfo();
            objVipPassInfo.Vehicle = vipVehicle;
            // A missing owner name is set to 特权车主 on the passed vehicle object itself.
            if (objVipPassInfo.Vehicle.OwnerName == null)
            {
                objVipPassInfo.Vehicle.OwnerName = "特权车主";
            }
            objVipPassInfo.EventTime = DateTimeHelper.CurrentTime;
            // The record ID is the value of UCEnterOutRecord.GetRecordID turned into a string.
            objVipPassInfo.ID = m_ucEnterOutRecord.GetRecordID().ToString();
            objVipPassInfo.EnterOutType= EnumEnterOutType.Vip通行;
            objVipPassInfo.Operator = m_operatorManager.CurrentOperator;
            CommHelper.ProcessPicture(passInfo, objVipPassInfo.Operator.OperatorName);
            // Copied after ProcessPicture has run on passInfo, so the record gets the path as it
            // stands after that call.
            objVipPassInfo.PicturePath = passInfo.PicturePath;
            objVipPassInfo.Remark = "";
            objVipPassInfo.ParkingController = passInfo.Controller;
            objVipPassInfo.Plate = passInfo.Vehicle.Plate;
            m_vipPassManager.Save(objVipPassInfo);
            // EnterOrOut is true for entry machines and 入口脉冲, the same split used for the sound;
            // PassModeType is the fixed value 14.
            var monitorInterfaceInfo = new MonitorInterfaceInfo
            {
                SetMealName = "特权车",
                PlateOrCredentialNo = passInfo.Vehicle.Plate,
                VehicleBrand = passInfo.Vehicle.Logo,
                EventTime = passInfo.EventTime,
                PersonName = m_credentialManager.GetCredential(passInfo.CredentialType, passInfo.CredentialNo, 0).Owner.Name,
                EnterOrOut = passInfo.Controller.EnterOutType == EnumDeviceEntryType.入口机 ||
                             passInfo.Controller.EnterOutType == EnumDeviceEntryType.入口脉冲,
                PassModeType = 14
            };
            if (EnvironmentInfo.BoxType == (int)EnumClientType.小区收费箱)
            {
                m_notifyToView.ShowRecordSafety(monitorInterfaceInfo);
            }
        }
    }
}
