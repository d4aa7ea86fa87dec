/*
 * Entry point that either manages the Windows service through sc.exe or runs the proxy. -s creates
 * an auto-start service whose command line re-runs this exe with -service and then starts it; -u
 * stops and deletes it; -service hands control to the service manager; any other or no argument
 * runs in the console until Ctrl+C. ValbeNexHost.Start builds the container before giving it to
 * the SDK and before starting the server connection and the pipe, and Stop shuts down in reverse
 * order.
 */
using FenneTec.PRIREBEXNetBase;
using NewG3.Framework.Helper;
using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;
using ValbeNex.Entities.Core;
using ValbeNex.Infrastructures.ClientProxy;
using ValbeNex.Infrastructures.WebMasterProxy;

namespace ValbeNex.Host
{
    /// <summary>
    /// ValbeNex.Host.exe：-s 安装为 Windows 服务并启动，-u 停止并卸载服务（安装程序先 -u 再 -s），
    /// -service 由服务管理器启动时用，不带参数则在前台运行直到 Ctrl+C
    /// </summary>
    public static class Program
    {
        public const string ServiceName = "ValbeNex.Host";

        public static int Main(string[] args)
        {
            string arg = args.Length > 0 ? args[0] : "";
            switch (arg)
            {
                case "-s":
                    // The escaped quotes keep an exe path with spaces intact inside binPath with
                    // -service after it; the exit code of create is ignored and Main returns that
                    // of start.
                    Sc("create " + ServiceName + " binPath= \"\\\"" + System.Reflection.Assembly.GetEntryAssembly().Location + "\\\" -service\" start= auto");
                    return Sc("start " + ServiceName);
                case "-u":
                    Sc("stop " + ServiceName);
                    return Sc("delete " + ServiceName);
                case "-service":
                    ServiceBase.Run(new HostService());
                    return 0;
                default:
                    ManualResetEvent stopped = new ManualResetEvent(false);
                    // Setting e.Cancel stops Ctrl+C from ending the process at once, so execution
                    // continues past WaitOne and Stop runs.
                    Console.CancelKeyPress += (s, e) => { e.Cancel = true; stopped.Set(); };
                    ValbeNexHost.Start();
                    Console.WriteLine("ValbeNex.Host 已启动（日志在程序目录 Log），Ctrl+C 结束");
                    stopped.WaitOne();
                    ValbeNexHost.Stop();
                    return 0;
            }
        }

        /// <summary> 执行 Windows 的 sc.exe </summary>
        private static int Sc(string arguments)
        {
            try
            {
                // With UseShellExecute false, sc runs in this console and its output shows there;
                // its exit code becomes the result, and a launch failure returns 1.
                Process sc = Process.Start(new ProcessStartInfo("sc.exe", arguments) { UseShellExecute = false });
                sc.WaitForExit();
                return sc.ExitCode;
            }
            catch (Exception ex)
            {
                Console.WriteLine("sc " + arguments + " 失败: " + ex.Message);
                return 1;
            }
        }
    }

    /// <summary>
    /// 代理的启动与停止：引擎按 Order 执行各注册器并建容器 → SDK 用这个容器按名找下发适配器 → 连网管 → 开管道
    /// </summary>
    public static class ValbeNexHost
    {
        public static void Start()
        {
            LogHelper.Info("ValbeNex.Host 启动");
            EngineContext.Initialize(new AppDomainTypeFinder(AppDomain.CurrentDomain.BaseDirectory));
            // Must follow Initialize, because Current is null until then.
            PRIREBEXGlobalIOCSetting.Instance().Container = EngineContext.Current.Container;
            WebMasterService.Instance.Start();
            NetworkServiceProxy.Instance.Start();
        }

        public static void Stop()
        {
            // The pipe is stopped first, then the server connection, reversing the start order.
            NetworkServiceProxy.Instance.Stop();
            WebMasterService.Instance.Close();
            LogHelper.Info("ValbeNex.Host 停止");
        }
    }

    /// <summary>
    /// Service wrapper used under -service; ServiceName must equal the name given to sc for the
    /// service manager to match it.
    /// </summary>
    public class HostService : ServiceBase
    {
        public HostService()
        {
            ServiceName = Program.ServiceName;
        }

        protected override void OnStart(string[] args)
        {
            ValbeNexHost.Start();
        }

        protected override void OnStop()
        {
            ValbeNexHost.Stop();
        }
    }
}
