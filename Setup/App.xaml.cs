/*
 * Startup loads the shared static installer settings before creating the first window, because
 * that window's title binding reads them.
 */
using System.Windows;

namespace LorladexSetupGuide
{
    public partial class App : Application
    {
        // 启动：读取 Setup.exe.config、VersionConfig.json 与 dbscript，再打开系统检测窗口
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Setup.EnvironmentInfo.InitEnvironment();
            new Setup.CheckSys().Show();
        }
    }
}
