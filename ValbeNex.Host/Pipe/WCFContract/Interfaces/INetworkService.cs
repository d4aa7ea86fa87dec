/*
 * Duplex WCF contract between the proxy and a box: the box calls SendData and the proxy pushes
 * messages back through ReceiveData on the callback channel; both are one-way, so neither caller
 * waits for a reply.
 */
using System.ServiceModel;

namespace ValbeNex.Pipe.WCFContract.Interfaces
{
    /// <summary>
    /// 代理的管道服务：盒子发来消息，代理经回调把消息发给盒子
    /// </summary>
    [ServiceContract(CallbackContract = typeof(INetworkCallback))]
    public interface INetworkService
    {
        [OperationContract(IsOneWay = true)]
        void SendData(RequestArg arg);
    }

    /// <summary>
    /// 盒子一侧的回调
    /// </summary>
    public interface INetworkCallback
    {
        [OperationContract(IsOneWay = true)]
        void ReceiveData(RequestArg arg);
    }
}
