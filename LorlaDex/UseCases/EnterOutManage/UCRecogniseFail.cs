/*
 * Handles cars whose plate was not recognised automatically, once an operator supplies the plate.
 * GetEnterInfo finds the matching entry record for the gate's direction. VehicleRequestEnter and
 * VehicleRequestOut pass the corrected pass on to the normal entry and exit flows, which are
 * resolved from the dependency container on each call. The exit path first gives the pass a fresh
 * record ID.
 */
using System;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.EnterOutManage.Trustee;
using LorlaDex.Entities.OperatorManage;
using LorlaDex.Entities.CredentialManage;
using LorlaDex.UseCases.EnterOutManage;
using LorlaDex.Entities.Utility;

namespace LorlaDex.UseCases.EnterOutManage
{
    public class UCRecogniseFail
    {
        INotifyMessage m_notifyToView;
        IEnterManager m_enterManager;
        IParkingControllerProxy m_parkingControllerProxy;
        IOperator m_operator;
        UCEnterOutRecord m_EnterOutRecord;

        public UCRecogniseFail(INotifyMessage notifyToView, IEnterManager enterManager, IParkingControllerProxy parkingControllerProxy, IOperator operators, UCEnterOutRecord uc)
        {
            m_notifyToView = notifyToView;
            m_enterManager = enterManager;
            m_parkingControllerProxy = parkingControllerProxy;
            m_operator = operators;
            m_EnterOutRecord = uc;
        }

        public EnterInfo GetEnterInfo(string plate, EnumDeviceEntryType iotype)
        {
            // When no enter manager is set, this empty EnterInfo is returned rather than null, so
            // callers must handle both a blank object and null.
            EnterInfo enterinfo = new EnterInfo();
            if (m_enterManager != null)
            {
                // The center or database is queried first using the current time; only when that
                // yields null does the lookup fall back to the manager's plate-only Get.
                enterinfo = m_enterManager.GetCenterOrDb(EnumCredentialType.OrdinaryCarNo, plate, iotype,DateTime.Now );
                if (enterinfo == null)
                    enterinfo = m_enterManager.Get(plate);
               
                // A record found for the other direction is discarded, so a match whose direction
                // type differs from the requested one comes back as null.
                if (enterinfo != null && enterinfo.EnterOutType != (int)iotype)
                    enterinfo = null;
            }
            return enterinfo;
        }

        /// <summary>
        /// 车辆到了入口 软件 提示车入场
        /// </summary>
        /// <param name="info"></param>
        public void VehicleRequestEnter(VehiclePassInfo info)
        {
            // The entry flow is resolved from the container on each call instead of being held in
            // a field.
            UCRequestEnter uc = EnvironmentInfo.Dependency.ResolveType<UCRequestEnter>();
            uc.VehicleRequestEnterBySoftware(info);
        }

        public void VehicleRequestOut(VehiclePassInfo inInfo)
        {
            // The serial number is overwritten with a new record ID before the exit flow runs,
            // replacing any value the caller set.
            inInfo.SerialNo = m_EnterOutRecord.GetRecordID();
            UCRequestOut uc = EnvironmentInfo.Dependency.ResolveType<UCRequestOut>();
            uc.VehicleRequestOut(inInfo);
        }
        #region 未用函数
        private VehiclePassInfo GetRecordInfo(EnterInfo inInfo, ParkingController diOut)
        {
            VehiclePassInfo vehiclePassInfo = new VehiclePassInfo();
            vehiclePassInfo.Controller = diOut;
            vehiclePassInfo.Vehicle = new Vehicle
            {
                Plate = inInfo.Plate
            };
            vehiclePassInfo.EventTime = DateTime.Now;           
            vehiclePassInfo.SetMealIndex = inInfo.SetMeal.ID;
            vehiclePassInfo.SerialNo = m_EnterOutRecord.GetRecordID();
            vehiclePassInfo.SerialNo = "";
            vehiclePassInfo.CredentialType = EnumCredentialType.OrdinaryCarNo;

            vehiclePassInfo.CredentialNo = inInfo.Credential.No;
            vehiclePassInfo.ExtendFlag = 1;
            vehiclePassInfo.PicturePath = inInfo.EnterPicturePath;
            return vehiclePassInfo;
        }
        #endregion
    }
}
