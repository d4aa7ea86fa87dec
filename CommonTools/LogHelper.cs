using System;
using System.IO;

namespace CommonTools
{
    /// <summary>
    /// 安装/卸载日志：写入程序目录 Log\yyyyMMdd.log
    /// </summary>
    public static class LogHelper
    {
        private static readonly object m_lock = new object();

        public static void Info(string msg)
        {
            try
            {
                lock (m_lock)
                {
                    var dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
                    Directory.CreateDirectory(dir);
                    File.AppendAllText(Path.Combine(dir, DateTime.Now.ToString("yyyyMMdd") + ".log"),
                        string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}{2}", DateTime.Now, msg, Environment.NewLine));
                }
            }
            catch (Exception)
            {
                // 日志写不了（如只读介质）时不影响安装
            }
        }
    }
}
