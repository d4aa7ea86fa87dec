/*
 * Handles the manual release of a non-motor vehicle at a gate. RequestPass gives the pass a record
 * ID and, when a controller proxy is present, snaps a picture if none is set and opens the gate.
 * It then saves the record and builds a monitor entry and a vehicle-pass record, using a fixed
 * non-motor-vehicle marker in place of a plate. The picture is processed and the entry is pushed
 * to the view. SnapPicture and SaveRecord are separate entry points for a manual capture and for
 * storing a record after the fact.
 */
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.OperatorManage;
using LorlaDex.Entities.EnterOutManage.ValidationManage;
using System.Threading;

namespace LorlaDex.UseCases.EnterOutManage
{
    public class UCNotMotorVehicle
    {
        INotifyMsg m_notifyToView;
        INotMotorVehicle m_notMotorVehicle;
        IParkingControllerProxy m_parkingControllerProxy;
        IOperator m_operator;
        UCEnterOutRecord m_EnterOutRecord;

        public UCNotMotorVehicle(UCEnterOutRecord EnterOutRecord, INotifyMsg notifyToView, INotMotorVehicle notMotorVehicle, IParkingControllerProxy parkingControllerProxy, IOperator operators)
        {
            m_EnterOutRecord = EnterOutRecord;
            m_notifyToView = notifyToView;
            m_notMotorVehicle = notMotorVehicle;
            m_parkingControllerProxy = parkingControllerProxy;
            m_operator = operators;
        }   

        /// <summary>
        /// 请求放行
        /// </summary>
        /// <param name="info"></param>
        public bool RequestPass(NotMotorVehiclePassInfo info)
        {
            bool bRet = false;
            // A fresh ID from the shared record-ID generator is assigned on each call, so calling
            // RequestPass twice with the same info replaces the earlier ID.
            info.ID = m_EnterOutRecord.GetRecordID().ToString();
            info.DataSource = DataSource.Normal;
            // With no non-motor-vehicle manager, nothing is opened or saved and the call falls
            // through to the generic failure message at the end.
            if (m_notMotorVehicle != null)
            {
                if (m_parkingControllerProxy != null)
                {
                    // A picture path already supplied by the caller is kept; only an empty or null
                    // path triggers a new snapshot from the gate's controller.
                    if (string.IsNullOrEmpty(info.PicPath))
                        info.PicPath = m_parkingControllerProxy.RequestSnap(info.ParkingController, 2);

                    // A failed gate opening shows its own message and returns false at once, so
                    // the generic failure message below is not shown as well.
                    if (!m_parkingControllerProxy.OpenGate(info.ParkingController, EnumPassBarrierOpen.YiDongCheLiangFangXing))
                    {
                        if (null != m_notifyToView)
                            m_notifyToView.ShowMsg(EnumMsgType.ExceptionMsg, "开闸失败， 请重新处理");

                        return bRet;
                    }
                }
                // Saving comes after the gate has already opened, so a save that returns zero or
                // less leaves the gate open but still reports failure.
                if (m_notMotorVehicle.Save(info) > 0)
                {
                    // EnterOrOut is true when the controller's numeric entry type is odd: a value
                    // of 1 gives 1 % 2 == 1 (true), and a value of 2 gives false.
                    MonitorInterfaceInfo msgInfo = new MonitorInterfaceInfo()
                    {
                        SetMealName = "",
                        PlateOrCredentialNo = "",
                        VehicleBrand = "",
                        EventTime = info.PassTime,
                        PersonName = "",
                        EnterOrOut = ((int)info.ParkingController.EnterOutType % 2) == 1,
                        PassMode = "非机动车通行",
                        PassModeType = (int)MonitorPassMode.NonMotorVehiclePass,
                        DeviceName = info.ParkingController.Name,
                        LstImagePath = CommHelper.GetEnterPicPath(info.PicPath),
                        DeviceId = info.ParkingController.ID
                    };
                    VehiclePassInfo tempInfo = new VehiclePassInfo()
                    {
                        SerialNo = info.ID,
                        Vehicle = new LorlaDex.Entities.CredentialManage.Vehicle()
                        {
                            Plate = "非机动车"
                            ,
                            Logo = ""
                            ,
                            PlateColor = 0
                            ,
                            VehicleColor = ""
                            ,
                            OriginalPlate = ""
                        }
                        ,
                        CredentialNo = "非机动车"
                        ,
                        Controller = info.ParkingController
                        ,
                        EventTime = info.PassTime
                        ,
                        PicturePath = info.PicPath
                    };

                    // The picture is processed under the current operator's name, and the code
                    // pauses 100 ms before the record is pushed to the view.
                    CommHelper.ProcessPicture(tempInfo, m_operator.CurrentOperator.OperatorName);
                    Thread.Sleep(100);
                    if (null != m_notifyToView)
                        m_notifyToView.ShowRecordSafety(msgInfo);

                    bRet = true;
                }
            }

            if (!bRet && null != m_notifyToView)
                m_notifyToView.ShowMsg(EnumMsgType.ExceptionMsg, "非机动车放行失败， 请重新处理");

            return bRet;
        }




        /// <summary>
        /// 手动抓拍
        /// </summary>
        /// <param name="controller">设备</param>
        /// <param name="imgPath">抓拍图片路径</param>
        public int SnapPicture(ParkingController controller, ref string imgPath)
        {
            // Returns 0 and leaves imgPath untouched when no controller proxy is set; otherwise
            // returns the proxy's capture result and whatever path it writes back.
            int iRet = 0;
            if (m_parkingControllerProxy != null)
            {
                iRet = m_parkingControllerProxy.Capture(controller, ref imgPath);
            }

            return iRet;
        }

        /// <summary>
        /// 保存记录
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public bool SaveRecord(NotMotorVehiclePassInfo info)
        {                             
            try
            {
                // The caller's Operator is replaced by the full operator record looked up by its
                // number; a missing Operator or any exception from the lookup or the save makes
                // this return false.
                info.Operator = m_operator.GetOperatorByNO(info.Operator.OperatorNO);
                return this.m_notMotorVehicle.Save(info) > 0;
            }
            catch
            {                
                return false;
            }           
        }


     
    }
}
