// 替身：停车控制机（现场设备）。在 ControllerIP 的 8021 端口（TCP 与 UDP）和广播端口 19027 上接受盒子的命令，
// 逐条打印命令号与内容；保存所设的内容（时间、参数、语音与屏显、道闸、车位数……），读取时返回所存的；
// 时钟按所设时间（719）走，724 读出；道闸参数（AA0）为最近一次开闸（775），LED 参数（AA2）为最近一次屏显（83C）；718/727 答本替身的运行历史与状态；
// 不带协议头的设置（票据参数、设备参数、设备列表）按内容类型保存，GetDeviceParam（730，协议类型 0x80）读回设备参数；没下载过的凭证（850）应答失败；
// 输入一行 "enter 车牌" / "out 车牌"（不带车牌即未认出车牌），向盒子（BoxIP:8021）发车辆通行事件：协议 8B0，comBizNodeInfo，entryExitType 0 入场、1 出场。
using Autofac;
using FenneTec.PRIREBEXHead;
using FenneTec.PRIREBEXNetBase;
using FenneTec.PRIREBEXNetParkBox;
using FenneTec.PRIREBEXParkEntities;
using FenneTec.PRIREBEXParkEntities.ParkTerminal;
using FenneTec.QuateRix;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StandIns
{
    public static class ControllerRole
    {
        public static void Run(string[] args)
        {
            // controller [IP] [ID]：参数代替设置里的 ControllerIP、ControllerID（MAC 随设备号：00:11:22 加设备号的低 3 字节）
            string ip = args.Length > 1 ? args[1] : ConfigurationManager.AppSettings["ControllerIP"];
            uint id = uint.Parse(args.Length > 2 ? args[2] : ConfigurationManager.AppSettings["ControllerID"]);
            string mac = args.Length > 2 ? string.Format("00:11:22:{0:X2}:{1:X2}:{2:X2}", (id >> 16) & 0xFF, (id >> 8) & 0xFF, id & 0xFF) : ConfigurationManager.AppSettings["ControllerMac"];
            ParkingControllerStandIn controller = new ParkingControllerStandIn(ip, id, mac);
            controller.Start(ConfigurationManager.AppSettings["BoxIP"]);
            Console.WriteLine("控制机 {0}（设备号 {1}）已启动；输入 enter 车牌 / out 车牌 / quit", controller.IP, id);
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                string[] parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length > 0 && (parts[0] == "enter" || parts[0] == "out"))
                {
                    // 不带车牌：控制机没认出车牌，事件里的车牌为空
                    CResponse response = controller.SendVehicle(parts.Length == 2 ? parts[1] : "", parts[0] == "enter");
                    Console.WriteLine("盒子应答: " + (response == null ? "无" : JsonConvert.SerializeObject(response)));
                }
            }
        }
    }

    public class ParkingControllerStandIn : PRIREBEXAdapterBase
    {
        public const ushort VehicleEventCmd = 0x8B0;

        /// <summary> 读取命令 → 保存其内容的设置命令 </summary>
        private static readonly Dictionary<ushort, ushort> ReadOf = new Dictionary<ushort, ushort>
        {
            { 0x732, 0x733 }, { 0x8A1, 0x800 }, { 0x8A5, 0x802 }
        };

        private static readonly ushort[] Handled =
        {
            0x602, 0x608, 0x609, 0x60A, 0x701, 0x703, 0x70A, 0x710, 0x711, 0x713, 0x714, 0x715, 0x717, 0x718, 0x719, 0x720, 0x723, 0x724,
            0x725, 0x727, 0x730, 0x731, 0x732, 0x733, 0x75B, 0x760, 0x775, 0x77A, 0x7A2, 0x800, 0x802, 0x804, 0x833, 0x834, 0x83C, 0x850, 0x851,
            0x87D, 0x8A1, 0x8A5, 0x8A6, 0xAA0, 0xAA2
        };

        /// <summary> 不带协议头的设置（票据参数、设备参数、设备列表）：SDK 按内容的类型名交来 </summary>
        private static readonly string[] HandledByType = { "prkTicketParam", "comDeviceParams", "prkDeviceInfoList" };

        private readonly DateTime m_started = DateTime.Now;

        private int m_requests;

        /// <summary> 所设时间与本机时钟之差（719） </summary>
        private TimeSpan m_clockOffset = TimeSpan.Zero;

        private readonly ConcurrentDictionary<ushort, object> m_kept = new ConcurrentDictionary<ushort, object>();

        private readonly ConcurrentDictionary<string, object> m_keptByType = new ConcurrentDictionary<string, object>();

        private readonly List<object> m_sealTypes = new List<object>();

        private readonly ConcurrentDictionary<string, comParkCardInfo> m_cards = new ConcurrentDictionary<string, comParkCardInfo>();

        private readonly uint m_id;

        private readonly string m_mac;

        private string m_boxIP;

        public ParkingControllerStandIn(string ip, uint id, string mac)
        {
            IP = ip;
            m_id = id;
            m_mac = mac;
        }

        public string IP { get; private set; }

        /// <summary> 所存的内容，键为设置它的命令号 </summary>
        public object Kept(ushort cmd)
        {
            object value;
            return m_kept.TryGetValue(cmd, out value) ? value : null;
        }

        public void Start(string boxIP)
        {
            m_boxIP = boxIP;
            ContainerBuilder builder = new ContainerBuilder();
            foreach (ushort cmd in Handled)
            {
                builder.RegisterInstance(this).Named<PRIREBEXAdapterBase>(cmd.ToString("X"));
            }
            foreach (string type in HandledByType)
            {
                builder.RegisterInstance(this).Named<PRIREBEXAdapterBase>(type);
            }
            PRIREBEXGlobalIOCSetting.Instance().Container = builder.Build();
            PRIREBEXNetParkBox box = PRIREBEXNetParkBox.Instance();
            box.InitTCPIP(false, 0x10, 0x20, "", true, null);
            box.setDeviceInfo(m_id, IP, m_mac);
            box.setServerIP(boxIP);
            if (box.StartServer(PRIREBEXGlobalConfiguration.port8021(), 204800) != 1)
            {
                throw new InvalidOperationException("控制机端口 8021 启动失败");
            }
            StartUdp(new IPEndPoint(IPAddress.Parse(IP), PRIREBEXGlobalConfiguration.port8021()));
            StartUdp(new IPEndPoint(IPAddress.Any, PRIREBEXGlobalConfiguration.broadCastPort()));
        }

        /// <summary> 向盒子发车辆通行事件 </summary>
        public CResponse SendVehicle(string plate, bool enter)
        {
            CRequest request = new CRequest(PRIREBEXCommonHead.Head(VehicleEventCmd), m_boxIP, PRIREBEXGlobalConfiguration.port8021())
            {
                Context = new comBizNodeInfo
                {
                    deviceId = m_id,
                    deviceName = "控制机" + m_id,
                    credentialType = enmCredentialType.IC,
                    credentialNo = plate,
                    vehicleInfo = new comVehicleInfo { plateNo = plate },
                    entryExitType = enter ? 0 : 1,
                    time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                }
            };
            return PRIREBEXNetParkBox.Instance().SendToCenter(request);
        }

        public override FenneTec.QuateRix.QuateRix Process(FenneTec.QuateRix.QuateRix request)
        {
            PRIREBEX_HEAD_Para head = ((CRequest)request).HeadPara;
            Interlocked.Increment(ref m_requests);
            if (head == null)
            {
                string type = request.Context?.GetType().Name;
                Console.WriteLine("[控制机] 收到 {0} {1}", type, JsonConvert.SerializeObject(request.Context));
                m_keptByType[type] = request.Context;
                return new CResponse { Context = new comResultItemStatus { status = enmRESULT.SUCCESS } };
            }
            ushort cmd = head.cmd;
            Console.WriteLine("[控制机] 收到 {0:X} {1}", cmd, JsonConvert.SerializeObject(request.Context));
            string mac = (request.Context as comIpParameter)?.mac ?? (request.Context as comMasterIp)?.mac;
            if (mac != null && mac != m_mac)
            {
                return null;
            }
            object content = null;
            switch (cmd)
            {
                case 0x602:
                    content = new comCpuId { deviceId = m_id, mac = m_mac, cpuId = "CPU" + m_id, bluetoothAddress = m_mac };
                    break;
                case 0x608:
                    content = new comPsamCardNoInfo { deviceId = m_id, authCardNo = "", mainCardNo = "" };
                    break;
                case 0x701:
                    content = new comRegData
                    {
                        deviceIp = IP, netMask = "255.0.0.0", gatewayIp = "", parentId = 0,
                        machineInfo = new comMachineInfo { mac = m_mac, name = "控制机" + m_id, type = 0x20, sn = m_id.ToString(), productDate = new comUtcTime("2017-01-01") }
                    };
                    break;
                case 0x70A:
                    content = new comSubDeviceIpPoolInfo { ipList = new List<string> { IP } };
                    break;
                case 0x710:
                    content = new comCustomerVersion { deviceId = m_id, version = "1.0.0", customer = "StandIns", model = "controller", orderId = "", compileTime = new comUtcTime("2026-01-01 00:00:00") };
                    break;
                case 0x723:
                    content = new comDeviceIdInfo { deviceId = m_id, mac = m_mac };
                    break;
                case 0x719:
                    m_clockOffset = DateTime.Parse(((comDeviceTime)request.Context).time.time) - DateTime.Now;
                    break;
                case 0x724:
                    content = new comDeviceTime { deviceId = m_id, time = new comUtcTime(DateTime.Now.Add(m_clockOffset).ToString("yyyy-MM-dd HH:mm:ss")) };
                    break;
                case 0x718:
                    uint minutes = (uint)(DateTime.Now - m_started).TotalMinutes;
                    content = new comDeviceHistory
                    {
                        deviceId = m_id, startTime = new comUtcTime(m_started.ToString("yyyy-MM-dd HH:mm:ss")), updateTime = new comUtcTime(m_started.ToString("yyyy-MM-dd HH:mm:ss")),
                        currentCount = (uint)m_requests, totalCount = (uint)m_requests, currentPeriod = minutes, totalPeriod = minutes
                    };
                    break;
                case 0x727:
                    content = new comDeviceStatusSnap
                    {
                        deviceId = m_id, ip = IP, dir = Environment.CurrentDirectory, serverName = "控制机" + m_id, systemType = Environment.OSVersion.ToString(),
                        cpuInfo = new comCpuStatusSnap { model = "StandIns", nucleus = (uint)Environment.ProcessorCount, percent = "0" },
                        menInfo = new comRamStatusSnap { total = (uint)(Environment.WorkingSet / 1024), use = (uint)(GC.GetTotalMemory(false) / 1024) },
                        fdiskInfo = new comStorageStatusSnap[0]
                    };
                    break;
                case 0x730:
                    // 设备参数（GetDeviceParam 的协议类型 0x80）或控制机全部参数
                    if (head.protocol_type == 0x80) m_keptByType.TryGetValue("comDeviceParams", out content);
                    else content = Kept(0x731);
                    break;
                case 0xAA0:
                    comRemoteOperate gate = Kept(0x775) as comRemoteOperate;
                    pbxGateParam gateParam = new pbxGateParam();
                    if (gate != null)
                    {
                        gateParam.Values["deviceId"] = gate.deviceId;
                        gateParam.Values["command"] = (int)gate.command;
                    }
                    content = gateParam;
                    break;
                case 0xAA2:
                    content = Kept(0x83C);
                    break;
                case 0x760:
                    content = new comCapturePhotoName { name = string.Format("down/pic/{1:yyyyMMdd}/1/{0}/{0}_{1:HHmmssfff}.jpg", m_id, DateTime.Now) };
                    break;
                case 0x802:
                    // 盒子发来的收费标准（ParkBox 或 ParkTerminal 的同名实体）存为 8A5 读出的 ParkTerminal 实体
                    prkChargeStandardParam standard = new prkChargeStandardParam { Values = ((prkParamGroup)request.Context).Values };
                    m_kept[cmd] = standard;
                    content = new prkChargeStandardNo { feeNo = standard.Values.FirstOrDefault(v => v.Key.Equals("feeNo", StringComparison.OrdinalIgnoreCase)).Value?.ToString() ?? "" };
                    break;
                case 0x851:
                    comParkCardInfo card = (comParkCardInfo)request.Context;
                    m_cards[card.credentialNo] = card;
                    break;
                case 0x850:
                    comParkCardInfo kept;
                    if (m_cards.TryGetValue(((comCredentialBaseInfo)request.Context).credentialNo, out kept))
                    {
                        content = new prkParkCardInfo { status = (int)kept.status, hasPermission = kept.hasPermission, startTime = kept.startTime, endTime = kept.endTime };
                        break;
                    }
                    return new CResponse { Context = new comResultItemStatus { status = 1 } };
                case 0x804:
                    lock (m_sealTypes) m_sealTypes.Add(request.Context);
                    break;
                case 0x8A6:
                    lock (m_sealTypes) content = m_sealTypes.OfType<prkParamGroup>().Select(p => new prkChargeStandardSealTypeParam { Values = p.Values }).ToList();
                    break;
                case 0x720:
                case 0x725:
                    m_kept[0x720] = cmd == 0x720;
                    break;
                default:
                    ushort setCmd;
                    if (ReadOf.TryGetValue(cmd, out setCmd))
                    {
                        content = Kept(setCmd);
                    }
                    else if (request.Context != null)
                    {
                        m_kept[cmd] = request.Context;
                    }
                    break;
            }
            return new CResponse { Context = new comResultItemStatus { status = enmRESULT.SUCCESS, context = content } };
        }

        private void StartUdp(IPEndPoint endPoint)
        {
            UdpClient udp = new UdpClient();
            udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            udp.Client.Bind(endPoint);
            new Thread(() =>
            {
                while (true)
                {
                    IPEndPoint from = null;
                    PRIREBEXEnvelope envelope = PRIREBEXEnvelope.Parse(Encoding.UTF8.GetString(udp.Receive(ref from)));
                    CResponse response = envelope.Request == null ? null : Process(envelope.Request) as CResponse;
                    if (response != null)
                    {
                        byte[] data = Encoding.UTF8.GetBytes(PRIREBEXEnvelope.Wire(new PRIREBEXEnvelope { Id = envelope.Id, Response = response }));
                        udp.Send(data, data.Length, from);
                    }
                }
            }) { IsBackground = true }.Start();
        }
    }
}
