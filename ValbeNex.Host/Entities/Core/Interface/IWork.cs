using FenneTec.QuateRix;
using ValbeNex.Entities.PRIREBEXModel;

namespace ValbeNex.Entities.Core.Interface
{
    /// <summary>
    /// 上传适配器：按命令名注册；把盒子的消息转成发给网管的请求，并处理网管的应答
    /// </summary>
    public interface IWork
    {
        /// <summary> 返回的 Value 是发给网管的 CRequest；返回 null 表示不发 </summary>
        RequestArgs ConvertDataToServer(RequestArgs args);

        ResponseArgs ClientCallBack(CResponse response);
    }

    /// <summary>
    /// 把盒子的消息同步给网管
    /// </summary>
    public interface ISyncWebMasterProxy
    {
        ResponseArgs SendToServer(RequestArgs requestArgs);
    }
}
