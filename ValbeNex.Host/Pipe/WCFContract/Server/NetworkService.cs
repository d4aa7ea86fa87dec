/*
 * Server side of the pipe. Each SendData call records the caller's callback channel in a static
 * list and then raises the static ClientMessageReceived event with the message. PostData sends a
 * message to every recorded channel and drops any channel whose call throws. The list and the
 * event are static, so they are shared across all service instances.
 */
using NewG3.Framework.Helper;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using ValbeNex.Pipe.WCFContract.Interfaces;

namespace ValbeNex.Pipe.WCFContract.Server
{
    public delegate void ClientMessageReceivedHandle(RequestArg arg);

    /// <summary>
    /// 管道服务的实现：收到盒子的消息即发出 ClientMessageReceived；记住发过消息的盒子，PostData 经回调发给它们
    /// </summary>
    public class NetworkService : INetworkService
    {
        private static readonly List<INetworkCallback> m_clients = new List<INetworkCallback>();

        public static event ClientMessageReceivedHandle ClientMessageReceived;

        public void SendData(RequestArg arg)
        {
            // Outside a WCF call OperationContext.Current is null; then no channel is recorded and
            // only the event fires.
            INetworkCallback client = OperationContext.Current != null ? OperationContext.Current.GetCallbackChannel<INetworkCallback>() : null;
            lock (m_clients)
            {
                // The Contains check keeps the same channel from being added twice.
                if (client != null && !m_clients.Contains(client))
                {
                    m_clients.Add(client);
                }
            }
            // The handler is copied to a local so that an unsubscribe between the null check and
            // the call cannot make it null.
            ClientMessageReceivedHandle handle = ClientMessageReceived;
            if (handle != null)
            {
                handle(arg);
            }
        }

        public static void PostData(RequestArg arg)
        {
            lock (m_clients)
            {
                // Iterates a snapshot because Remove inside the loop would break enumeration of
                // the list; the lock is held while callbacks run, so a concurrent SendData waits
                // for the broadcast to finish.
                foreach (INetworkCallback client in m_clients.ToArray())
                {
                    try
                    {
                        client.ReceiveData(arg);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Warning("管道客户端已断开:" + ex.Message);
                        m_clients.Remove(client);
                    }
                }
            }
        }
    }
}
