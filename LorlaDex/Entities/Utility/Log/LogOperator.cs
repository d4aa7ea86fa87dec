using System;
using System.IO;

namespace LorlaDex.Entities.Utility.Log
{
    /// <summary>
    /// 盒子日志：按日写 yyyyMMdd.log
    /// </summary>
    public class LogOperator
    {
        private readonly object m_lock = new object();

        private readonly string m_folder;

        public LogOperator(string folder)
        {
            m_folder = folder;
            Directory.CreateDirectory(folder);
        }

        public string LogFile
        {
            get { return Path.Combine(m_folder, DateTime.Now.ToString("yyyyMMdd") + ".log"); }
        }

        public void WriteDebugLog(string msg) { Write("DEBUG", msg); }

        public void WriteInfoLog(string msg) { Write("INFO", msg); }

        public void WriteInfoLog(string msg, Exception ex) { Write("INFO", msg + ex); }

        public void WriteWarnLog(string msg) { Write("WARN", msg); }

        public void WriteWarnLog(Exception ex) { Write("WARN", ex.ToString()); }

        public void WriteErrorLog(string msg) { Write("ERROR", msg); }

        public void WriteErrorLog(Exception ex) { Write("ERROR", ex.ToString()); }

        public void WriteErrorLog(string msg, Exception ex) { Write("ERROR", msg + ex); }

        private void Write(string level, string msg)
        {
            lock (m_lock)
            {
                File.AppendAllText(LogFile, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}", DateTime.Now, level, msg, Environment.NewLine));
            }
        }
    }
}
