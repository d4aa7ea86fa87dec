using LorlaDex.Entities.Task;
using LorlaDex.Entities.Utility;

namespace LorlaDex.Adapter.Task
{
    /// <summary>
    /// 调试模式下发失败时记入同步任务，由下发线程重发
    /// </summary>
    public static class SyncDebugMode
    {
        public const string BusinessType = "DebugMode_DOWN";

        /// <param name="request">下发的报文（CRequest 的 JSON）</param>
        /// <param name="deviceId">控制机</param>
        /// <param name="mode">0 进入调试，1 退出调试</param>
        public static void AddDownLoadData(string request, uint deviceId, int mode)
        {
            EnvironmentInfo.Dependency.ResolveType<ITaskDataManager>().AddData(request, BusinessType, deviceId.ToString(), mode);
        }
    }
}
