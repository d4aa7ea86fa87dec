// 替身：车场中心（指挥各盒子的服务器，不重建）。在 CenterIP 的 9021、9023、8021 端口（TCP，8021 另有 UDP）接受盒子的连接，
// 逐条打印盒子送来的报文与内容，按所收到的和所持有的应答：702 上线、77E/77F 托管申请与取消、771 托管业务（记下任务供坐席处理）、
// 8C0–8C8 同步（车位、在线计费、锁车、云支付、车牌信息……）、8C9 事件上传、865 优惠券、868 鉴权、721/712/726 通知。
// 同一服务器的算费接口（CalFeeUrl，WebApiProxy 调用）：api_test、get_enter_record、get_inrecord_payresult、get_nissp_coupon、
// get_third_payqrcode、send_confirm_opengate，以及收费标准文件 chargestandard/<文件名>，都按中心所持有的应答。
// 输入一行向盒子发中心的命令（见 Help）。
using Autofac;
using FenneTec.PRIREBEXHead;
using FenneTec.PRIREBEXNetBase;
using FenneTec.PRIREBEXNetParkBox;
using FenneTec.PRIREBEXParkEntities.ParkBox;
using FenneTec.QuateRix;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StandIns
{
    public static class CentreRole
    {
        public const string Help = "输入：EnterOpen|OutOpen 车牌 [状态] / PadEnterOpen 车牌 / VisitOpen 车牌 设备号 / PlateOpen|TraceColudBill 车牌 设备号 / " +
            "OpenGateByPersonFromCenter|CorrectPlate 设备号 车牌 / open 设备号 / trustee 工号 姓名 [结果] / untrustee 工号 姓名 / appointment 车牌 [预约号] / " +
            "book 车牌 / unbook 编号 / withhold 入场记录号 签约号 / share 订单号 开始 结束 / places 区域 车位数 / inport 车牌 设备号 状态 / " +
            "onlinecalc 入场记录号 类型 / discount 车牌 金额 / pay 车牌 金额 / unlock 任务号 车牌 设备号 / vip 设备号 车牌 / refuse 车牌 / standard 收费标准号 文件 / quit";

        public static void Run(string[] args)
        {
            string ip = args.Length > 1 ? args[1] : ConfigurationManager.AppSettings["CenterIP"];
            string feeUrl = args.Length > 2 ? args[2] : ConfigurationManager.AppSettings["CalFeeUrl"];
            CentreStandIn centre = new CentreStandIn();
            centre.Start(ip, feeUrl);
            Console.WriteLine("中心 {0} 已启动，算费接口 {1}；{2}", ip, feeUrl, Help);
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                string[] parts = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0)
                {
                    continue;
                }
                try
                {
                    CResponse response = centre.Command(parts);
                    Console.WriteLine("盒子应答: " + (response == null ? "无" : JsonConvert.SerializeObject(response)));
                }
                catch (Exception ex)
                {
                    Console.WriteLine("命令有误: " + ex.Message);
                }
            }
            centre.Stop();
        }
    }

    public class CentreStandIn : PRIREBEXAdapterBase
    {
        private static readonly ushort[] Ports = { 9021, 9023, 8021 };

        private static readonly string[] Handled =
        {
            "702", "712", "721", "726", "771", "77E", "77F", "865", "868", "8C0", "8C1", "8C2", "8C3", "8C4", "8C5", "8C6", "8C7", "8C8", "8C9"
        };

        /// <summary> 托管业务的车道用例：入口业务 / 出口业务（中心发回给盒子时用） </summary>
        private readonly ConcurrentDictionary<string, JObject> m_tasks = new ConcurrentDictionary<string, JObject>();

        /// <summary> 车牌 → 优惠券（分） </summary>
        private readonly ConcurrentDictionary<string, List<prkDiscount>> m_discounts = new ConcurrentDictionary<string, List<prkDiscount>>();

        /// <summary> 车牌 → 云支付金额（分） </summary>
        private readonly ConcurrentDictionary<string, int> m_payments = new ConcurrentDictionary<string, int>();

        /// <summary> 区域 → 剩余车位 </summary>
        private readonly ConcurrentDictionary<string, int> m_places = new ConcurrentDictionary<string, int>();

        /// <summary> 车牌 → 车牌信息（8C8 所存） </summary>
        private readonly ConcurrentDictionary<string, string> m_carNoInfos = new ConcurrentDictionary<string, string>();

        /// <summary> 收费标准文件名 → 内容 </summary>
        private readonly ConcurrentDictionary<string, byte[]> m_standards = new ConcurrentDictionary<string, byte[]>();

        /// <summary> 鉴权（868）不通过的车牌 </summary>
        private readonly ConcurrentDictionary<string, bool> m_refused = new ConcurrentDictionary<string, bool>();

        private readonly List<UdpClient> m_udps = new List<UdpClient>();

        private HttpListener m_http;

        private string m_feeUrl;

        private string m_boxIP;

        private string m_trusteeNo = "";

        public void Start(string ip, string feeUrl)
        {
            m_feeUrl = feeUrl.EndsWith("/") ? feeUrl : feeUrl + "/";
            ContainerBuilder builder = new ContainerBuilder();
            foreach (string cmd in Handled)
            {
                builder.RegisterInstance(this).Named<PRIREBEXAdapterBase>(cmd);
            }
            PRIREBEXGlobalIOCSetting.Instance().Container = builder.Build();
            PRIREBEXNetParkBox box = PRIREBEXNetParkBox.Instance();
            box.InitTCPIP(false, PRIREBEXCommonHead.ProductType, 0, "", false, (type, status, socketID, destIP, destPort) =>
            {
                Console.WriteLine("[中心] 盒子 {0} 端口 {1} {2}", destIP, socketID, status == 1 ? "已连接" : "已断开");
                if (status == 1) m_boxIP = destIP;
            });
            box.setDeviceInfo(0, ip, "");
            foreach (ushort port in Ports)
            {
                if (box.StartServer(port, 204800) != 1)
                {
                    Console.WriteLine("[中心] 端口 {0} 启动失败（已被占用？）", port);
                }
            }
            StartUdp(new IPEndPoint(IPAddress.Parse(ip), PRIREBEXGlobalConfiguration.port8021()));
            m_http = new HttpListener();
            m_http.Prefixes.Add(m_feeUrl);
            m_http.Start();
            new Thread(HttpLoop) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            PRIREBEXNetParkBox.Instance().DisConnected();
            m_http.Stop();
            lock (m_udps) m_udps.ForEach(u => u.Close());
        }

        /// <summary> 向盒子发一条中心的命令，返回盒子的应答 </summary>
        public CResponse Command(string[] p)
        {
            switch (p[0])
            {
                case "EnterOpen":
                case "OutOpen":
                    JObject view = Task(p[1]) ?? new JObject { ["Plate"] = p[1] };
                    view["Status"] = p.Length > 2 ? int.Parse(p[2]) : 0;
                    view["OperatorNo"] = view["OperatorNo"] ?? "admin";
                    return Trustee(p[0], view.ToString(Formatting.None));
                case "PadEnterOpen":
                    return Trustee(p[0], (string)(Task(p[1]) ?? new JObject())["TaskID"] ?? p[1]);
                case "VisitOpen":
                    return Trustee(p[0], Json(new { VisitPlate = p[1], DeviceId = uint.Parse(p[2]), VisitName = "访客", VisitPhone = "", BeVisitName = "", OperNo = "admin" }));
                case "PlateOpen":
                    return Trustee(p[0], Json(new { Plate = p[1], DeviceId = p[2], EnterRecordId = "", EnterTime = DateTime.Now.AddHours(-1), PlateColor = 0 }));
                case "TraceColudBill":
                    return Trustee(p[0], Json(new { RecordId = (string)(Task(p[1]) ?? new JObject())["EnterRecordId"] ?? "", Plate = p[1], DeviceId = int.Parse(p[2]) }));
                case "OpenGateByPersonFromCenter":
                case "CorrectPlate":
                    return Trustee(p[0], Json(new { DeviceId = uint.Parse(p[1]), CredentialNo = p.Length > 2 ? p[2] : "", CredentialType = 1, EventTime = DateTime.Now, OperNo = "admin", PlateColor = 0 }));
                case "open":
                    return Send(0x775, new comRemoteOperate { command = enmAction.start, deviceId = uint.Parse(p[1]), from = 1, operatorNo = "admin", trascationId = Guid.NewGuid().ToString("N") }, null);
                case "trustee":
                    return Notice(0x8D0, new { OperNo = p[1], OperName = p[2], Result = p.Length > 3 ? int.Parse(p[3]) : 0, OperTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") });
                case "untrustee":
                    return Notice(0x8D1, new { OperNo = p[1], OperName = p[2], OperTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") });
                case "appointment":
                    return Notice(0x8D2, new
                    {
                        AppointmentNo = p.Length > 2 ? p[2] : Guid.NewGuid().ToString("N").Substring(0, 8), Plate = p[1], CredentialNo = p[1], CredentialType = 0,
                        VisitorName = "访客", OperatorNo = "admin", SetMeal = new { ID = 54, NickName = "访客" }, Week = new { IsPeriod = false }
                    });
                case "book":
                    return Notice(0x8D3, new { Plate = p[1], Status = 0 });
                case "unbook":
                    return Notice(0x8D4, new { ID = int.Parse(p[1]), Status = 1 });
                case "withhold":
                    return Notice(0x8D5, new { RecordId = p[1], SignatoryCode = p[2], IsSignatory = 1 });
                case "share":
                    return Notice(0x8D6, new { ShareOrderID = p[1], StartTime = DateTime.Parse(p[2]), EndTime = DateTime.Parse(p[3]), StartDate = DateTime.Parse(p[2]).Date, EndDate = DateTime.Parse(p[3]).Date, PlaceShareFlag = true });
                case "places":
                    m_places[p[1]] = int.Parse(p[2]);
                    return Notice(0x8D7, new { AreaInfo = new { No = p[1] }, RemainParkingPlace = int.Parse(p[2]) });
                case "inport":
                    return Notice(0x8D8, new { CredentialNo = p[1], CredentialType = 1, DeviceId = uint.Parse(p[2]), Status = int.Parse(p[3]), EventTime = DateTime.Now });
                case "onlinecalc":
                    return Notice(0x8D9, new { RecordId = p[1], OnlineCalcType = int.Parse(p[2]), EndTime = DateTime.Now.AddHours(1) });
                case "discount":
                    prkDiscount discount = new prkDiscount { discountNo = "D" + DateTime.Now.ToString("HHmmssfff"), value = Cents(p[2]), way = 0, state = 0, type = 0 };
                    m_discounts.AddOrUpdate(p[1], new List<prkDiscount> { discount }, (k, l) => { lock (l) l.Add(discount); return l; });
                    Console.WriteLine("[中心] 优惠券 {0}：{1} 抵扣 {2} 元", discount.discountNo, p[1], p[2]);
                    return Notice(0x8DA, new { Plate = p[1], discount.discountNo, Value = discount.value });
                case "pay":
                    // 云支付：账单推给盒子（8DB），再请出口反查云账单（771 TraceColudBill）
                    JObject waiting = Task(p[1]) ?? new JObject { ["Plate"] = p[1] };
                    m_payments.AddOrUpdate(p[1], Cents(p[2]), (k, v) => v + Cents(p[2]));
                    decimal money = decimal.Parse(p[2]);
                    CResponse saved = Notice(0x8DB, new
                    {
                        ID = "C" + DateTime.Now.ToString("yyMMddHHmmssfff"), CredentialNo = p[1], CreateTime = DateTime.Now, Fees = money,
                        EnterInfo = new { ID = (string)waiting["EnterRecordId"] },
                        Payment = new { ActualPaid = money, PayTime = DateTime.Now, PayType = new { ID = 30, Name = "云支付", IsCloudPay = true } }
                    });
                    Console.WriteLine("[中心] 云支付账单: " + JsonConvert.SerializeObject(saved));
                    return Trustee("TraceColudBill", Json(new { RecordId = (string)waiting["EnterRecordId"] ?? "", Plate = p[1], DeviceId = (int?)waiting["DeviceId"] ?? 0 }));
                case "unlock":
                    return Notice(0x8DC, new { TaskID = p[1], LockInfo = new { Plate = p[2], DeviceId = uint.Parse(p[3]), Status = 2 } });
                case "vip":
                    return Notice(0x8DD, new { DeviceId = uint.Parse(p[1]), Plate = p[2] });
                case "refuse":
                    m_refused[p[1]] = true;
                    Console.WriteLine("[中心] 持有拒绝通行的车牌 " + p[1]);
                    return null;
                case "standard":
                    m_standards[Path.GetFileName(p[2])] = File.ReadAllBytes(p[2]);
                    return Notice(0x8DE, new { FeeNO = p[1], ConfigFilePath = m_feeUrl + "chargestandard/" + Path.GetFileName(p[2]) });
                default:
                    throw new ArgumentException("未知命令 " + p[0] + "；" + CentreRole.Help);
            }
        }

        public override FenneTec.QuateRix.QuateRix Process(FenneTec.QuateRix.QuateRix request)
        {
            CRequest req = (CRequest)request;
            ushort cmd = req.HeadPara.cmd;
            string text = req.ContextNew as string;
            Console.WriteLine("[中心] 收到 {0:X} {1}", cmd, text ?? JsonConvert.SerializeObject(req.Context));
            m_boxIP = req.IP ?? m_boxIP;
            object content = null;
            string contentNew = "";
            int result = (int)JSIPNTResult.JSIPNT_RET_SUCCESS;
            switch (cmd)
            {
                case 0x77E:
                case 0x77F:
                    comTrusteeshipRequst trustee = (comTrusteeshipRequst)req.Context;
                    m_trusteeNo = trustee.trusteeNo ?? "";
                    content = new comTrusteeshipResponse { result = "0", operNo = trustee.operNo, operName = trustee.operName, operTime = new comUtcTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")) };
                    break;
                case 0x771:
                    comTrusteeshipBizParam biz = (comTrusteeshipBizParam)req.Context;
                    JObject data = ParseObject(biz.data);
                    if (data != null && data["Plate"] != null)
                    {
                        data["BussinessType"] = biz.businessType;
                        m_tasks[(string)data["Plate"]] = data;
                        Console.WriteLine("[中心] 坐席待处理 {0} {1}（任务 {2}）", biz.businessType, data["Plate"], data["TaskID"]);
                    }
                    content = new comTrusteeshipResponse { result = "0" };
                    break;
                case 0x865:
                    JObject query = JObject.FromObject(req.Context);
                    prkDiscount held = m_discounts.Values.SelectMany(l => l).FirstOrDefault(d => query.ToString().Contains(d.discountNo));
                    content = held == null ? null : new prkDiscountTicketState { discountNo = held.discountNo, state = held.state, value = held.value, way = held.way, type = held.type };
                    result = 20299;
                    break;
                case 0x868:
                    prkRequestAuthentication auth = (prkRequestAuthentication)req.Context;
                    bool refused = m_refused.ContainsKey(auth.carNo ?? "");
                    content = new prkAuthenticationResult { transactionId = auth.transactionId, status = refused ? 1 : 0, openFlag = refused ? 0 : 1, message = refused ? "中心拒绝通行" : "中心允许通行", timestamp = auth.timestamp };
                    result = 20299;
                    break;
                case 0x726:
                    content = new comNeedUpdateNotify { deviceId = ((comDeviceIdInfo)req.Context).deviceId, filePath = "" };
                    break;
                case 0x8C1:
                    contentNew = Json(m_places.Select(x => new { AreaNo = x.Key, AreaRemainParkingPlace = x.Value }).ToList());
                    break;
                case 0x8C2:
                    contentNew = Json(new { CanEnter = true, InSoundText = "", SoftText = "中心在线计费", InScreenText = new string[0] });
                    break;
                case 0x8C4:
                    JObject order = ParseObject(text);
                    int cents;
                    bool isPaid = order != null && m_payments.TryGetValue((string)order["CredentialNo"] ?? "", out cents) && cents >= (int)(order["TotalFee"] ?? 0);
                    contentNew = Json(new { PayType = 30, Status = isPaid ? "1" : "0", OrderNo = (string)order?["OrderNo"] ?? "" });
                    break;
                case 0x8C5:
                    contentNew = Json(new { payTypeId = 30, Result = 1, Msg = "中心未收到付款", OrderNo = "", PayTime = "" });
                    break;
                case 0x8C6:
                    contentNew = Json(new { orderNo = (string)ParseObject(text)?["orderNo"] ?? "", result = 0, oddUrl = m_feeUrl + "odd" });
                    break;
                case 0x8C7:
                    string info;
                    contentNew = m_carNoInfos.TryGetValue(JsonConvert.DeserializeObject<string>(text ?? "\"\"") ?? "", out info) ? info : "";
                    break;
                case 0x8C8:
                    JObject car = ParseObject(text);
                    m_carNoInfos[(string)car?["Plate"] ?? (string)car?["CarNo"] ?? ""] = text;
                    break;
            }
            return new CResponse { Result = result, ContextNew = contentNew, Context = content == null ? null : new comResultItemStatus { status = enmRESULT.SUCCESS, context = content } };
        }

        private JObject Task(string plate)
        {
            JObject task;
            return m_tasks.TryGetValue(plate, out task) ? task : null;
        }

        private CResponse Trustee(string businessType, string data)
        {
            return Send(0x771, new comTrusteeshipBizParam { businessType = businessType, data = data, trusteeNo = m_trusteeNo }, null);
        }

        private CResponse Notice(ushort cmd, object data)
        {
            return Send(cmd, null, Json(data));
        }

        private CResponse Send(ushort cmd, object context, string contextNew)
        {
            if (m_boxIP == null)
            {
                throw new InvalidOperationException("盒子还没有连上中心");
            }
            // 盒子连来的连接上发（盒子是客户端）
            return PRIREBEXNetParkBox.Instance().SendToController(new CRequest(PRIREBEXCommonHead.Head(cmd), m_boxIP, 9021) { Context = context, ContextNew = contextNew, Timeout = 10 });
        }

        private static string Json(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        private static JObject ParseObject(string text)
        {
            try
            {
                return string.IsNullOrEmpty(text) ? null : JToken.Parse(text) as JObject;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary> 表单（application/x-www-form-urlencoded）里的一项 </summary>
        private static string Form(string body, string key)
        {
            string pair = body.Split('&').FirstOrDefault(x => x.StartsWith(key + "="));
            return pair == null ? null : Uri.UnescapeDataString(pair.Substring(key.Length + 1).Replace('+', ' '));
        }

        private static int Cents(string money)
        {
            return (int)Math.Round(decimal.Parse(money) * 100);
        }

        private void StartUdp(IPEndPoint endPoint)
        {
            UdpClient udp = new UdpClient();
            udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            udp.Client.Bind(endPoint);
            lock (m_udps) m_udps.Add(udp);
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        IPEndPoint from = null;
                        PRIREBEXEnvelope envelope = PRIREBEXEnvelope.Parse(Encoding.UTF8.GetString(udp.Receive(ref from)));
                        if (envelope.Request == null) continue;
                        envelope.Request.IP = from.Address.ToString();
                        byte[] reply = Encoding.UTF8.GetBytes(PRIREBEXEnvelope.Wire(new PRIREBEXEnvelope { Id = envelope.Id, Response = PRIREBEXNetParkBox.Dispatch(envelope.Request) }));
                        udp.Send(reply, reply.Length, from);
                    }
                }
                catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
                {
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary> 算费接口：表单 param=JSON，应答 {code,msg,data} </summary>
        private void HttpLoop()
        {
            while (m_http.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = m_http.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string path = context.Request.Url.AbsolutePath;
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                JObject param = ParseObject(Form(body, "param"));
                Console.WriteLine("[中心接口] {0} {1}", path, param == null ? "" : param.ToString(Formatting.None));
                byte[] reply;
                byte[] file;
                if (path.Contains("/chargestandard/"))
                {
                    context.Response.StatusCode = m_standards.TryGetValue(Path.GetFileName(path), out file) ? 200 : 404;
                    reply = file ?? new byte[0];
                }
                else
                {
                    reply = Encoding.UTF8.GetBytes(Json(Api(path.Substring(path.LastIndexOf('/') + 1), param ?? new JObject())));
                }
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            }
        }

        private object Api(string name, JObject param)
        {
            string plate = (string)(param["Plate"] ?? param["carNo"] ?? param["plateNumber"]) ?? "";
            JObject task = Task(plate);
            int cents;
            switch (name)
            {
                case "get_enter_record":
                    return new { code = 0, msg = "", data = task == null ? new object[0] : new object[] { EnterRecord(task) } };
                case "get_inrecord_payresult":
                    return new { code = 0, msg = "", data = task == null ? new object[0] : new object[] { new { ConvertToEnterInfo = new { ID = (string)task["EnterRecordId"], Plate = plate, EnterTime = (string)task["EnterTime"] } } } };
                case "get_nissp_coupon":
                    List<prkDiscount> discounts;
                    return new { code = 0, msg = "", data = m_discounts.TryGetValue(plate, out discounts) ? discounts : new List<prkDiscount>() };
                case "get_third_payqrcode":
                    // 出口等待缴费：记下任务（出场记录号即任务号），坐席的 OutOpen、云支付按它处理
                    m_tasks[plate] = new JObject { ["BussinessType"] = "OutOpen", ["TaskID"] = param["outRecordId"], ["Plate"] = plate, ["EnterRecordId"] = param["enterRecordId"],
                        ["DeviceId"] = param["chargeDeviceID"], ["AccountReceivable"] = (decimal)(param["charge"] ?? 0) / 100 };
                    Console.WriteLine("[中心] 出口待缴费 {0} {1:0.00} 元（任务 {2}）", plate, (decimal)(param["charge"] ?? 0) / 100, param["outRecordId"]);
                    return new { code = 0, msg = "", data = m_feeUrl + "pay?orderNo=" + (string)param["orderNo"] + "&paid=" + (m_payments.TryGetValue(plate, out cents) ? cents : 0) };
                default:
                    return new { code = 0, msg = "", data = "" };
            }
        }

        private static object EnterRecord(JObject task)
        {
            return new { recordId = (string)task["EnterRecordId"], carNo = (string)task["Plate"], inTime = (string)task["EnterTime"] };
        }
    }
}
