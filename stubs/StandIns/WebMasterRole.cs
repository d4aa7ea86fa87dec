// 替身：云端网管 WebMaster。在 127.0.0.1:8026 接受监控代理（ValbeNex.Host）的连接，逐条打印代理上传的消息
// （7D4 业务节点、7D0 网络与软硬件事件、7D5 阈值请求、7D7 盒子运行状态、712 版本更新信息）与内容，一律应答成功；
// 7D5 应答所持有的阈值（comResultItemStatus.context 为阈值列表）。
// 输入一行向代理下发命令并打印代理的应答：
//   threshold 类型 值 [服务器类型]  7D1_6，comThresholdConfig（类型如 CPU_UTILIZATION；服务器类型默认 0701，也记入所持阈值）
//   upgrade 地址                    711_6，comNeedUpdateNotify（升级包地址）
//   restart                         775_6，重启盒子
//   snapshot [设备号]               727_6，comDeviceIdInfo，取运行快照
using Autofac;
using FenneTec.PRIREBEXHead;
using FenneTec.PRIREBEXNetBase;
using FenneTec.PRIREBEXNetParkBox;
using FenneTec.QuateRix;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace StandIns
{
    public static class WebMasterRole
    {
        public static void Run(string[] args)
        {
            WebMasterStandIn webMaster = new WebMasterStandIn();
            webMaster.Start(ConfigurationManager.AppSettings["WebMasterIP"], ushort.Parse(ConfigurationManager.AppSettings["WebMasterPort"]));
            Console.WriteLine("网管已启动；输入 threshold 类型 值 [服务器类型] / upgrade 地址 / restart / snapshot [设备号] / quit");
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                string[] parts = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0)
                {
                    continue;
                }
                CResponse response;
                try
                {
                    response = webMaster.Command(parts);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("命令有误: " + ex.Message);
                    continue;
                }
                Console.WriteLine("代理应答: " + (response == null ? "无" : JsonConvert.SerializeObject(response)));
            }
        }
    }

    public class WebMasterStandIn : PRIREBEXAdapterBase
    {
        /// <summary> WebMaster 命令的产品类型 </summary>
        public const byte ProductType = 6;

        private static readonly string[] Uploads = { "7D4", "7D0", "7D5", "7D7", "712" };

        private readonly List<comThresholdConfig> m_thresholds = new List<comThresholdConfig>();

        private string m_agentIP;

        public void Start(string ip, ushort port)
        {
            ContainerBuilder builder = new ContainerBuilder();
            foreach (string cmd in Uploads)
            {
                builder.RegisterInstance(this).Named<PRIREBEXAdapterBase>(cmd);
            }
            PRIREBEXGlobalIOCSetting.Instance().Container = builder.Build();
            PRIREBEXNetParkBox box = PRIREBEXNetParkBox.Instance();
            box.InitTCPIP(false, ProductType, 0, "", false, (type, status, socketID, destIP, destPort) =>
            {
                Console.WriteLine("[网管] 代理 {0} {1}", destIP, status == 1 ? "已连接" : "已断开");
                if (status == 1) m_agentIP = destIP;
            });
            box.setDeviceInfo(0, ip, "");
            if (box.StartServer(port, 204800) != 1)
            {
                throw new InvalidOperationException("网管端口 " + port + " 启动失败");
            }
        }

        /// <summary> 下发一条命令到代理，返回代理的应答 </summary>
        public CResponse Command(string[] parts)
        {
            object content;
            ushort cmd;
            switch (parts[0])
            {
                case "threshold":
                    comThresholdConfig config = new comThresholdConfig
                    {
                        paramType = (enmThresholdType)Enum.Parse(typeof(enmThresholdType), parts[1]),
                        value = int.Parse(parts[2]),
                        serverType = parts.Length > 3 ? parts[3] : "0701"
                    };
                    lock (m_thresholds)
                    {
                        m_thresholds.RemoveAll(t => t.paramType == config.paramType && t.serverType == config.serverType);
                        m_thresholds.Add(config);
                    }
                    Console.WriteLine("[网管] 持有阈值 {0} {1} {2}", config.paramType, config.value, config.serverType);
                    cmd = 0x7D1;
                    content = config;
                    break;
                case "upgrade":
                    cmd = 0x711;
                    content = new comNeedUpdateNotify { filePath = parts[1] };
                    break;
                case "restart":
                    cmd = 0x775;
                    content = new comRemoteOperate();
                    break;
                case "snapshot":
                    cmd = 0x727;
                    content = new comDeviceIdInfo { deviceId = parts.Length > 1 ? uint.Parse(parts[1]) : 0 };
                    break;
                default:
                    throw new ArgumentException("未知命令 " + parts[0]);
            }
            PRIREBEX_HEAD_Para head = PRIREBEXCommonHead.Head(cmd);
            head.producttype = ProductType;
            return PRIREBEXNetParkBox.Instance().SendToController(new CRequest(head, m_agentIP, 0) { Context = content, Timeout = 10 });
        }

        public override FenneTec.QuateRix.QuateRix Process(FenneTec.QuateRix.QuateRix request)
        {
            ushort cmd = ((CRequest)request).HeadPara.cmd;
            Console.WriteLine("[网管] 收到 {0:X} {1}", cmd, JsonConvert.SerializeObject(request.Context ?? request.ContextNew));
            comResultItemStatus result = new comResultItemStatus { status = 20299, message = "OK" };
            if (cmd == 0x7D5)
            {
                lock (m_thresholds) result.context = m_thresholds.Cast<EntityBase>().ToList();
            }
            return new CResponse { Context = result, Result = result.status };
        }
    }
}
