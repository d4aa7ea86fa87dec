/*
 * Records visitor passes and builds the entry request for a visitor. VisitorPermitThrough chooses
 * what to record by the runtime type of the info. GetEnterRequest turns a VisitorInfo and a
 * controller into a VehiclePassInfo of type 访客请求, with the gate set to open.
 */
using LorlaDex.Entities.CredentialManage;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.OperatorManage;
using System.Collections.Generic;

namespace LorlaDex.UseCases.EnterOutManage
{
    /// <summary>
    /// 访客放行
    /// </summary>
    public class UCVisitorPermitThrough
    {
        private IOperator m_Operator;

        private IVisitorManager m_VisitorManager;

        public UCVisitorPermitThrough(IOperator Op, IVisitorManager VM)
        {
            m_Operator = Op;
            m_VisitorManager = VM;
        }

        /// <summary>
        /// 访客放行
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public bool VisitorPermitThrough(VisitorInfo info, string SerialNo)
        {
            // Walk-in visitors get a new visitor record, and one-off appointments have their
            // status set to 1. Periodic appointments match neither branch, so nothing is written
            // and the result is false.
            bool returnValue = false;

            //访客不是预约的时候
            if (!(info is VisitorAppointmentInfo))
                returnValue = m_VisitorManager.AddVisitorRecord(info, SerialNo);
            //访客预约的 且不是周期性预约的  
            if (info is VisitorAppointmentInfo && !info.Week.IsPeriod)
            {
                returnValue = m_VisitorManager.UpdateAppointmentStatus(((VisitorAppointmentInfo)info).AppointmentNo, info.Plate, 1);
            }

            return returnValue;

        }

        /// <summary>
        /// 访客取消放行
        /// </summary>
        /// <param name="AppointmentNO"></param>
        /// <param name="Plate"></param>
        /// <param name="SerialNo"></param>
        /// <returns></returns>
        public bool VisitorPermitThroughCancelOpenGate(string AppointmentNO, string Plate, string SerialNo)
        {

            // The appointment number, plate and serial number are passed to the manager unchanged.
            return m_VisitorManager.VisitorPermitThroughCancelOpenGate(AppointmentNO, Plate, SerialNo);

        }

        /// <summary>
        /// The event time is the local clock when the request is built, not a time taken from the
        /// device.
        /// </summary>
        public VehiclePassInfo GetEnterRequest(VisitorInfo info, ParkingController dev)
        {
            VehiclePassInfo pass = new VehiclePassInfo();
            pass.Controller = dev;
            pass.ParkEventType = EnumParkEventType.访客请求;
            pass.IsVisitor = true;
            pass.CredentialNo = info.CredentialNo;
            pass.CredentialType = info.CredentialType;
            pass.EventTime = System.DateTime.Now;
            pass.SetMealIndex = info.SetMeal.ID;
            pass.SetMealInfo = info.SetMeal;

            pass.EnterOutType = (int)dev.EnterOutType;
            pass.ExtendFlag = 1;
            pass.PicturePath = info.SnapPath;
            // An operator number on the visitor info takes priority; otherwise the current
            // operator's number is used.
            if (string.IsNullOrEmpty(info.OperatorNo))
            {
                pass.OperatorNo = m_Operator.CurrentOperator.OperatorNO;
            }
            else
            {
                pass.OperatorNo = info.OperatorNo;
            }

            pass.OpenGateStatus = Entities.EnterOutManage.EnumOpenGateStatus.开闸;

            pass.Vehicle = new Entities.CredentialManage.Vehicle() { Plate = info.Plate };

            // The person gets a single virtual slot holding the visitor's set meal, which is the
            // same set meal placed on the pass, and the fixed number "00000001".
            List<VirtualSlotInfo> virslots = new List<VirtualSlotInfo>();
            virslots.Add(new VirtualSlotInfo() { SetMeal = info.SetMeal });

            pass.Person = new PersonnelInfo()
            {
                IdentityNO = info.IdentityNO,
                IdentityType = info.IdentityType,
                Name = info.VisitorName,
                Sex = info.Sex,
                VirtualSlot = virslots,
                No = "00000001"
            };

            return pass;
        }
    }
}
