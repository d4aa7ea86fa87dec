/*
 * Manages the monitoring screen's video panes and device status panel for parking controllers and
 * their cameras. A map keyed by camera IP holds each open VideoSource, and each path that opens
 * one first binds it to the video view and then to the proxy. New sources added through
 * VideoSourceAdd and removals through CloseVideo save a snapshot of the whole map to the video
 * source manager. Start rebuilds the panes from the saved snapshot, or from the controller list
 * when nothing is saved, then sets up the device view and registers it with the state manager.
 * SyncStartVideoMonitor reacts to a device by posting work to the view's UI context, where a free
 * pane from 1 to 6 is picked.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.Maintainance;

namespace LorlaDex.UseCases.EnterOutManage
{
    public class UCMonitor: IHDMIScreen
    {
        /// <summary>
        /// Serves both the full device list (GetAll, used to find cameras by ParentDeviceID) and
        /// the parking controller list.
        /// </summary>
        private readonly IDeviceInfoManager m_parkingControllerManager;
        private readonly IParkingControllerParamManager m_parkingControllerParamManager;
        private readonly IVideoSourceManager m_videoSourceMgr;
        private readonly StateManager m_stateManager;
        private readonly IVideoSourceProxy m_videoSourceProxy;
        private readonly IDeviceMonitorView m_deviceMonitorView;
        private readonly IVideoView m_videoView;
        /// <summary>
        /// Holds only the ParkingController entries found at construction; it is not refreshed
        /// later.
        /// </summary>
        private List<DeviceInfo> m_ListParkingController;

        //Key: camera ip, value: video source
        private ConcurrentDictionary<string, VideoSource> m_lstVideoSource = new ConcurrentDictionary<string, VideoSource>();

        public UCMonitor(IDeviceInfoManager parkingControllerManager,
                                    IParkingControllerParamManager parkingControllerParamManager,
                                    IVideoSourceManager videoSourceMgr,
                                    StateManager stateManager, IVideoSourceProxy proxy, IDeviceMonitorView deviceMonitorView, IVideoView videoView)
        {

            m_parkingControllerManager = parkingControllerManager;
            m_parkingControllerParamManager = parkingControllerParamManager;
            m_videoSourceMgr = videoSourceMgr;
            m_stateManager = stateManager;
            m_videoSourceProxy = proxy;
            m_deviceMonitorView = deviceMonitorView;
            m_videoView = videoView;
            // The as-cast yields null for any other device type, so FindAll keeps only parking
            // controllers.
            m_ListParkingController = m_parkingControllerManager.GetAll().FindAll(x => (x as ParkingController) != null);
            m_parkingControllerParamManager.GetAll();
        }

        public void SwitchVideoSource(DeviceInfo camera, int index, IntPtr pbxHandle)
        {
            // Lookup is by value rather than by key, scanning every open source for this camera
            // IP.
            var keyValuePair = m_lstVideoSource.FirstOrDefault(x => x.Value.CamreaIp == camera.IP);
            VideoSource vs = keyValuePair.Value;
            int channel = 0;
            // The camera's parent controller supplies the stream IPAddress and is passed to the
            // view with the new source.
            var parentController = m_parkingControllerManager.GetAllParkingControllers().Find(x => x.ID == camera.ParentDeviceID);
            if (vs != null)
            {
                // The camera is already shown in the requested pane, so nothing is reopened.
                if (vs.DisplayHandler == pbxHandle)
                {
                    return;
                }

                // Moving a camera to another pane closes its old stream and old pane first, and
                // the new source then reuses the old channel number.
                m_videoSourceProxy.CloseVideoSource(vs);
                m_videoView.CloseVideo(vs.DisplayIndex);
                m_lstVideoSource.TryRemove(camera.IP, out vs);
                channel = vs.Channel;
            }
            else
            {
                // A camera that is not yet open gets channel 0 when its controller has no open
                // source. Otherwise it gets the opposite of the highest channel in use: a highest
                // channel of 0 gives 1, and a highest channel of 1 or more gives 0.
                var sourceOfController = m_lstVideoSource.FirstOrDefault(x => x.Value.MasterID == parentController.ID);
                if (sourceOfController.Value != null)
                {
                    channel = m_lstVideoSource.Where(_vs => _vs.Value.MasterID == parentController.ID).Select(_vs => _vs.Value.Channel).Max();
                    if (channel >= 1)
                    {
                        channel = 0;
                    }
                    else
                    {
                        channel = 1;
                    }
                }
            }
            // A fresh object is built rather than changing the removed one, so DisplayIndex and
            // DisplayHandler point to the newly chosen pane.
            vs = new VideoSource
            {
                CamreaIp = camera.IP,
                Name = camera.Name,
                IPAddress = parentController.IP,
                DisplayIndex = index,
                DisplayHandler = pbxHandle,
                MasterID = camera.ParentDeviceID,
                Channel = channel
            };

            //设置名称，IP地址 摄像头通道             
            m_videoView.SetSource(vs, parentController);

            m_videoSourceProxy.OpenVideoSource(vs);
            // Reopening a camera that was removed above counts as a new addition, so the saved
            // snapshot is rewritten.
            VideoSourceAdd(vs);
        }

        /// <summary>
        /// Adds the source only when no open source has the same camera IP. On success it saves a
        /// full copy of the map's values, so the saved list always matches the whole current set
        /// rather than only the change.
        /// </summary>
        private void VideoSourceAdd(VideoSource vs)
        {
            var keyValuePair = m_lstVideoSource.FirstOrDefault(x => x.Value.CamreaIp == vs.CamreaIp);
            if (keyValuePair.Value == null)
            {
                m_lstVideoSource.TryAdd(vs.CamreaIp, vs);
                // Copies the values into a new list before handing them to the manager.
                List<VideoSource> lstVS = new List<VideoSource>();
                lstVS.AddRange(m_lstVideoSource.Values);
                m_videoSourceMgr.AddVideoSource(lstVS);
            }
        }

        /// <summary>
        /// Stops the stream and clears its pane, removes the entry under its camera IP, and saves
        /// the remaining set. The snapshot is saved even when no entry was removed.
        /// </summary>
        public void CloseVideo(VideoSource videoSource)
        {
            m_videoSourceProxy.CloseVideoSource(videoSource);
            m_videoView.CloseVideo(videoSource.DisplayIndex);
            m_lstVideoSource.TryRemove(videoSource.CamreaIp, out videoSource);
            List<VideoSource> lstVS = new List<VideoSource>();
            lstVS.AddRange(m_lstVideoSource.Values);
            m_videoSourceMgr.AddVideoSource(lstVS);
        }

        /// <summary>
        /// Video panes are built before the device view is set up and registered as an observer.
        /// </summary>
        public void Start()
        {
            StartVideoMonitor();
            StartDeviceMonitor();
        }

        /// <summary>
        /// Sets up the device view again from the current controller list without registering it
        /// with the state manager a second time.
        /// </summary>
        private void Restart()
        {
            m_deviceMonitorView.Init(m_parkingControllerManager.GetAllParkingControllers());
        }
        //同步视频监控界面。
        public void SyncStartVideoMonitor(DeviceInfo dev)
        {
            //若视频数量大于等于6 ，则不进行处理
            int ncount = m_lstVideoSource.Count;
            // Six matches the six panes that GetDisplayIndex can hand out.
            if (ncount >= 6)
                return;

            // A controller opens each of its cameras that is not yet shown, while a camera is
            // handled alone below.
            ParkingController controller = dev as ParkingController;
            if (controller != null)
            {
                //获取当前控制器的最大视频通道
                int maxChannel = 0;
                KeyValuePair<string, VideoSource> keyValuePair = m_lstVideoSource.FirstOrDefault(x => x.Value.MasterID == dev.ID);
                if (keyValuePair.Value != null)
                {
                    maxChannel = m_lstVideoSource.Where(vs => vs.Value.MasterID == dev.ID).Select(vs => vs.Value.Channel).Max();
                }
                // A highest channel of 1 or more means the controller already uses its second
                // channel, so no more cameras are opened for it.
                if (maxChannel >= 1)
                {
                    return;
                }

                var m = m_parkingControllerManager.GetAll().Where(cm => cm.ParentDeviceID == dev.ID && (cm.enumDeviceType == enumDeviceType.CAMERA || cm.enumDeviceType == enumDeviceType.CAMERA_DEPEND2));
                foreach (DeviceInfo subDev in m)
                {
                    var pair = m_lstVideoSource.FirstOrDefault(x => x.Value.CamreaIp == subDev.IP);
                    if (pair.Value == null)
                    {
                        // Each camera gets its own callback on the view's UI context. The
                        // callbacks share the captured maxChannel, so the first one to run uses
                        // the current value and increments it for the next; starting from 0, two
                        // cameras get channels 0 and 1.
                        m_videoView.GetUIContext().Post(new SendOrPostCallback(obj =>
                        {
                            // The free pane is picked when the callback runs, after earlier
                            // callbacks have added their sources, so two cameras do not take the
                            // same pane.
                            int displayIndex = GetDisplayIndex();
                            if (displayIndex == 0)//没有空闲的显示窗口
                            {
                                return;
                            }
                            VideoSource vs = new VideoSource
                            {
                                CamreaIp = subDev.IP,
                                DisplayIndex = displayIndex,
                                Name = dev.Name,
                                IPAddress = controller.IP,
                                MasterID = dev.ID,
                                Channel = maxChannel++
                            };
                            //设置名称，IP地址 摄像头通道             
                            m_videoView.SetSource(vs, controller);
                            m_videoSourceProxy.OpenVideoSource(vs);
                            // The camera name is not used here; the pane is labelled with the
                            // controller's Name.
                            VideoSourceAdd(vs);

                        }), null);
                    }
                }
            }
            else if (dev.enumDeviceType == enumDeviceType.CAMERA || dev.enumDeviceType == enumDeviceType.CAMERA_DEPEND2)
            {
                //摄像机在停车控制器的时候： 用于视频事件的处理
                ParkingController parentController = m_parkingControllerManager.GetAllParkingControllers().Find(x => x.ID == dev.ParentDeviceID);
                // A camera without a known parent controller cannot be given an IPAddress, so it
                // is ignored.
                if (parentController == null)
                {
                    return;
                }

                // Set difference: the camera IPs of open sources under this controller, minus the
                // IPs of cameras the device list still places under it. What remains is sources
                // whose camera has left the controller.
                List<string> lstIp = m_lstVideoSource.Where(vs => vs.Value.MasterID == dev.ParentDeviceID).Select(vs => vs.Value.CamreaIp)//获取停车控制器下面已不属于其摄像机的视频源ip列表
                                .Except(m_parkingControllerManager.GetAll().Where(cm => cm.ParentDeviceID == dev.ParentDeviceID && (cm.enumDeviceType == enumDeviceType.CAMERA || cm.enumDeviceType == enumDeviceType.CAMERA_DEPEND2)).Select(cm => cm.IP))
                                .ToList();

                if (lstIp.Count > 0&&lstIp[0]!=null)
                {
                    // The stale source keeps its pane and channel but is bound to the new camera.
                    // It is reopened, then stored again under dev.IP with CamreaIp changed to
                    // match, so the map key stays equal to CamreaIp.
                    m_videoView.GetUIContext().Post(new SendOrPostCallback(obj =>
                    {
                        //查找到相应的摄像机视频事件
                        var pair = m_lstVideoSource.FirstOrDefault(x => x.Value.CamreaIp == lstIp[0]);
                        if (pair.Value != null)
                        {
                            VideoSource vs = pair.Value;
                            m_videoView.SetSource(vs, parentController);
                            m_videoSourceProxy.OpenVideoSource(vs);
                            m_lstVideoSource.TryRemove(pair.Key, out vs);
                            vs.CamreaIp = dev.IP;
                            m_lstVideoSource.TryAdd(vs.CamreaIp, vs);
                        }
                    }), null);
                    // Only the first stale source is reused, and no new pane is opened for this
                    // camera.
                    return;
                }

                // A camera that is already shown needs no action.
                if (m_lstVideoSource.FirstOrDefault(x => x.Value.CamreaIp == dev.IP).Value != null)
                    return;
                int maxChannel = 0;
                var kval = m_lstVideoSource.FirstOrDefault(x => x.Value.MasterID == dev.ParentDeviceID);
                if (kval.Value != null)
                {
                    maxChannel = m_lstVideoSource.Where(vs => vs.Value.MasterID == dev.ParentDeviceID).Select(vs => vs.Value.Channel).Max();
                }
                // Same rule as for controllers: a highest channel of 1 or more under the parent
                // means no further camera is added.
                if (maxChannel >= 1)
                {
                    return;
                }
                m_videoView.GetUIContext().Post(new SendOrPostCallback(obj =>
                {
                    // If all six panes are taken when the callback runs, the camera is skipped.
                    int displayIndex = GetDisplayIndex();
                    if (displayIndex == 0)//没有空闲的显示窗口
                    {
                        return;
                    }
                    VideoSource vs2 = new VideoSource
                    {
                        CamreaIp = dev.IP,
                        DisplayIndex = displayIndex,
                        Name = dev.Name,
                        IPAddress = parentController.IP,
                        MasterID = dev.ParentDeviceID,
                        Channel = maxChannel++
                    };
                    //设置名称，IP地址 摄像头通道             
                    m_videoView.SetSource(vs2, parentController);
                    m_videoSourceProxy.OpenVideoSource(vs2);
                    // VideoSourceAdd does the final duplicate check and saves the snapshot.
                    VideoSourceAdd(vs2);
                }), null);
            }
        }

        /// <summary>
        /// 返回从1开始的未被使用的最小显示序号，没有未被使用的序号时返回0
        /// </summary>
        /// <returns></returns>
        private int GetDisplayIndex()
        {
            // This starting value is always replaced by the result of Min below.
            int index = 1;
            List<int> nullIndexList = new List<int> { 1, 2, 3, 4, 5, 6 };

            foreach (var item in m_lstVideoSource)
            {
                // Remove drops one matching entry and leaves the list unchanged for indexes
                // outside 1 to 6.
                nullIndexList.Remove(item.Value.DisplayIndex);
            }
            // Returns the smallest free pane. For example, panes 1, 2 and 4 in use leave {3, 5,
            // 6}, giving 3. When all six are used the list is empty, and DefaultIfEmpty supplies
            // 0.
            index = nullIndexList.DefaultIfEmpty().Min();
            return index;
        }

        public void StartVideoMonitor()
        {
            //获取所有的站点下的设备信息
            List<ParkingController> pkcs = m_parkingControllerManager.GetAllParkingControllers();
            //获取已保存的视频源。
            var lstVs = m_videoSourceMgr.GetVideoSource();
            // A saved set takes priority, and sources whose controller no longer exists are
            // skipped. TryAdd keeps the first source when two saved entries share a camera IP.
            if (lstVs.Count > 0)
            {
                //restart apply the previous settings.
                foreach (var vs in lstVs)
                {
                    ParkingController pkc = pkcs.Find(x => x.ID == vs.MasterID);
                    if (pkc != null)
                    {
                        m_videoView.SetSource(vs, pkc);
                        m_videoSourceProxy.OpenVideoSource(vs);
                        m_lstVideoSource.TryAdd(vs.CamreaIp, vs);// IP
                    }
                }
            }
            else
            {
                //获取站点或站点下的摄像头设备信息
                int displayIndex = 1;
                for (int i = 0; i < pkcs.Count; i++)
                {
                    // At most the first six controllers get panes.
                    if (i < 6)
                    {
                        //查询站点下有没有摄像机设备，如果有，则定义相应摄像机的视频
                        List<DeviceInfo> subs = pkcs[i].SubDeviceInfos.FindAll(x => x.enumDeviceType == enumDeviceType.CAMERA || x.enumDeviceType == enumDeviceType.CAMERA_DEPEND2);//获取站点下的设备
                        if (subs.Count > 0)
                        {
                            //站点下有摄像机的情况
                            int channel = 0;//0代表默认值 
                            foreach (var item in subs)
                            {
                                VideoSource vs = new VideoSource
                                {
                                    CamreaIp = item.IP,
                                    DisplayIndex = displayIndex,
                                    Name = item.Name,
                                    IPAddress = pkcs[i].IP,
                                    MasterID = pkcs[i].ID,
                                    Channel = channel
                                };

                                m_videoView.SetSource(vs, pkcs[i]);
                                m_videoSourceProxy.OpenVideoSource(vs);
                                m_lstVideoSource.TryAdd(vs.CamreaIp, vs);//IP
                                displayIndex++;
                                channel++;
                            }
                        }
                        else
                        {
                            // A controller with no camera still gets a pane labelled "IPCAM",
                            // using the controller's own IP as the camera IP and as the key.
                            VideoSource vs = new VideoSource
                            {
                                DisplayIndex = displayIndex,
                                Name = "IPCAM",
                                CamreaIp = pkcs[i].IP,
                                IPAddress = pkcs[i].IP,
                                MasterID = pkcs[i].ID,
                                Channel = 0
                            };
                            m_videoView.SetSource(vs, pkcs[i]);
                            m_videoSourceProxy.OpenVideoSource(vs);
                            m_lstVideoSource.TryAdd(vs.CamreaIp, vs);//IP
                            // Sources built on this path are not saved to the video source manager
                            // here.
                            displayIndex++;
                        }
                    }
                }
            }
        }
        private void StartDeviceMonitor()
        {
            m_deviceMonitorView.Init(m_parkingControllerManager.GetAllParkingControllers());
            // Registers the device view so that later calls to StateChanged reach it through the
            // state manager.
            m_stateManager.AddObserver(m_deviceMonitorView);
        }

        /// <summary>
        /// Forwards a controller status update to the state manager.
        /// </summary>
        public void StateChanged(ParkingController state)
        {
            m_stateManager.OnStateChanged(state);
        }

        public void Connect()
        {
            // Only the map is emptied before the panes are rebuilt from the saved snapshot or from
            // the controller list; streams are not closed here.
            m_lstVideoSource.Clear();
            StartVideoMonitor();
        }

        public void DisConnect()
        {
            // Does the same as Connect: the map is emptied and the panes are rebuilt.
            m_lstVideoSource.Clear();
            StartVideoMonitor();
        }
    }
}
