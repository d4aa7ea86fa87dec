/*
 * Entry point of the box program: holds the single main window so that registrars and startup
 * tasks can reach it, and runs the startup sequence on the STA thread.
 */
using LorlaDex.Entities.EnterOutManage.Screen;
using LorlaDex.Entities.Utility;
using LorlaDex.Infrastructures.Utility;
using LorlaDex.UseCases.EnterOutManage;
using System;
using System.Windows.Forms;

namespace LorlaDex.Infrastructures.View.Main
{
    static class Program
    {
        /// <summary> 主窗口，引擎注册界面时用 </summary>
        public static MainForm MainWindow { get; private set; }

        /// <summary>
        /// 盒子启动：环境（配置、日志）→ 主窗口 → 引擎注册（含主窗口的界面）并建容器 → 设备与视频监控 → 启动任务 → 显示主窗口
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            EnvironmentInfo.Log.WriteInfoLog("盒子启动");
            // The window must exist before Initialize, because the view registrar puts this very
            // instance into the container.
            MainWindow = new MainForm();
            ITypeFinder typeFinder = new AppDomainTypeFinder(AppDomain.CurrentDomain.BaseDirectory);
            DependencyManage.Instance().Initialize(typeFinder);
            EnvironmentInfo.Dependency.ResolveType<UCMonitor>().Start();
            EnvironmentInfo.Dependency.ResolveType<UCMonitorComm>().Start();
            EnvironmentInfo.Dependency.ResolveType<UCTrustee>().GetTrusteeInfoFromDB();
            DependencyManage.Instance().RunStartupTasks(typeFinder);
            Application.Run(MainWindow);
            // Runs only after the message loop has ended, that is, once the main window has
            // closed.
            EnvironmentInfo.Dependency.ResolveType<LedScreenManager>().Close();
        }
    }
}
