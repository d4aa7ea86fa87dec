/*
 * Handles box maintenance for the lanes and the center. UCDeviceStatus keeps a lazily filled cache
 * of controllers keyed by IP; it changes their online and approval flags, reports each change to
 * StateManager, and holds static center-connection flags that UCDeviceRegister also writes.
 * UCDisplayAndSound turns prompts into a sound on the controller plus lines on the lane's LED
 * screens. UCDebugMode pushes the debug setting to every controller, UCUploadLogs uploads the
 * previous day's log from a background thread, and UCUpdateResult reports an update result file
 * once. The center proxies are resolved at call time from EnvironmentInfo.Dependency.
 */
using FenneTec.PRIREBEXHead;
using FenneTec.PRIREBEXNetParkBox;
using FenneTec.QuateRix;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.EnterOutManage.Screen;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.OperatorManage;
using LorlaDex.Entities.Utility;
using LorlaDex.UseCases.EnterOutManage;
using LorlaDex.UseCases.Task;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace LorlaDex.UseCases.Maintainance
{
    /// <summary> 与中心的连接状态变化（参数为 true 表示需提示与中心断开，同 IShowServerStatus） </summary>
    public delegate void CenterConnectStatusCallBack(bool loginStatus);

    public interface INotifyToParkingControllerProxy
    {
    }

    public interface INotifyToCenterProxy
    {
        bool NotifyChangeDebugModeResult(int mode);

        /// <summary>
        /// UCUpdateResult passes the box ID and the event parsed from result.txt; the returned flag
        /// is only logged.
        /// </summary>
        bool NotifyUpdateResult(uint deviceId, UpdateEvent updateEvent);

        NeedUpdateNotify CheckNewVersion(DeviceInfo devInfo);
    }

    public interface IUpdateServiceProxy
    {
        /// <summary> 升级到新版本：写 update\args.txt，下载安装包、更新升级程序后启动它 </summary>
        bool StartUpdate(string newVer, string url, OperatorInfo userInfo);
    }

    /// <summary>
    /// 设备状态：各控制机在线/离线、授权状态（内存缓冲），以及与中心的连接
    /// </summary>
    public class UCDeviceStatus
    {
        /// <summary> 已与中心连通 </summary>
        public static bool ConnectCenter { get; set; }

        /// <summary> 需要重新向中心登录 </summary>
        public static bool SendLogin { get; set; }

        /// <summary>
        /// Invoked with false from SendDeviceStatus once the center link is up; when it is unset,
        /// no one is told.
        /// </summary>
        public CenterConnectStatusCallBack CenterConnectCallBack { get; set; }

        private readonly IDeviceInfoManager m_deviceManager;

        private readonly StateManager m_stateManager;

        /// <summary>
        /// Keyed by IP; when two controllers share an IP, TryAdd keeps the first one.
        /// </summary>
        private readonly ConcurrentDictionary<string, ParkingController> m_controllers = new ConcurrentDictionary<string, ParkingController>();

        public UCDeviceStatus(IDeviceInfoManager deviceManager, StateManager stateManager)
        {
            m_deviceManager = deviceManager;
            m_stateManager = stateManager;
        }

        /// <summary> 内存中各控制机（含下位机）的当前状态 </summary>
        public List<ParkingController> GetBufferMemoryState()
        {
            // Filled once from the device manager; while that returns no controllers, the load is
            // retried on every call.
            if (m_controllers.IsEmpty)
            {
                foreach (ParkingController controller in m_deviceManager.GetAllParkingControllers() ?? new List<ParkingController>())
                {
                    m_controllers.TryAdd(controller.IP, controller);
                }
            }
            // Each call returns a new list, but it holds the same controller objects that Change
            // mutates.
            return m_controllers.Values.ToList();
        }

        public void SetControllerOnLine(string ip)
        {
            Change(ip, c => c.IsOnLine = true);
        }

        public void SetControllerOffLine(string ip)
        {
            Change(ip, c => c.IsOnLine = false);
        }

        public void SetControllerApproveState(string ip, bool approved)
        {
            Change(ip, c => c.IsApproved = approved);
        }

        /// <summary> 与中心连上：记下连通，通知界面 </summary>
        public void SendDeviceStatus()
        {
            ConnectCenter = true;
            SendLogin = false;
            CenterConnectCallBack?.Invoke(false);
        }

        private void Change(string ip, Action<ParkingController> change)
        {
            // Makes sure the cache is loaded before the lookup, so a state change that arrives
            // first still finds its controller.
            GetBufferMemoryState();
            ParkingController controller;
            // A null or unknown IP is ignored and StateManager is not notified.
            if (ip != null && m_controllers.TryGetValue(ip, out controller))
            {
                change(controller);
                m_stateManager.OnStateChanged(controller);
            }
        }
    }

    /// <summary>
    /// 车道的语音与屏显：按提示编号取配置的内容（UCDisplayAndSoundData）下发控制机
    /// </summary>
    public class UCDisplayAndSound
    {
        private readonly IParkingControllerProxy m_proxy;

        private readonly UCDisplayAndSoundData m_data;

        private readonly LedScreenManager m_screens;

        public UCDisplayAndSound(IParkingControllerProxy proxy, UCDisplayAndSoundData data, LedScreenManager screens)
        {
            m_proxy = proxy;
            m_data = data;
            m_screens = screens;
        }

        public void SoundSimpleIn(EnumSound sound, VehiclePassInfo info)
        {
            // The sound and screen text come from the configured entry for the prompt, filled in
            // by UCDisplayAndSoundData before sending.
            Send(info.Controller, Data(sound, info), info.SetMealInfo);
        }

        public void SoundSimpleOut(EnumSound sound, VehiclePassInfo info)
        {
            Send(info.Controller, Data(sound, info), info.SetMealInfo);
        }

        /// <summary> 控制机的两行屏显示"车牌欢迎光临"，车道的屏同样 </summary>
        public void SoundWelcomeIn(EnterInfo info)
        {
            m_proxy.SoundWelcome(info.ParkingController, info.Plate);
            string text = info.Plate + "欢迎光临";
            // The same text goes on the first two lines, with an empty third line.
            Show(info.ParkingController, EnumSound.None, info.SetMeal, text, text, "");
        }

        /// <summary> 出口缴费：按"请缴费"的配置播报金额，未配置时播报应收金额 </summary>
        public void SoundCharge(OutInfo info)
        {
            // A DisplayAndSoundData already on the out info is reused and overwritten in place.
            DisplayAndSoundData data = info.DisplayAndSoundData ?? new DisplayAndSoundData();
            data.ChangingId = EnumSound.请缴费;
            data.Plate = info.Plate;
            // Without an enter record, the out time is used as the enter time.
            data.EnterTime = info.EnterInfo == null ? info.OutTime : info.EnterInfo.EnterTime;
            data.OutTime = info.OutTime;
            data.EnterOutType = info.EnterOutType;
            data.SealId = info.SetMeal == null ? 0 : info.SetMeal.ID;
            data.Fees = info.Bill.Fees;
            data.Benefit = info.Bill.Benefit;
            data.Derate = info.Bill.Derate;
            data.AccountReceivable = info.Bill.AccountReceivable;
            m_data.FillDisplayAndSoundData(data);
            // When no sound is configured for the prompt, only the amount is sent and the screens
            // show a built text; for example, an amount of 5 gives 请交费 5 元 on two lines.
            if (string.IsNullOrEmpty(data.Sound))
            {
                m_proxy.NotifyAccountReceivableInfo(info.ParkingController, info.Bill.AccountReceivable);
                string text = string.Format("请交费 {0} 元", info.Bill.AccountReceivable);
                Show(info.ParkingController, EnumSound.请缴费, info.SetMeal, text, text, "");
                return;
            }
            m_proxy.Sound(info.ParkingController, data);
            Show(info.ParkingController, data, info.SetMeal);
        }

        public void SoundByeBye(OutInfo info)
        {
            m_proxy.SoundByeBye(info.ParkingController, info.Plate);
            string text = info.Plate + "一路顺风";
            Show(info.ParkingController, EnumSound.None, info.SetMeal, text, text, "");
        }

        public void SoundCustom(ParkingController controller, string sound, string led1, string led2, string led3)
        {
            m_proxy.SoundCustom(controller, sound, led1, led2, led3);
            Show(controller, EnumSound.None, null, led1, led2, led3);
        }

        /// <summary> 重播上一次的内容 </summary>
        public void ReSound(ParkingController controller, DisplayAndSoundData data)
        {
            m_proxy.Sound(controller, data);
            // No set meal is passed, so a month meal cannot make the screen condition TimePackage
            // on replay.
            Show(controller, data, null);
        }

        /// <summary>
        /// The plate falls back to the credential number when no vehicle is known, and both enter
        /// and out time are the event time.
        /// </summary>
        private static DisplayAndSoundData Data(EnumSound sound, VehiclePassInfo info)
        {
            return new DisplayAndSoundData
            {
                ChangingId = sound,
                Plate = info.Vehicle == null ? info.CredentialNo : info.Vehicle.Plate,
                EnterTime = info.EventTime,
                OutTime = info.EventTime,
                EnterOutType = info.EnterOutType,
                SealId = info.SetMealIndex
            };
        }

        private void Send(ParkingController controller, DisplayAndSoundData data, SetMealInfo setMeal)
        {
            m_data.FillDisplayAndSoundData(data);
            m_proxy.Sound(controller, data);
            Show(controller, data, setMeal);
        }

        private void Show(ParkingController controller, DisplayAndSoundData data, SetMealInfo setMeal)
        {
            Show(controller, data.ChangingId, setMeal, data.Led1DisplayData, data.Led2DisplayData, data.Led3DisplayData);
        }

        /// <summary>
        /// 车道的屏显示这几行：出口机为出口提示、其余为入口提示，车位已满时为车满；车的类别按提示与套餐（月租类为包时车）
        /// </summary>
        private void Show(ParkingController controller, EnumSound sound, SetMealInfo setMeal, params string[] lines)
        {
            // Without a controller nothing is shown, though the callers have already sent the
            // sound.
            if (controller == null)
            {
                return;
            }
            bool full = sound == EnumSound.NoVacancy || sound == EnumSound.SlotFullApplySlot;
            // Any controller that is not an exit machine is treated as an entrance.
            enumShowType showType = controller.EnterOutType == EnumDeviceEntryType.出口机
                ? (full ? enumShowType.OutFull : enumShowType.Out)
                : (full ? enumShowType.EnterFull : enumShowType.Enter);
            // Conditions are checked in order: blacklist, then free, then VIP, then a month meal;
            // anything else stays Temp.
            enumSpecifiedCondition condition = enumSpecifiedCondition.Temp;
            if (sound == EnumSound.黑名单车辆)
            {
                condition = enumSpecifiedCondition.BlackList;
            }
            else if (sound == EnumSound.入场免费车 || sound == EnumSound.出场免费车)
            {
                condition = enumSpecifiedCondition.Free;
            }
            else if (sound == EnumSound.CarVip)
            {
                condition = enumSpecifiedCondition.Special;
            }
            else if (setMeal != null && setMeal.IsMonth())
            {
                condition = enumSpecifiedCondition.TimePackage;
            }
            // Null lines become empty strings before reaching the screens.
            m_screens.Show(controller, lines.Select(l => l ?? "").ToList(), showType, condition);
        }
    }

    /// <summary>
    /// 调试模式：把设置里的调试模式下发给各控制机，结果报中心；下发失败的记入同步任务
    /// </summary>
    public class UCDebugMode
    {
        private readonly IParkingControllerProxy m_proxy;

        private readonly IDeviceInfoManager m_deviceManager;

        private readonly ISetting m_setting;

        public UCDebugMode(IParkingControllerProxy proxy, IDeviceInfoManager deviceManager, ISetting setting)
        {
            m_proxy = proxy;
            m_deviceManager = deviceManager;
            m_setting = setting;
        }

        public void SetDevicesDebugMode()
        {
            // Only the value 1 turns debug mode on; any other value, or none, turns it off.
            bool debugMode = m_setting.Get("DebugMode") == "1";
            // Each controller is pushed in turn, and the center report that follows is sent once,
            // whatever each controller answered.
            foreach (ParkingController controller in m_deviceManager.GetAllParkingControllers() ?? new List<ParkingController>())
            {
                // A result of 0 is logged as success.
                int result = m_proxy.SetDebugMode(controller, debugMode);
                EnvironmentInfo.Log.WriteInfoLog(string.Format("控制机 {0} 调试模式 {1}：{2}", controller.IP, debugMode, result == 0 ? "成功" : "失败，已记入同步"));
            }
            // 结果报中心（0 进入调试，1 退出调试）；未送达的记入同步任务，由上传线程重发
            EnvironmentInfo.Dependency.ResolveType<INotifyToCenterProxy>().NotifyChangeDebugModeResult(debugMode ? 0 : 1);
        }
    }

    /// <summary>
    /// 日志上传：每天把前一天的日志文件交给 IUploadFileProxy 上传一次
    /// </summary>
    public class UCUploadLogs
    {
        private readonly IUploadFileProxy m_proxy;

        private readonly ISetting m_setting;

        private Thread m_thread;

        public UCUploadLogs(IUploadFileProxy proxy, ISetting setting)
        {
            m_proxy = proxy;
            m_setting = setting;
        }

        public void Start()
        {
            // A second Start on the same instance does nothing.
            if (m_thread != null)
            {
                return;
            }
            // The first attempt runs at once and then once an hour; UploadYesterday skips a day
            // already uploaded, so at most one upload per day succeeds.
            m_thread = new Thread(() =>
            {
                while (true)
                {
                    UploadYesterday();
                    Thread.Sleep(TimeSpan.FromHours(1));
                }
            }) { IsBackground = true };
            // This is a background thread, so it does not keep the process alive at exit.
            m_thread.Start();
        }

        public void UploadYesterday()
        {
            DateTime yesterday = DateTime.Now.AddDays(-1);
            string day = yesterday.ToString("yyyyMMdd");
            string file = EnvironmentInfo.Log.LogFileOf(yesterday);
            // The setting holds the last uploaded day as yyyyMMdd, and a missing file or an
            // already uploaded day is skipped.
            if (m_setting.Get("LastUploadLogDate") == day || !File.Exists(file))
            {
                return;
            }
            bool result = m_proxy.UploadLogFile(file);
            EnvironmentInfo.Log.WriteDebugLog(string.Format("上传日志文件：{0}，结果：{1}", file, result));
            // The day is recorded only on success, so a failed upload is retried on the next
            // hourly pass.
            if (result)
            {
                m_setting.Set("LastUploadLogDate", day);
            }
        }
    }

    /// <summary>
    /// 设备上线：连上中心后以盒子的注册信息（702）请求上线
    /// </summary>
    public static class UCDeviceRegister
    {
        /// <summary>
        /// Command code placed in the protocol header of the online request.
        /// </summary>
        public const ushort AskOnLineCmd = 0x702;

        public static void UpLoadDeviceAskOnLine()
        {
            PRIREBEXNetParkBox box = PRIREBEXNetParkBox.Instance();
            // Sent to the center server IP obtained from the box, on ClientPort9021, carrying the
            // box's IP, MAC, name, product type and ID as serial number.
            CRequest request = new CRequest(PRIREBEXCommonHead.Head(AskOnLineCmd), box.getServerIP(), EnvironmentInfo.ClientPort9021)
            {
                Context = new comRegData
                {
                    deviceIp = EnvironmentInfo.IP,
                    machineInfo = new comMachineInfo { mac = EnvironmentInfo.Mac, name = EnvironmentInfo.BoxName, type = PRIREBEXCommonHead.ProductType, sn = EnvironmentInfo.BoxID.ToString() }
                }
            };
            CResponse response = box.SendToCenter(request);
            // A missing response counts as failure.
            bool online = response != null && response.Result == (int)JSIPNTResult.JSIPNT_RET_SUCCESS;
            // Failure sets SendLogin, recording that a new login is needed; success clears it.
            UCDeviceStatus.SendLogin = !online;
            EnvironmentInfo.Log.WriteInfoLog("向中心请求上线：" + (online ? "成功" : "失败"));
        }
    }

    /// <summary>
    /// 升级结果：升级程序写下的 update\result.txt 在盒子启动后报中心（712，送不到的记入同步任务），报过的改名为 result.reported.txt
    /// </summary>
    public static class UCUpdateResult
    {
        public static void ReportLastUpdate()
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "update", "result.txt");
            if (!File.Exists(file))
            {
                return;
            }
            // Expects a JSON object in which tagVersion is the new version, cerVersion the old one
            // and version the compile time.
            JObject result = JObject.Parse(File.ReadAllText(file));
            // An endTime that does not parse is replaced by the current time.
            DateTime endTime;
            UpdateEvent updateEvent = new UpdateEvent
            {
                Result = (int)result["result"],
                Version = (string)result["tagVersion"],
                OldVersion = (string)result["cerVersion"],
                CompileTime = (string)result["version"],
                OrderId = (string)result["orderId"],
                Customer = (string)result["customer"],
                Reason = (string)result["reason"],
                Eventtime = DateTime.TryParse((string)result["endTime"], out endTime) ? endTime : DateTime.Now
            };
            bool sent = EnvironmentInfo.Dependency.ResolveType<INotifyToCenterProxy>().NotifyUpdateResult(EnvironmentInfo.BoxID, updateEvent);
            EnvironmentInfo.Log.WriteInfoLog(string.Format("升级结果报中心：{0} {1}", updateEvent.Version, sent ? "成功" : "失败，已记入同步"));
            // The file is renamed whether or not sending succeeded, so each result is reported on
            // one start only.
            string reported = Path.Combine(Path.GetDirectoryName(file), "result.reported.txt");
            // An earlier reported file is removed first, because File.Move does not overwrite an
            // existing target.
            File.Delete(reported);
            File.Move(file, reported);
        }
    }
}
