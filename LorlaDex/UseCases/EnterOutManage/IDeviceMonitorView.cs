/*
 * Declares a device-monitoring view that extends IObserver and is initialised with a list of
 * ParkingController devices.
 */
using System;
using System.Collections.Generic;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.EnterOutManage;


namespace LorlaDex.UseCases.EnterOutManage
{
    /// <summary>
    /// 设备监控界面接口类
    /// </summary>
    public interface IDeviceMonitorView : IObserver
    {
        void Init(List<ParkingController> lstDevice);
    }
}
