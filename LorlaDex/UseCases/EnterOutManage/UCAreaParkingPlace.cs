/*
 * Keeps an in-memory cache of remaining parking places per area number, seeded from the manager at
 * construction and shared by caller threads and two background loops. Update methods change cached
 * counts, persist through the manager and flag the area. The download loop then pushes flagged or
 * stale counts to entry-capable controllers. The request loop asks the central service for counts,
 * either right away for a queued controller or after 10 idle seconds, and feeds changed values
 * back through UpdateAreaParkingPlace. The start methods launch the loops, and the stop methods
 * only clear their flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorlaDex.Entities.EnterOutManage;
using System.Threading;
using System.Collections;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.Utility;
using LorlaDex.Entities.Task;
using LorlaDex.Entities.CredentialManage;
using System.Collections.Concurrent;
using Newtonsoft.Json;

namespace LorlaDex.UseCases.EnterOutManage
{
    public class UCAreaParkingPlace
    {
        private IAreaParkingPlaceManager m_ParkingPlace;
        private IParkingControllerProxy m_Proxy;
        private IDeviceInfoManager m_Device;
        private ISyncProxy m_SyncProxy;

        private Thread _thread;
        private Thread _requestthread;
        private bool _threadRunning = false;
        private bool _requestthreadRunning = false;
        /// <summary>
        /// Keyed by area number; its entries are changed in place by the update methods and read by
        /// DownLoadProcess.
        /// </summary>
        private ConcurrentDictionary<string, AreaParkingPlaceInfo> m_BufferList = new ConcurrentDictionary<string, AreaParkingPlaceInfo>();
        private ConcurrentQueue<ParkingController> _queue = new ConcurrentQueue<ParkingController>();
        /// <summary>
        /// Starts at construction time, so the first idle center request comes about 10 seconds
        /// after the request loop starts.
        /// </summary>
        private DateTime _lastRequestTime = DateTime.Now;

        public UCAreaParkingPlace(IAreaParkingPlaceManager parkingplace, IParkingControllerProxy proxy, IDeviceInfoManager device
            , ISyncProxy syncproxy)
        {
            m_ParkingPlace = parkingplace;
            m_Proxy = proxy;
            m_Device = device;
            m_SyncProxy = syncproxy;

            // TryAdd keeps the first entry if two areas share a number.
            List<AreaParkingPlaceInfo> arealist = m_ParkingPlace.GetAllAreaParkingPlaceInfo();
            foreach (var single in arealist)
            {
                m_BufferList.TryAdd(single.AreaInfo.No, single);
            }
        }

        public bool UpdateParkingPlaceStatistics(AreaParkingPlaceStatisticsInfo info)
        {
            AreaParkingPlaceInfo result = null;
            // If the key maps to a null value, neither branch runs and only the manager update
            // happens.
            bool found = m_BufferList.TryGetValue(info.AreaInfo.No, out result);
            if (result != null)
            {
                result.RemainParkingPlace = info.RemainParkingPlace;
                // Makes the download loop send this area on its next pass, within its 5-second
                // minimum gap.
                result.NeedDownLoadImmediately = true;
            }
            else if (found == false && result == null)
            {
                // A new entry has a default DownLoadTime, so the download loop's one-minute rule
                // selects it on its next pass.
                m_BufferList.TryAdd(info.AreaInfo.No, new AreaParkingPlaceInfo()
                {
                    AreaInfo = new Area() { No = info.AreaInfo.No },
                    RemainParkingPlace = info.RemainParkingPlace
                });
            }
            // The manager is called whichever cache branch ran.
            return m_ParkingPlace.UpdateParkingPlaceStatistics(info);
        }

        public List<AreaParkingPlaceStatisticsInfo> GetAllStatistics()
        {
            return m_ParkingPlace.GetAllStatistics();
        }

        public void StartDownLoadThread()
        {
            // A background thread does not keep the process alive at shutdown.
            _thread = new Thread(new ThreadStart(() => { DownLoadProcess(); }));
            _thread.IsBackground = true;
            _threadRunning = true;
            _thread.Start();
        }

        public void StartRequestCenter()
        {
            _requestthread = new Thread(new ThreadStart(() => { RequestProcess(); }));
            _requestthread.IsBackground = true;
            _requestthreadRunning = true;
            _requestthread.Start();
        }

        public void StopDownLoadThread()
        {
            // Only clears the flag; the loop ends after its current pass and the thread is not
            // joined.
            _threadRunning = false;
            EnvironmentInfo.Log.WriteInfoLog("停止下载车位数线程！");
        }

        public void StopRequestCenter()
        {
            _requestthreadRunning = false;
            EnvironmentInfo.Log.WriteInfoLog("停止请求车位数线程！");
        }

        public void RequestProcess()
        {
            while (_requestthreadRunning)
            {
                // A devId of 0 means no controller was queued, or a null one was. Then a request
                // is made only if 10 seconds have passed: with the last request 5 seconds ago it
                // sleeps 50 ms and retries, and at 11 seconds it asks with ID 0.
                uint devId = 0;
                ParkingController device;
                if (_queue.TryDequeue(out device))
                {
                    if (device != null)
                        devId = device.ID;
                }

                if (devId == 0)
                {
                    if (_lastRequestTime >= DateTime.Now.AddSeconds(-10))
                    {
                        Thread.Sleep(50);
                        continue;
                    }
                }
                var list = m_SyncProxy.AreaParkingPlaceRequest(devId);
                var str = Newtonsoft.Json.JsonConvert.SerializeObject(list);
                EnvironmentInfo.Log.WriteDebugLog("请求中心车位数:" + str);
                if (list != null && list.Count > 0)
                {
                    foreach (var item in list)
                    {
                        AreaParkingPlaceInfo info = null;
                        if (m_BufferList.TryGetValue(item.AreaNo, out info))
                        {
                            // Only changed counts are written back, so repeated identical answers
                            // cause no extra download or persist.
                            if (info != null && info.RemainParkingPlace != item.AreaRemainParkingPlace)
                            {
                                UpdateAreaParkingPlace(new AreaParkingPlaceInfo()
                                {
                                    AreaInfo = new Area() { No = item.AreaNo },
                                    RemainParkingPlace = item.AreaRemainParkingPlace,
                                    UpdateTime = DateTime.Now
                                });
                            }
                        }
                        else
                        {
                            EnvironmentInfo.Log.WriteErrorLog("请求中心车位数后从线程安全集合获取缓存数据失败！");
                            // The area is not in the cache, so UpdateAreaParkingPlace only
                            // persists it and adds no entry for the download loop.
                            UpdateAreaParkingPlace(new AreaParkingPlaceInfo()
                            {
                                AreaInfo = new Area() { No = item.AreaNo },
                                RemainParkingPlace = item.AreaRemainParkingPlace,
                                UpdateTime = DateTime.Now
                            });
                        }
                    }
                }
                // Any request, device-triggered ones included, restarts the 10-second idle timer.
                _lastRequestTime = DateTime.Now;
                Thread.Sleep(50);
            }
        }

        public void DownLoadProcess()
        {
            while (_threadRunning)
            {
                try
                {
                    // ToArray takes a snapshot, so entries added by other threads during the pass
                    // do not affect this enumeration.
                    foreach (var item in m_BufferList.ToArray())
                    {
                        if (item.Value != null)
                        {
                            // An entry is due once a minute or when flagged, but never within 5
                            // seconds of its last download. For example, an entry flagged 3
                            // seconds after a download waits 2 more seconds.
                            if (item.Value.DownLoadTime < DateTime.Now.AddMinutes(-1) || item.Value.NeedDownLoadImmediately)
                            {
                                if (item.Value.DownLoadTime < DateTime.Now.AddSeconds(-5))
                                {
                                    DownLoadParkingPlace(item.Value);
                                    EnvironmentInfo.Log.WriteDebugLog("下载车位数:" + item.Value.AreaInfo.No + "车位数" + item.Value.RemainParkingPlace);
                                    // The time is stamped after DownLoadParkingPlace returns,
                                    // which includes its 50 ms per-device pauses.
                                    item.Value.DownLoadTime = DateTime.Now;
                                    item.Value.NeedDownLoadImmediately = false;
                                }
                            }
                        }

                    }
                }
                catch (Exception ex)
                {
                    // An exception ends the rest of this pass. The failing entry keeps its old
                    // DownLoadTime and flag, so it is tried again on the next pass.
                    EnvironmentInfo.Log.WriteErrorLog("下载剩余车位发生异常：" + ex.ToString());
                }
                Thread.Sleep(50);
            }
        }

        public AreaParkingPlaceStatisticsInfo GetStatisticsByAreaNO(string AreaNO)
        {
            return m_ParkingPlace.GetStatisticsByAreaNO(AreaNO);
        }

        public bool UpdateAreaParkingPlace(AreaParkingPlaceInfo info)
        {
            AreaParkingPlaceInfo result = null;
            // Unlike UpdateParkingPlaceStatistics, an area missing from the cache is not added
            // here.
            m_BufferList.TryGetValue(info.AreaInfo.No, out result);
            if (result != null)
            {
                result.RemainParkingPlace = info.RemainParkingPlace;
                result.NeedDownLoadImmediately = true;
            }

            return m_ParkingPlace.UpdateAreaParkingPlace(info);
        }

        public AreaParkingPlaceInfo GetAreaParkingPlaceByDeviceID(uint DeviceID)
        {
            return m_ParkingPlace.GetAreaParkingPlaceByDeviceID(DeviceID);
        }

        public List<uint> GetDeviceIDByPlaceArea(string AreaNO)
        {
            return m_ParkingPlace.GetDeviceIDByPlaceArea(AreaNO); 
        }

        public void DownLoadParkingPlace(AreaParkingPlaceInfo info)
        {
            // For a schedule area, the count goes to every entry-capable controller from
            // GetScheduleAreaDevice, not to the area's own devices, and the method returns without
            // the final log.
            if (m_ParkingPlace.CheckIsScheduleArea(info.AreaInfo.No))
            {
                List<ParkingController> list = m_ParkingPlace.GetScheduleAreaDevice();
                if (list != null && list.Count > 0)
                {
                    foreach (var item in list)
                    {
                        // Exit-only controllers are skipped, because the count is only sent to
                        // devices with an entry side.
                        if (item.EnterOutType == EnumDeviceEntryType.Enter ||
                                    item.EnterOutType == EnumDeviceEntryType.EnterOut)
                        {

                            m_Proxy.DownLoadParkingPlace(item, info.RemainParkingPlace);
                            Thread.Sleep(50);
                        }
                    }
                }
                return;
            }

            List<uint> deviceID = new List<uint>();
            // Prefers the devices on the cached Area. A non-null but empty list sends nothing and
            // does not fall back to the lookup by area number.
            if (info.AreaInfo != null && info.AreaInfo.Devices != null)
            {
                foreach (var device in info.AreaInfo.Devices)
                    deviceID.Add(device.ID);
            }
            else
            {
                deviceID = m_ParkingPlace.GetDeviceIDByPlaceArea(info.AreaInfo.No);
            }
            for (int i = 0; i < deviceID.Count; i++)
            {
                // Fetches the whole controller list for each ID. IDs with no matching controller
                // are skipped, but the loop still pauses 50 ms for them.
                ParkingController device = m_Device.GetAllParkingControllers().Find(x => x.ID == deviceID[i]);
                if (device != null)
                {
                    if (device.EnterOutType == EnumDeviceEntryType.Enter ||
                        device.EnterOutType == EnumDeviceEntryType.EnterOut)
                    {

                        m_Proxy.DownLoadParkingPlace(device, info.RemainParkingPlace);
                    }
                }
                Thread.Sleep(50);
            }
            EnvironmentInfo.Log.WriteDebugLog("下载车位数执行完毕！");
        }

        public void EnterOutProcessRequestCenter(ParkingController pc)
        {
            // The request loop dequeues one controller per iteration and calls the center at once
            // with its ID, skipping the 10-second wait.
            _queue.Enqueue(pc);
        }

        /// <summary>
        /// 事物锁
        /// </summary>
        private static object lockobj = new object();
        /// <summary>
        /// Registration is passed straight to the manager; this class does not call the callback
        /// itself.
        /// </summary>
        public void SetParkingPlaceChangedCallback(Action<AreaParkingPlaceStatisticsInfo> callback)
        {
            m_ParkingPlace.SetParkingPlaceChangedCallback(callback);
        }
    }
}
