/*
 * Base class for upload adapters: subclasses supply ConvertDataToServer, and ClientCallBack
 * provides a default mapping of the server reply.
 */
using FenneTec.QuateRix;
using ValbeNex.Entities.Core.Interface;
using ValbeNex.Entities.PRIREBEXModel;

namespace ValbeNex.Entities.Core
{
    /// <summary>
    /// 上传适配器基类：应答默认只看网管是否应答、结果码
    /// </summary>
    public abstract class BaseWork : IWork
    {
        public abstract RequestArgs ConvertDataToServer(RequestArgs args);

        /// <summary>
        /// A null response means no reply: Success false, ResultCode 0, a message set and Value
        /// null; otherwise Success is true whatever Result holds, so callers must check ResultCode.
        /// </summary>
        public virtual ResponseArgs ClientCallBack(CResponse response)
        {
            ResponseArgs result = new ResponseArgs();
            result.Success = response != null;
            result.ResultCode = response != null ? response.Result : 0;
            result.Message = response != null ? null : "网管无应答";
            result.Value = response != null ? response.Context : null;
            return result;
        }
    }
}
