using System;
using System.IO;
using System.Threading;

namespace LorlaDex.Tests.Screen
{
    /// <summary>
    /// 替身程序的 led 角色：在 ip 的 UDP 9090 收网络屏的报文，两个 socat 串口（COM1、COM2，在临时目录）收串口屏的报文；
    /// 用 DLL 的屏的调用由 stubs/native 的替身记入 LORLADEX_LED_LOG 指定的文件
    /// </summary>
    public class LedStandIn : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "lorladex-led-" + Guid.NewGuid().ToString("N"));

        public readonly StandInProcess Process;

        public LedStandIn(string ip)
        {
            Directory.CreateDirectory(Dir);
            Process = new StandInProcess(string.Format("led {0} {1} {2}", ip, Port("COM1"), Port("COM2")), "LED 屏已启动");
        }

        public string Port(string name)
        {
            return Path.Combine(Dir, name);
        }

        /// <summary> 换一个新的调用记录文件 </summary>
        public string NewNativeLog()
        {
            string log = Path.Combine(Dir, Guid.NewGuid().ToString("N") + ".log");
            // The variable is set on this test process, so it applies to every native screen call
            // made here until the next NewNativeLog.
            Environment.SetEnvironmentVariable("LORLADEX_LED_LOG", log);
            return log;
        }

        public void Dispose()
        {
            // The process is asked to quit and given half a second before it is disposed and its
            // folder deleted.
            Process.Type("quit");
            Thread.Sleep(500);
            Process.Dispose();
            Directory.Delete(Dir, true);
        }
    }
}
