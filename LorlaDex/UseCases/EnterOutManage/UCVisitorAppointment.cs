/*
 * Passes visitor appointment operations (add, cancel, lookup by plate or by appointment number,
 * and list all) to IVisitorManager without checking or changing inputs or results.
 */
using LorlaDex.Entities.CredentialManage;
using LorlaDex.Entities.EnterOutManage;
using System.Collections.Generic;

namespace LorlaDex.UseCases.EnterOutManage
{
    /// <summary>
    /// 访客预约
    /// </summary>
   public class UCVisitorAppointment
    {
        private IVisitorManager m_VM;

        public UCVisitorAppointment(IVisitorManager VM)
        {
            m_VM = VM;
        }

        /// <summary>
        /// 添加预约
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public bool AddAppointment(VisitorAppointmentInfo info)
        {
            return m_VM.AddAppointment(info);
        }

        /// <summary>
        /// 取消预约
        /// </summary>
        /// <param name="AppointmentNo"></param>
        /// <returns></returns>
        public bool CancelAppointment(string AppointmentNo)
        {
            // Cancellation needs only the appointment number; the boolean result comes from the
            // manager.
            return m_VM.CancelAppointment(AppointmentNo);
        }
        public VisitorAppointmentInfo GetAppointmentByCarNO(string CarNO)
        {
            // Finds the appointment by the car number. The result when nothing matches is whatever
            // the manager returns.
            return m_VM.GetAppointmentByCarNO(CarNO);
        }
        public VisitorAppointmentInfo GetAppointmentByAppointmentNo(string AppointmentNo)
        {
            return m_VM.GetAppointmentByAppointmentNo(AppointmentNo);
        }
        public List<VisitorAppointmentInfo> GetAllVisitorAppointmentInfo()
        {
            return m_VM.GetAllVisitorAppointmentInfo();
        }

        public void GetProvinceAndSuffix()
        { 
        }
    }
}
