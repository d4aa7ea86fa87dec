/*
 * Hosts a WCF named-pipe service and relays the messages that arrive on it. The constructor
 * subscribes to NetworkService's static event, so incoming requests reach OnClientMessageReceived.
 * That handler drops heartbeats, forwards the rest to ISyncWebMasterProxy, then raises this
 * class's own event. Start and Stop open and close the ServiceHost, logging failures and returning
 * false instead of throwing.
 */
using NewG3.Framework.Helper;
using ValbeNex.Entities.Core;
using ValbeNex.Entities.Core.Interface;
using ValbeNex.Entities.PRIREBEXModel;
using ValbeNex.Pipe.WCFContract;
using ValbeNex.Pipe.WCFContract.Interfaces;
using ValbeNex.Pipe.WCFContract.Server;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace ValbeNex.Infrastructures.ClientProxy
{
    public delegate void ClientMessageReceivedHandle(RequestArg arg);

    public class NetworkServiceProxy
    {
        /// <summary>
        /// Changed only by the compare-exchange loops below, and read directly when the event is
        /// raised.
        /// </summary>
        private ClientMessageReceivedHandle _ClientMessageReceivedEventHandle;

        public event ClientMessageReceivedHandle ClientMessageReceived
        {
            // Combines from a snapshot and swaps it in only if the field still holds that
            // snapshot. Otherwise it retries with the newer value, so concurrent subscriptions are
            // not lost.
            add
            {
                ClientMessageReceivedHandle current = _ClientMessageReceivedEventHandle;
                ClientMessageReceivedHandle expected;
                do
                {
                    expected = current;
                    ClientMessageReceivedHandle newHandle = (ClientMessageReceivedHandle)Delegate.Combine(expected, value);
                    current = System.Threading.Interlocked.CompareExchange(ref _ClientMessageReceivedEventHandle, newHandle, expected);
                }
                while (current != expected);
            }
            // Uses the same retry loop with Delegate.Remove; removing a handler that was never
            // added leaves the delegate unchanged.
            remove
            {
                ClientMessageReceivedHandle current = _ClientMessageReceivedEventHandle;
                ClientMessageReceivedHandle expected;
                do
                {
                    expected = current;
                    ClientMessageReceivedHandle newHandle = (ClientMessageReceivedHandle)Delegate.Remove(expected, value);
                    current = System.Threading.Interlocked.CompareExchange(ref _ClientMessageReceivedEventHandle, newHandle, expected);
                }
                while (current != expected);
            }
        }

        private static object m_lockObject = new object();

        private static NetworkServiceProxy networkProxy;

        /// <summary>
        /// The outer check skips the lock once the instance exists. The inner check stops two
        /// threads that both passed the outer check from each creating one.
        /// </summary>
        public static NetworkServiceProxy Instance
        {
            get
            {
                if (networkProxy == null)
                {
                    lock (m_lockObject)
                    {
                        if (networkProxy == null)
                        {
                            networkProxy = new NetworkServiceProxy();
                        }
                    }
                }
                return networkProxy;
            }

        }
        /// <summary>
        /// This host starts with no endpoints; Start adds the pipe endpoint before opening.
        /// </summary>
        private ServiceHost _Host = new ServiceHost(typeof(NetworkService));
        public NetworkServiceProxy()
        {
            // Each constructed proxy adds its own handler to the static event.
            NetworkService.ClientMessageReceived += new ValbeNex.Pipe.WCFContract.Server.ClientMessageReceivedHandle(OnClientMessageReceived);
        }
        public ServiceHost Host
        {
            get { return _Host; }
        }
        public bool Start()
        {
            try
            {
                LogHelper.Info("NetworkServerProxy开始启动管道服务");
                // An already open host is left alone. For example, after Stop the state is Closed,
                // so a fresh host is built and given the endpoint again.
                if (_Host.State != System.ServiceModel.CommunicationState.Opened)
                {
                    // 关闭或出错的宿主不能再打开：换一个新宿主
                    if (_Host.State != System.ServiceModel.CommunicationState.Created)
                        _Host = new ServiceHost(typeof(NetworkService));
                    _Host.AddServiceEndpoint(typeof(INetworkService), new NetNamedPipeBinding(), "net.pipe://localhost/EventServiceImpl");
                    _Host.Open();
                }
                LogHelper.Info("启动完成");
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error("NetworkServerProxy Exception:" + ex.Message);
                return false;
            }
        }
        /// <summary>
        /// A closed host cannot reopen, so the next Start replaces it.
        /// </summary>
        public bool Stop()
        {
            try
            {
                LogHelper.Info("NetworkServerProxy开始停止中心服务Stop");
                _Host.Close();
                LogHelper.Info("NetworkServerProxy成功停止中心服务Stop");
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error("NetworkServerProxy停止中心服务:" + ex.Message);
                return false;
            }
        }
        public void PostData(RequestArg arg)
        {
            // Goes through NetworkService's static PostData, not through _Host.
            NetworkService.PostData(arg);
        }
        public void OnClientMessageReceived(RequestArg arg)
        {
            // "PipeHeart" messages are neither forwarded nor raised to subscribers.
            if (arg.CMD != "PipeHeart")
            {
                RequestArgs reqArgs = new RequestArgs() { ServiceID = arg.CMD, Value = arg.Content };
                // The proxy is resolved on every message. If resolving or sending throws, local
                // subscribers miss that message.
                EngineContext.Current.Resolve<ISyncWebMasterProxy>().SendToServer(reqArgs);
                // Local handlers run only after the forward, and only when a subscriber is
                // attached.
                if (_ClientMessageReceivedEventHandle != null)
                {
                    _ClientMessageReceivedEventHandle(arg);
                }
            }

        }
    }
}
