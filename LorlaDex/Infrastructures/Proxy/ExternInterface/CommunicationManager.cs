/*
 * Starts and supervises the park box's network links, both to the center server and to field
 * controllers, as a startup task. Execute sets up the shared PRIREBEXNetParkBox singleton and
 * opens the server ports. It then starts a background thread that opens the client ports toward
 * the configured center IP, or falls back to ReconnectCenter's 3-second retry loop. After that,
 * connection callbacks from the box drive online and offline handling: a center drop stops uploads
 * and starts a reconnect, and a device drop marks that controller offline. The box and the
 * settings reader are static, so the static helpers depend on the constructor and Execute having
 * run.
 */
namespace LorlaDex.Infrastructures.Proxy.ExternInterface
{
    using FenneTec.PRIREBEXNetBase;
    using FenneTec.PRIREBEXNetParkBox;
    using LorlaDex.Entities.EnterOutManage;
    using LorlaDex.Entities.Utility;
    using LorlaDex.Infrastructures.Utility;
    using LorlaDex.UseCases.EnterOutManage;
    using LorlaDex.UseCases.Maintainance;
    using LorlaDex.UseCases.Task;
    using System;
    using System.Configuration;
    using System.Diagnostics;
    using System.Text;
    using System.Threading;

    public class CommunicationManager : IStartupTask
    {
        /// <summary>
        /// Shared by the static helpers and the instance methods. It stays null until Execute or
        /// Init assigns the singleton, and the null checks in Init, CheckSvrConn, Stop and
        /// StopConnectTest rely on that.
        /// </summary>
        private static PRIREBEXNetParkBox _box = null;

        private readonly UCMonitorComm _ucMonitor;

        private readonly UCDeviceStatus _deviceStatus;

        private readonly UCUploadLogs _ucUploadlogs;

        private readonly UCDebugMode _ucDebugMode;

        private readonly UCAreaParkingPlace _ucAreaParkingPlace;

        /// <summary>
        /// Static so the static StartClient can read CenterIP. Only the constructor assigns it, so
        /// an instance must exist before StartClient is called with an empty IP.
        /// </summary>
        private static ISetting _dbSetting;

        private readonly IParkingControllerProxy m_Proxy;

        private readonly Thread _thread;

        public CommunicationManager()
        {
            this._ucMonitor = EnvironmentInfo.Dependency.ResolveType<UCMonitorComm>();
            this._deviceStatus = EnvironmentInfo.Dependency.ResolveType<UCDeviceStatus>();
            this._ucUploadlogs = EnvironmentInfo.Dependency.ResolveType<UCUploadLogs>();
            this._ucDebugMode = EnvironmentInfo.Dependency.ResolveType<UCDebugMode>();
            this._ucAreaParkingPlace = EnvironmentInfo.Dependency.ResolveType<UCAreaParkingPlace>();
            _dbSetting = EnvironmentInfo.Dependency.ResolveType<ISetting>();
            this.m_Proxy = EnvironmentInfo.Dependency.ResolveType<IParkingControllerProxy>();
            // The thread is only created here. Execute starts it after _box is assigned, because
            // StartClient dereferences _box. If the first attempt succeeds, the device is
            // announced online; otherwise the thread stays inside ReconnectCenter until a
            // connection succeeds.
            this._thread = new Thread(delegate () {
                if (StartClient(""))
                {
                    UCDeviceRegister.UpLoadDeviceAskOnLine();
                }
                else
                {
                    ReconnectCenter();
                }
            });
            // A background thread does not keep the process alive at shutdown, even while it is
            // still retrying.
            this._thread.IsBackground = true;
        }

        public void Execute()
        {
            PRIREBEXGlobalIOCSetting.Instance().Container = DependencyManage.Instance().GetIocContainer();
            _box = PRIREBEXNetParkBox.Instance();
            // The callbacks are held in static fields so the delegates stay referenced for as long
            // as the box may invoke them. Init also reuses _connNotify.
            _connNotify = new prireBex_ConnectionNotify(ConnectionNotify_Callback);
            _authorizeNotify = new prireBex_AuthorizeNotify(AuthorizeCallback);

            // Keeps the executable's directory, including its trailing backslash, then appends
            // Auth\. For example, C:\App\LorlaDex.exe becomes C:\App\ and then C:\App\Auth\.
            StringBuilder ocxDllPath = new StringBuilder(Process.GetCurrentProcess().MainModule.FileName);
            ocxDllPath = ocxDllPath.Remove(ocxDllPath.ToString().LastIndexOf(@"\") + 1, ocxDllPath.Length - ocxDllPath.ToString().LastIndexOf(@"\") - 1);
            ocxDllPath.AppendFormat(@"Auth\");
            _box.InitEldetiaPath(ocxDllPath.ToString()); 

            // A missing key gives null, which Convert.ToBoolean turns into false. Text that is not
            // a boolean throws FormatException out of Execute.
            bool isDebugMode = Convert.ToBoolean(ConfigurationManager.AppSettings["PRIREBEXDeBugMode"]);//为true可在星网连接监测软件看到信息
            _box.InitTCPIP(isDebugMode, 0x10, 0x20, "", true, _connNotify);
            PRIREBEXNetParkBox.SetAuthorizeCallback(_authorizeNotify);//设置授权回调
            this.m_Proxy.SetDevActiveList();
            _box.setDeviceInfo(EnvironmentInfo.BoxID, EnvironmentInfo.IP, EnvironmentInfo.Mac);
            // Server ports are opened before the client thread starts. StartServer's return value
            // is ignored here, so a port failure shows up only in its log line.
            StartServer();
            this._thread.Start();
            UpLoadManager uploadManager = UpLoadManager.Instance;
            uploadManager.Start();
            DownLoadThreadManager downLoadThreadManager = DownLoadThreadManager.Instance;
            downLoadThreadManager.Create();
            downLoadThreadManager.Start();
            this._ucAreaParkingPlace.StartRequestCenter();
            this._ucAreaParkingPlace.StartDownLoadThread();
            this._ucUploadlogs.Start();
            CommHelper.PrintWaterStringWithThread();
            // Debug-mode setup and update reporting each run on their own background thread, so
            // Execute returns without waiting on them.
            Thread task = new Thread(x => this._ucDebugMode.SetDevicesDebugMode()) { IsBackground = true };
            task.Start();
            new Thread(UCUpdateResult.ReportLastUpdate) { IsBackground = true }.Start();
        }

        private void AuthorizeCallback(string ip, bool bPass)
        {
            this._deviceStatus.SetControllerApproveState(ip, bPass);
        }

        /// <summary>
        /// Returns true only when every port from GetAllClientPort starts. Any exception, including
        /// one from a null _box or _dbSetting, is logged and turned into false.
        /// </summary>
        public static bool StartClient(string IP = "")
        {
            try
            {
                // A null or empty argument means the center IP stored under the CenterIP setting
                // is used.
                if (string.IsNullOrEmpty(IP))
                    IP = _dbSetting.Get("CenterIP");
                _box.setServerIP(IP);//设置服务器IP 

                bool result = false;
                // A failure on the broadcast port is only logged. It does not change the return
                // value, because result is never read afterwards.
                if (EnvironmentInfo.IsStrartBroadcastPort)
                {
                    result = _box.StartClient(EnvironmentInfo.ClientPort19027, 204800) == 1;
                    if (!result)
                    {
                        EnvironmentInfo.Log.WriteInfoLog(string.Format("启动客户端端口:{0}失败", EnvironmentInfo.ClientPort19027));
                    }
                }

                foreach (ushort port in EnvironmentInfo.GetAllClientPort())
                {
                    // The first port that fails ends the loop with false, and the ports after it
                    // are not attempted.
                    if (_box.StartClient(port, 204800) != 1)
                    {
                        EnvironmentInfo.Log.WriteInfoLog(string.Format("启动客户端端口:{0}失败", port));
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteErrorLog(ex);
                return false;
            }
        }

        public static bool StartServer()
        {
            try
            {
                bool result = false;
                if (EnvironmentInfo.IsStrartBroadcastPort)
                {
                    result = _box.StartServer(EnvironmentInfo.ClientPort19027, 204800) == 1;
                }

                bool result2 = _box.StartServer(FenneTec.PRIREBEXHead.PRIREBEXGlobalConfiguration.port8021(), 204800) == 1;
                bool result3 = _box.StartServer(FenneTec.PRIREBEXHead.PRIREBEXGlobalConfiguration.port8022(), 204800) == 1;
                bool result4 = _box.StartServer(FenneTec.PRIREBEXHead.PRIREBEXGlobalConfiguration.port8023(), 204800) == 1;
                bool result5 = _box.StartServer(FenneTec.PRIREBEXHead.PRIREBEXGlobalConfiguration.port8025(), 204800) == 1;
                // Every call writes one line through the error log with each port's result,
                // whether or not any port failed.
                EnvironmentInfo.Log.WriteErrorLog(string.Format("启动服务端端口：19027Result: {0}:8021Result{1}:8022Result{2}:8023Result{3}:8025Result{4}", result, result2, result3, result4, result5));
                return result && result2 && result4 && result5;
            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteErrorLog(ex);
                return false;
            }
        }

        /// <summary>
        /// Opens both a server and a client on the broadcast port. It returns true only if both
        /// calls return 1.
        /// </summary>
        public static bool StartBroadCast()
        {
            try
            {
                //广播端口需要维持长连接
                bool result = _box.StartServer(FenneTec.PRIREBEXHead.PRIREBEXGlobalConfiguration.broadCastPort(), 204800) == 1;
                bool result1 = _box.StartClient(FenneTec.PRIREBEXHead.PRIREBEXGlobalConfiguration.broadCastPort(), 204800) == 1;
                return result && result1;
            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteErrorLog(ex);
                return false;
            }
        }

        private void ReconnectCenter()
        {
            // Blocks the calling thread until StartClient succeeds, retrying every 3000 ms with no
            // limit on attempts.
            while (true)
            {
                if (StartClient(""))
                {
                    UCDeviceRegister.UpLoadDeviceAskOnLine();
                    // Passes false, the opposite of the true passed in ConnectionNotify_Callback
                    // when the center goes offline.
                    this._ucMonitor.ShowServerStatus(false);
                    break;
                }
                Thread.Sleep(3000);
            }
        }

        /// <summary>
        /// With no box yet, it performs the same container, device-info and TCP/IP setup as
        /// Execute, but opens no ports. Once a box exists, it only clears server connections
        /// through StopConnectTest.
        /// </summary>
        public static void Init()
        {
            if (_box == null)
            {
                PRIREBEXGlobalIOCSetting.Instance().Container = DependencyManage.Instance().GetIocContainer();
                PRIREBEXNetParkBox.Instance().setDeviceInfo(EnvironmentInfo.BoxID, EnvironmentInfo.IP, EnvironmentInfo.Mac);
                bool isDebugMode = Convert.ToBoolean(ConfigurationManager.AppSettings["PRIREBEXDeBugMode"]);//为true可在星网连接监测软件看到信息

                _box = PRIREBEXNetParkBox.Instance();
                _box.InitTCPIP(isDebugMode, 0x10, 0x20, "", true, _connNotify);
            }
            else
            {
                StopConnectTest();
            }
        }

        /// <summary>
        /// Returns true only when a box exists, its server IP equals strSvrIp exactly, and both
        /// ClientPort9021 and ClientPort9023 report connected.
        /// </summary>
        public static bool CheckSvrConn(string strSvrIp)
        {
            bool ret = false;
            if (_box != null)
            {
                if (_box.getServerIP() == strSvrIp)
                {
                    ret = _box.CheckSvrPortConn(EnvironmentInfo.ClientPort9021) &&
                          _box.CheckSvrPortConn(EnvironmentInfo.ClientPort9023);
                }
            }

            return ret;
        }

        /// <summary>
        /// Compares destIP with the current CenterIP setting on every callback to tell center
        /// events from controller events. For the center, status values other than 1 and 0 are
        /// ignored.
        /// </summary>
        private void ConnectionNotify_Callback(int type, int status, ushort socketID, string destIP, int port)
        {
            string centerip = _dbSetting.Get("CenterIP");
            if (destIP == centerip)
            {
                if (status == 1)
                {
                    EnvironmentInfo.Log.WriteDebugLog("与中心连接被置为在线！------------端口：" + port + "--------" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    this._deviceStatus.SendDeviceStatus();
                    UpLoadManager.Instance.Start();
                }
                else if (status == 0)
                {
                    EnvironmentInfo.Log.WriteDebugLog("与中心连接被置为离线！------------端口：" + port + "--------" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    this._ucMonitor.ShowServerStatus(true);
                    UCDeviceStatus.ConnectCenter = false;
                    UCDeviceStatus.SendLogin = true;
                    UpLoadManager.Instance.Stop();
                    // A drop is reported once per port, so only the ClientPort9021 drop starts a
                    // reconnect thread. For example, a drop reported on ClientPort9023 stops
                    // uploads but starts no retry.
                    if (port == EnvironmentInfo.ClientPort9021)
                    {
                        new Thread(ReconnectCenter) { IsBackground = true }.Start();
                    }
                }
            }
            else
            {
                // For controllers, only status 0 counts as offline; any other status value marks
                // the controller online.
                if (status == 0)
                {
                    EnvironmentInfo.Log.WriteDebugLog("设备：" + destIP + "被置为脱机！------------" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    this._deviceStatus.SetControllerOffLine(destIP);
                }
                else
                {
                    EnvironmentInfo.Log.WriteDebugLog("设备：" + destIP + "被置为在线！------------" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    if (_deviceStatus != null)
                        this._deviceStatus.SetControllerOnLine(destIP);
                }
            }
        }

        public int Order
        {
            get
            {
                return 2;
            }
        }

        /// <summary>
        /// Disconnects the box before stopping the area-parking threads. If an exception is thrown,
        /// it is logged and the remaining steps in the try block are skipped.
        /// </summary>
        public void Stop()
        {
            try
            {
                if (_box != null)
                    _box.DisConnected();
                this._ucAreaParkingPlace.StopDownLoadThread();
                this._ucAreaParkingPlace.StopRequestCenter();
            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteErrorLog(ex);
            }
        }

        public static void StopConnectTest()
        {
            try
            {
                if (_box != null)
                    _box.CleanSvrConnect();
            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteErrorLog(ex);
            }
        }
        private static prireBex_ConnectionNotify _connNotify = null;
        private static prireBex_AuthorizeNotify _authorizeNotify = null;
    }
}
