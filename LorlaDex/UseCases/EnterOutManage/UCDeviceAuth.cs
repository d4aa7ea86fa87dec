/*
 * Keeps a caller-supplied notifier and device-info manager; starting authorization asks that
 * manager for all parking controllers.
 */
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.Utility;

namespace LorlaDex.UseCases.EnterOutManage
{
    public class UCDeviceAuth
    {
        private INotifyMsg m_notifyToView;
        private IDeviceInfoManager m_parkingControllerManager;

        public UCDeviceAuth(INotifyMsg notifyView, IDeviceInfoManager parkingControllerMgr)
        {
            this.m_notifyToView = notifyView;
            this.m_parkingControllerManager = parkingControllerMgr;
        }

        public void StartDeviceAuth()
        {
            m_parkingControllerManager.GetAllParkingControllers();
        }
    }
}
