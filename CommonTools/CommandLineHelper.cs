using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace CommonTools
{
    /// <summary>
    /// 命令行帮助类：在指定目录打开命令行（Windows 为 cmd.exe，其他系统为 /bin/sh），逐行写入命令后退出
    /// </summary>
    public static class CommandLineHelper
    {
        private static string Shell
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT ? "cmd.exe" : "/bin/sh"; }
        }

        public static void ExecuteExeFileOnCommandLine(string dir, string cmd)
        {
            ExecuteExeFileOnCommandLine(dir, new List<string>() { cmd });
        }

        /// <summary>
        /// 在 dir 目录下执行多行命令；后面的行可以作为前一个程序（如 mysql）的输入
        /// </summary>
        public static void ExecuteExeFileOnCommandLine(string dir, List<string> cmds)
        {
            try
            {
                var psi = new ProcessStartInfo(Shell)
                {
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    CreateNoWindow = true,
                    WorkingDirectory = dir
                };
                using (var p = Process.Start(psi))
                {
                    foreach (var cmd in cmds)
                    {
                        p.StandardInput.WriteLine(cmd);
                    }
                    p.StandardInput.WriteLine("exit");
                    p.StandardInput.Close();
                    p.WaitForExit();
                    LogHelper.Info(string.Format("命令行执行完成，目录：{0}，退出码：{1}", dir, p.ExitCode));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Info(string.Format("命令行执行失败，目录：{0}，{1}", dir, ex.Message));
            }
        }

        /// <summary>
        /// 启动一个程序（不等待其退出）
        /// </summary>
        public static void ExecuteExeFile(string exePath)
        {
            try
            {
                Process.Start(new ProcessStartInfo(exePath) { WorkingDirectory = System.IO.Path.GetDirectoryName(exePath) });
            }
            catch (Exception ex)
            {
                LogHelper.Info(string.Format("启动程序失败：{0}，{1}", exePath, ex.Message));
            }
        }

        /// <summary>
        /// 是否存在窗口标题包含 title 的进程
        /// </summary>
        public static bool ExistsExeProcess(string title)
        {
            return Process.GetProcesses().Any(p =>
            {
                try { return p.MainWindowTitle.Contains(title); }
                catch (Exception) { return false; }
            });
        }
    }
}
