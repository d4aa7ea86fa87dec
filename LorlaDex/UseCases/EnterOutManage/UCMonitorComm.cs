/*
 * Relays parking-area occupancy and center-connection status to the monitoring views. The
 * constructor hooks the connection callback of the device-status use case, so each login status it
 * reports goes to the server-status view. Start pushes the current statistics of every area to the
 * parking-place view. It then registers a change callback with the area manager, so later updates
 * reach the same view one area at a time.
 */
using System.Collections.Generic;
using LorlaDex.Entities.OperatorManage;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.UseCases.Maintainance;

namespace LorlaDex.UseCases.EnterOutManage
{
    public class UCMonitorComm
    {
        private readonly IOnDutyManager m_onDutyManager;
        private readonly IOperator m_operatorManager;
        private readonly AbsBillManage m_billManager;
        private readonly IShowParkingPlaceView m_showParkingPlace;
        private readonly IAreaParkingPlaceManager m_ParkingPlace;
        private readonly IShowServerStatus m_showServerStatus;
        private UCDeviceStatus m_DeviceStatus;

        public UCMonitorComm(IOnDutyManager onDutyManager,
            IOperator operatorManager, AbsBillManage billManager,
            IShowParkingPlaceView showParkingPlace, IAreaParkingPlaceManager parkingplace, IShowServerStatus showServerStatus, UCDeviceStatus DeviceStatus)
        {
            this.m_onDutyManager = onDutyManager;
            this.m_operatorManager = operatorManager;
            this.m_billManager = billManager;
            this.m_showParkingPlace = showParkingPlace;
            m_ParkingPlace = parkingplace;
            this.m_showServerStatus = showServerStatus;
            this.m_DeviceStatus = DeviceStatus;
            // Registering here means connection-status reports reach ShowServerStatus as soon as
            // the object is built, before Start is ever called.
            this.m_DeviceStatus.CenterConnectCallBack = new Maintainance.CenterConnectStatusCallBack(CenterConnectCallBack);
        }

        public void CenterConnectCallBack(bool LoginStatus)
        {
            ShowServerStatus(LoginStatus);
        }

        public void Start()
        {
            StartAreaParkingPlaceMonitor();
        }

        private void Restart()
        {
        }

        /// <summary>
        /// Shows a full snapshot first and subscribes second, so the view has every area's figures
        /// before incremental updates start to arrive.
        /// </summary>
        private void StartAreaParkingPlaceMonitor()
        {
            List<AreaParkingPlaceStatisticsInfo> list = this.m_ParkingPlace.GetAllStatistics();
            list.ForEach(x =>
            {
                this.m_showParkingPlace.ShowParkingPlace(x);
            });
            // After this, each area whose statistics change is passed on by itself through
            // ShowParkingPlace rather than as a new full list.
            this.m_ParkingPlace.SetParkingPlaceChangedCallback(this.ShowParkingPlace);
        }

        private void ShowParkingPlace(AreaParkingPlaceStatisticsInfo area)
        {
            this.m_showParkingPlace.ShowParkingPlace(area);
        }

        public void ShowServerStatus(bool status)
        {
            this.m_showServerStatus.ShowServerStatus(status);
        }
    }
}
