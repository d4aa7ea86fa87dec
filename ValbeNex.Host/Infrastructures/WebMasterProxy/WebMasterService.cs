/*
 * Starts and stops the TCP client that SyncWebMasterProxy sends requests through. Start wires
 * logging callbacks, initialises the client, picks the server IP and port, and then starts it. The
 * chosen IP is also stored in EnvironmentInfo, where outgoing requests pick it up. Close
 * disconnects the client.
 */
using System;
using System.Linq;
using FenneTec.PRIREBEXNetBase;
using FenneTec.PRIREBEXNetParkBox;
using NewG3.Framework.Helper;
using ValbeNex.Entities.Common;

namespace ValbeNex.Infrastructures.WebMasterProxy
{
    public class WebMasterService
    {
        public WebMasterService()
        {
        }

        private static object objLock = new object();
        private static WebMasterService _instance;

        /// <summary>
        /// Static fields keep the callback delegates reachable after Start returns, for as long as
        /// the process runs.
        /// </summary>
        public static prireBex_ConnectionNotify m_ConnectNotify = null;
        public static prireBex_AuthorizeNotify m_AuthorizeNotify = null;
        /// <summary>
        /// Each access calls PRIREBEXNetParkBox.Instance() afresh and caches nothing here.
        /// </summary>
        public static PRIREBEXNetParkBox TcpServer
        {
            get { return PRIREBEXNetParkBox.Instance(); }
        }

        public static WebMasterService Instance
        {
            get
            {
                // Double-checked locking: the outer check skips the lock once the instance exists,
                // and the inner check stops two threads that both saw null from each creating one.
                if (_instance == null)
                {
                    lock (objLock)
                    {
                        if (_instance == null)
                            _instance = new WebMasterService();
                    }
                }
                return _instance;
            }
        }



        public bool Start()
        {
            try
            {

                LogHelper.Info("WebMasterProxy开始启动服务");
                m_ConnectNotify = new prireBex_ConnectionNotify(ConnectionNotify_Callback);
                m_AuthorizeNotify = new prireBex_AuthorizeNotify(AuthorizeNotify);

                LogHelper.Info("CenterServicesProxy Initilization 9999");
                bool bPRIREBEXDeBugMode = false;
                string strDeBugMode = ConfigHelper.GetAppSetting("PRIREBEXDeBugMode");
                LogHelper.Info("CenterServicesProxy InitTCPIP");
                // Debug mode is passed as false, and the connection callback is the only
                // notification supplied; the other slots are null.
                TcpServer.InitTCPIP(bPRIREBEXDeBugMode, 0x10, 0x20, "", true, m_ConnectNotify, null, null, null, null);
                LogHelper.Info("CenterServicesProxy setProductInfo");

                // The ini key serverip wins when present. When it is absent or empty, the first
                // local address is used, which is null if the machine reports none.
                var jalvitixip = EnvironmentInfo.iNIOperator.Settingini.ContainsKey("serverip") ? EnvironmentInfo.iNIOperator.Settingini["serverip"] : string.Empty;
                if (string.IsNullOrEmpty(jalvitixip))
                {
                    jalvitixip=ComputerHelper.GetIPAddress().FirstOrDefault();
                    LogHelper.Info("CenterServicesProxy JalviTixIP GetIPAddress:" + jalvitixip);
                }
                // LocalIP always takes the first local address, whether or not serverip was
                // configured.
                EnvironmentInfo.LocalIP = ComputerHelper.GetIPAddress().FirstOrDefault();
                LogHelper.Info("CenterServicesProxy JalviTixIP GetIPAddress:" + jalvitixip);
                EnvironmentInfo.JalviTixIP = jalvitixip;
                TcpServer.setServerIP(EnvironmentInfo.JalviTixIP);


                LogHelper.Info("CenterServicesProxy JalviTixIP:" + EnvironmentInfo.JalviTixIP);
                int port = 0;

                string sPort = ConfigHelper.GetAppSetting("ServicePort8026");
                int.TryParse(sPort, out port);
                // A missing, non-numeric or non-positive setting falls back to 8026. For example,
                // "abc" fails TryParse, leaves port at 0, and becomes 8026.
                if (port <= 0)
                {
                    port = 8026;
                }
                // The returned byte is only logged and does not change the result; Start returns
                // false only when an exception is thrown.
                byte bserviceResult = TcpServer.StartClient((ushort)port, 204800);
                LogHelper.Info("servicePort8026 Start Result:" + bserviceResult);
                return true;

            }
            catch (Exception ex)
            {
                LogHelper.Error("CenterServicesProxy Exception:" + ex.Message);
                return false;
            }

        }
        public void Close()
        {


            TcpServer.DisConnected();

        }
        private static void ConnectionNotify_Callback(int type, int status, ushort socketID, string destIP, int port)
        {
            LogHelper.Debug("ConnectionNotify_Callback:" + destIP);
            
        }
        public static void AuthorizeNotify(string ip, bool bPass)
        {
            LogHelper.Info(string.Format("IP:{0},认证结果:{1}", ip, bPass.ToString()));

        }

    }
}
