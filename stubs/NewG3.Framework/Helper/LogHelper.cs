// 替身：厂家框架 NewG3.Framework 的 LogHelper（原库不可得）：按级别写日志文件 Log\yyyyMMdd-1.log（程序目录下；日期-序号，盒子上传日志时按 '-' 前取日期）。
using System;
using System.IO;

namespace NewG3.Framework.Helper
{
    public static class LogHelper
    {
        private static readonly object m_lock = new object();

        public static string LogFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");

        /// <summary> 某日的日志文件名：日期-序号 </summary>
        public static string FileName(DateTime day) { return day.ToString("yyyyMMdd") + "-1.log"; }

        public static void Debug(string msg) { Write("DEBUG", msg); }

        public static void Info(string msg) { Write("INFO", msg); }

        public static void Warning(string msg) { Write("WARN", msg); }

        public static void Error(string msg) { Write("ERROR", msg); }

        public static void Exception(Exception ex) { Write("ERROR", ex.ToString()); }

        public static void Exception(string msg, Exception ex) { Write("ERROR", msg + ex); }

        /// <summary>数据库日志（替身：写进同一个日志文件）</summary>
        public static class DbLog
        {
            public static void Exception(Exception ex) { Write("DBLOG", ex.ToString()); }

            public static void Exception(string msg, Exception ex) { Write("DBLOG", msg + ex); }
        }

        private static void Write(string level, string msg)
        {
            lock (m_lock)
            {
                Directory.CreateDirectory(LogFolder);
                File.AppendAllText(Path.Combine(LogFolder, FileName(DateTime.Now)),
                    string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}", DateTime.Now, level, msg, Environment.NewLine));
            }
        }
    }
}
