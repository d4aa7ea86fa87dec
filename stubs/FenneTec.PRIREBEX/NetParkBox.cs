// 替身：厂家设备网络 SDK 的 FenneTec.PRIREBEXNetParkBox（原库不可得）。
// 报文（CRequest/CResponse）以一行 JSON 经 TCP 收发：连接建立后双方都可发请求，应答按编号对回。
// 收到的请求交给 PRIREBEXGlobalIOCSetting 容器里按 "命令_产品类型"（或 "命令"）名注册的适配器，其 Process 的结果即应答；
// 不带协议头的请求按内容的类型名（如 "prkTicketParam"）找适配器。
// 设备授权（InitEldetiaPath 目录下的授权文件）替身无法校验：每个设备连接都报告"未授权"。
using Autofac;
using FenneTec.PRIREBEXHead;
using FenneTec.PRIREBEXNetBase;
using FenneTec.QuateRix;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace FenneTec.PRIREBEXNetParkBox
{
    public class PRIREBEXNetParkBox
    {
        private static readonly PRIREBEXNetParkBox m_instance = new PRIREBEXNetParkBox();

        private static prireBex_IPSearchCallback m_searchCallback;

        private static prireBex_AuthorizeNotify m_authorizeNotify;

        private prireBex_ConnectionNotify m_connNotify;

        private bool m_debug;

        private string m_serverIP = "";

        private string m_localIP;

        private string m_authPath;

        private readonly List<TcpListener> m_listeners = new List<TcpListener>();

        private readonly ConcurrentDictionary<PRIREBEXLink, bool> m_links = new ConcurrentDictionary<PRIREBEXLink, bool>();

        private readonly List<ushort> m_clientPorts = new List<ushort>();

        private ConcurrentDictionary<string, uint> m_blackDevs = new ConcurrentDictionary<string, uint>();

        private List<DevActiveState> m_activeList = new List<DevActiveState>();

        public static PRIREBEXNetParkBox Instance()
        {
            return m_instance;
        }

        public static void setIPSeachProcssCallback(prireBex_IPSearchCallback callback)
        {
            m_searchCallback = callback;
        }

        public static void SetAuthorizeCallback(prireBex_AuthorizeNotify callback)
        {
            m_authorizeNotify = callback;
        }

        public void InitTCPIP(bool debugMode, int productType, int deviceType, string reserve, bool autoConnect, prireBex_ConnectionNotify connectionNotify,
            prireBex_KeyContactCallback keyContact = null, prireBexEldetia_callback eldetia = null, prireBexMachineInfo_callback machineInfo = null,
            prireBex_GetSignatureDataCallback signature = null)
        {
            m_debug = debugMode;
            m_connNotify = connectionNotify;
        }

        /// <summary> 授权文件目录 </summary>
        public void InitEldetiaPath(string path)
        {
            m_authPath = path;
        }

        /// <summary> 本机信息：服务端口绑定在这个 IP 上，主动连接也从这个 IP 发出 </summary>
        public void setDeviceInfo(uint deviceId, string ip, string mac)
        {
            m_localIP = ip;
        }

        public void setServerIP(string ip)
        {
            m_serverIP = ip ?? "";
        }

        public string getServerIP()
        {
            return m_serverIP;
        }

        public void setBlackDevsList(ConcurrentDictionary<string, uint> blackDevs)
        {
            m_blackDevs = blackDevs ?? new ConcurrentDictionary<string, uint>();
        }

        public void SetDevActiveList(List<DevActiveState> activeList)
        {
            m_activeList = activeList;
        }

        /// <summary> 在本机 IP 的端口上监听，接受的连接收发报文；成功返回 1 </summary>
        public byte StartServer(ushort port, int bufferSize)
        {
            try
            {
                TcpListener listener = new TcpListener(LocalAddress(), port);
                listener.Start();
                lock (m_listeners) m_listeners.Add(listener);
                new Thread(() => AcceptLoop(listener)) { IsBackground = true }.Start();
                return 1;
            }
            catch (Exception ex)
            {
                Trace("StartServer " + port + " " + ex.Message);
                return 0;
            }
        }

        /// <summary> 连到服务器 IP 的端口并保持连接；成功返回 1 </summary>
        public byte StartClient(ushort port, int bufferSize)
        {
            lock (m_clientPorts)
            {
                if (!m_clientPorts.Contains(port)) m_clientPorts.Add(port);
            }
            return (byte)(GetLink(m_serverIP, port, true) != null ? 1 : 0);
        }

        public bool CheckSvrPortConn(ushort port)
        {
            return m_links.Keys.Any(l => l.RemoteIP == m_serverIP && l.Port == port && l.Connected);
        }

        /// <summary> 断开所有连接并停止监听 </summary>
        public void DisConnected()
        {
            lock (m_listeners)
            {
                m_listeners.ForEach(l => l.Stop());
                m_listeners.Clear();
            }
            foreach (PRIREBEXLink link in m_links.Keys) link.Close();
        }

        /// <summary> 断开与服务器的连接 </summary>
        public void CleanSvrConnect()
        {
            foreach (PRIREBEXLink link in m_links.Keys.Where(l => l.RemoteIP == m_serverIP)) link.Close();
        }

        public CResponse SendToController(CRequest request)
        {
            if (request == null || m_blackDevs.ContainsKey(request.IP ?? ""))
            {
                return null;
            }
            PRIREBEXLink link = m_links.Keys.FirstOrDefault(l => l.RemoteIP == request.IP && l.Connected)
                ?? GetLink(request.IP, request.Port > 0 ? request.Port : PRIREBEXGlobalConfiguration.port8021(), false);
            return link == null ? null : link.Request(request);
        }

        public CResponse SendToCenter(CRequest request)
        {
            if (request == null)
            {
                return null;
            }
            string ip = string.IsNullOrEmpty(request.IP) ? m_serverIP : request.IP;
            int port = request.Port;
            if (port <= 0)
            {
                lock (m_clientPorts) port = m_clientPorts.Count > 0 ? m_clientPorts[0] : PRIREBEXGlobalConfiguration.port8021();
            }
            PRIREBEXLink link = GetLink(ip, port, true);
            return link == null ? null : link.Request(request);
        }

        /// <summary> UDP 发给请求的 IP（默认 8021 端口；没有 IP 则广播），等一个应答 </summary>
        public CResponse UdpSend(CRequest request)
        {
            int port = request.Port > 0 ? request.Port : PRIREBEXGlobalConfiguration.port8021();
            IPEndPoint target = string.IsNullOrEmpty(request.IP) ? BroadcastEndPoint() : new IPEndPoint(IPAddress.Parse(request.IP), port);
            return Udp(request, target, 0).FirstOrDefault();
        }

        /// <summary> 本机网段广播（回环广播地址），等第一个应答 </summary>
        public CResponse SendBroadCast(CRequest request)
        {
            return Udp(request, BroadcastEndPoint(), 0).FirstOrDefault();
        }

        /// <summary> 广播搜索设备，2 秒内的应答交给搜索回调 </summary>
        public int IPSearch()
        {
            CRequest request = new CRequest { HeadPara = PRIREBEXCommonHead.Head(0x701), Timeout = 2 };
            new Thread(() =>
            {
                List<comRegData> regData = Udp(request, BroadcastEndPoint(), 2).Select(r => (r.Context as comResultItemStatus)?.context as comRegData ?? r.Context as comRegData).Where(r => r != null).ToList();
                if (m_searchCallback != null) m_searchCallback(request.HeadPara, regData, m_localIP);
            }) { IsBackground = true }.Start();
            return 1;
        }

        /// <summary> 把收到的请求交给按名注册的适配器，返回应答 </summary>
        public static CResponse Dispatch(CRequest request)
        {
            PRIREBEX_HEAD_Para head = request.HeadPara ?? new PRIREBEX_HEAD_Para();
            // 不带协议头的请求按内容的类型名交给适配器
            string cmd = request.HeadPara == null && request.Context != null ? request.Context.GetType().Name : head.cmd.ToString("X");
            IContainer container = PRIREBEXGlobalIOCSetting.Instance().Container;
            PRIREBEXAdapterBase adapter = null;
            if (container != null)
            {
                adapter = container.ResolveOptionalNamed<PRIREBEXAdapterBase>(cmd + "_" + head.producttype)
                    ?? container.ResolveOptionalNamed<PRIREBEXAdapterBase>(cmd);
            }
            if (adapter == null)
            {
                return new CResponse { HeadPara = head, Result = -1, ResultDescription = "没有处理命令 " + cmd + " 的适配器" };
            }
            FenneTec.QuateRix.QuateRix result = adapter.Process(request);
            CResponse response = result as CResponse ?? new CResponse { Context = result?.Context, ContextNew = result?.ContextNew, Result = result?.Result ?? -1 };
            response.HeadPara = response.HeadPara ?? head;
            return response;
        }

        private IPAddress LocalAddress()
        {
            IPAddress address;
            return IPAddress.TryParse(m_localIP, out address) ? address : IPAddress.Any;
        }

        private static IPEndPoint BroadcastEndPoint()
        {
            return new IPEndPoint(IPAddress.Parse("127.255.255.255"), PRIREBEXGlobalConfiguration.broadCastPort());
        }

        private void AcceptLoop(TcpListener listener)
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    string ip = ((IPEndPoint)client.Client.RemoteEndPoint).Address.ToString();
                    if (m_blackDevs.ContainsKey(ip))
                    {
                        client.Close();
                        continue;
                    }
                    Open(new PRIREBEXLink(client, ip, ((IPEndPoint)listener.LocalEndpoint).Port, this));
                }
            }
            catch (Exception ex)
            {
                Trace("监听结束 " + ex.Message);
            }
        }

        private PRIREBEXLink GetLink(string ip, int port, bool toServer)
        {
            PRIREBEXLink link = m_links.Keys.FirstOrDefault(l => l.RemoteIP == ip && l.Port == port && l.Connected);
            if (link != null || string.IsNullOrEmpty(ip))
            {
                return link;
            }
            try
            {
                TcpClient client = new TcpClient(new IPEndPoint(LocalAddress(), 0));
                client.Connect(ip, port);
                return Open(new PRIREBEXLink(client, ip, port, this));
            }
            catch (Exception ex)
            {
                Trace("连接 " + ip + ":" + port + " 失败 " + ex.Message);
                return null;
            }
        }

        private PRIREBEXLink Open(PRIREBEXLink link)
        {
            m_links[link] = true;
            link.Start();
            Notify(link, 1);
            if (link.RemoteIP != m_serverIP && m_authorizeNotify != null)
            {
                m_authorizeNotify(link.RemoteIP, false);
            }
            return link;
        }

        internal void Closed(PRIREBEXLink link)
        {
            bool removed;
            if (m_links.TryRemove(link, out removed))
            {
                Notify(link, 0);
            }
        }

        private void Notify(PRIREBEXLink link, int status)
        {
            if (m_connNotify != null)
            {
                m_connNotify(0, status, (ushort)link.LocalPort, link.RemoteIP, link.Port);
            }
        }

        internal void Trace(string text)
        {
            if (m_debug)
            {
                Console.WriteLine("[PRIREBEX] " + text);
            }
        }

        private List<CResponse> Udp(CRequest request, IPEndPoint target, int collectSeconds)
        {
            List<CResponse> responses = new List<CResponse>();
            using (UdpClient udp = new UdpClient(new IPEndPoint(LocalAddress(), 0)))
            {
                udp.EnableBroadcast = true;
                byte[] data = Encoding.UTF8.GetBytes(PRIREBEXEnvelope.Wire(new PRIREBEXEnvelope { Id = 1, Request = request }));
                udp.Send(data, data.Length, target);
                DateTime end = DateTime.Now.AddSeconds(collectSeconds > 0 ? collectSeconds : Math.Max(request.Timeout, 3));
                while (DateTime.Now < end)
                {
                    udp.Client.ReceiveTimeout = Math.Max(1, (int)(end - DateTime.Now).TotalMilliseconds);
                    try
                    {
                        IPEndPoint from = null;
                        PRIREBEXEnvelope reply = PRIREBEXEnvelope.Parse(Encoding.UTF8.GetString(udp.Receive(ref from)));
                        if (reply.Response != null)
                        {
                            reply.Response.IP = from.Address.ToString();
                            responses.Add(reply.Response);
                            if (collectSeconds == 0) break;
                        }
                    }
                    catch (SocketException)
                    {
                        break;
                    }
                }
            }
            return responses;
        }
    }

    /// <summary>
    /// 线上的一条消息：请求或应答，带编号
    /// </summary>
    public class PRIREBEXEnvelope
    {
        public long Id { get; set; }

        public CRequest Request { get; set; }

        public CResponse Response { get; set; }

        public static string Wire(PRIREBEXEnvelope envelope)
        {
            return JsonConvert.SerializeObject(envelope, FenneTec.QuateRix.QuateRix.WireSettings);
        }

        public static PRIREBEXEnvelope Parse(string line)
        {
            return JsonConvert.DeserializeObject<PRIREBEXEnvelope>(line, FenneTec.QuateRix.QuateRix.WireSettings);
        }
    }

    /// <summary>
    /// 一条保持着的 TCP 连接：发请求等应答，收请求交给适配器
    /// </summary>
    internal class PRIREBEXLink
    {
        private readonly TcpClient m_client;

        private readonly StreamReader m_reader;

        private readonly StreamWriter m_writer;

        private readonly PRIREBEXNetParkBox m_owner;

        private readonly ConcurrentDictionary<long, TaskCompletionSource<CResponse>> m_pending = new ConcurrentDictionary<long, TaskCompletionSource<CResponse>>();

        private long m_nextId;

        public PRIREBEXLink(TcpClient client, string remoteIP, int port, PRIREBEXNetParkBox owner)
        {
            m_client = client;
            m_owner = owner;
            RemoteIP = remoteIP;
            Port = port;
            LocalPort = ((IPEndPoint)client.Client.LocalEndPoint).Port;
            m_reader = new StreamReader(client.GetStream(), new UTF8Encoding(false));
            m_writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true };
        }

        public string RemoteIP { get; private set; }

        public int Port { get; private set; }

        public int LocalPort { get; private set; }

        public bool Connected { get; private set; } = true;

        public void Start()
        {
            new Thread(ReadLoop) { IsBackground = true }.Start();
        }

        public CResponse Request(CRequest request)
        {
            long id = Interlocked.Increment(ref m_nextId);
            TaskCompletionSource<CResponse> wait = new TaskCompletionSource<CResponse>();
            m_pending[id] = wait;
            try
            {
                Write(new PRIREBEXEnvelope { Id = id, Request = request });
                return wait.Task.Wait(TimeSpan.FromSeconds(request.Timeout > 0 ? request.Timeout : 5)) ? wait.Task.Result : null;
            }
            catch (Exception ex)
            {
                m_owner.Trace("发送失败 " + ex.Message);
                return null;
            }
            finally
            {
                m_pending.TryRemove(id, out wait);
            }
        }

        public void Close()
        {
            Connected = false;
            m_client.Close();
            m_owner.Closed(this);
        }

        private void Write(PRIREBEXEnvelope envelope)
        {
            string line = PRIREBEXEnvelope.Wire(envelope);
            m_owner.Trace(RemoteIP + ":" + Port + " <= " + line);
            lock (m_writer)
            {
                m_writer.WriteLine(line);
            }
        }

        private void ReadLoop()
        {
            try
            {
                string line;
                while ((line = m_reader.ReadLine()) != null)
                {
                    m_owner.Trace(RemoteIP + ":" + Port + " => " + line);
                    PRIREBEXEnvelope envelope = PRIREBEXEnvelope.Parse(line);
                    TaskCompletionSource<CResponse> wait;
                    if (envelope.Response != null && m_pending.TryGetValue(envelope.Id, out wait))
                    {
                        envelope.Response.IP = RemoteIP;
                        wait.TrySetResult(envelope.Response);
                    }
                    else if (envelope.Request != null)
                    {
                        envelope.Request.IP = RemoteIP;
                        ThreadPool.QueueUserWorkItem(_ => Answer(envelope));
                    }
                }
            }
            catch (Exception ex)
            {
                m_owner.Trace(RemoteIP + ":" + Port + " 连接断开 " + ex.Message);
            }
            Close();
        }

        private void Answer(PRIREBEXEnvelope envelope)
        {
            CResponse response;
            try
            {
                response = PRIREBEXNetParkBox.Dispatch(envelope.Request);
            }
            catch (Exception ex)
            {
                response = new CResponse { HeadPara = envelope.Request.HeadPara, Result = -1, ResultDescription = ex.GetBaseException().Message };
            }
            try
            {
                Write(new PRIREBEXEnvelope { Id = envelope.Id, Response = response });
            }
            catch (Exception ex)
            {
                m_owner.Trace("应答失败 " + ex.Message);
            }
        }
    }
}
