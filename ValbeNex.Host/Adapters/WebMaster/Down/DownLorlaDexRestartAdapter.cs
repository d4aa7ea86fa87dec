/*
 * Handles the restart command by killing the first running process that MachineHelper finds by
 * name. It starts nothing itself, always returns null, and only logs failures.
 */
using System;
using FenneTec.QuateRix;
using NewG3.Framework.Helper;

namespace ValbeNex.Adapters.WebMaster.Down
{
    public class DownLorlaDexRestartAdapter : PRIREBEXAdapterBase
    {
        public override QuateRix Process(QuateRix request)
        {
            try
            {
                LogHelper.Warning("接收到网管服务端信息,下发盒子重启指令");
                var p = Entities.Comm.MachineHelper.GetProcessesByName("LorlaDex.Infrastructures.View.Main");
                LogHelper.Warning("接收到网管服务端信息,下发盒子重启指令1");
                if (p != null && p.Length > 0)
                {
                    // When no process matches, nothing is killed and the success message is still
                    // logged.
                    p[0].Kill();
                }
                LogHelper.Info("盒子重启成功");
            }
            catch (Exception exception)
            {
                LogHelper.Error("DownLorlaDexRestartAdapter.Process\n" + exception.ToString());
            }
            return null;
        }
    }
}
