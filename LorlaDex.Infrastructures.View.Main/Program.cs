using LorlaDex.Entities.Utility;
using LorlaDex.Infrastructures.Utility;
using System;
using System.Windows.Forms;

namespace LorlaDex.Infrastructures.View.Main
{
    static class Program
    {
        /// <summary>
        /// 盒子启动：环境（配置、日志）→ 引擎注册并建容器 → 启动任务 → 主窗口
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            EnvironmentInfo.Log.WriteInfoLog("盒子启动");
            ITypeFinder typeFinder = new AppDomainTypeFinder(AppDomain.CurrentDomain.BaseDirectory);
            DependencyManage.Instance().Initialize(typeFinder);
            DependencyManage.Instance().RunStartupTasks(typeFinder);
            Application.Run(new MainForm());
        }
    }
}
