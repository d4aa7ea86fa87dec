using System;
using System.Diagnostics;
using System.Linq;

namespace CommonTools.Common
{
    public static class ProcessHelper
    {
        /// <summary>
        /// 只保留一个实例：同名进程已在运行时本进程退出
        /// </summary>
        public static void KeepOneProcess(string processName)
        {
            var current = Process.GetCurrentProcess().Id;
            if (Process.GetProcessesByName(processName).Any(x => x.Id != current))
                Environment.Exit(0);
        }

        /// <summary>
        /// 结束所有同名进程
        /// </summary>
        public static void KillProcess(string processName)
        {
            foreach (var p in Process.GetProcessesByName(processName))
            {
                try
                {
                    p.Kill();
                    p.WaitForExit(3000);
                }
                catch (Exception ex)
                {
                    LogHelper.Info(string.Format("结束进程失败：{0}，{1}", processName, ex.Message));
                }
            }
        }
    }
}
