/*
 * Thin wrapper that points the shared LogHelper at a folder and forwards each log level to it.
 */
using NewG3.Framework.Helper;
using System;
using System.IO;

namespace LorlaDex.Entities.Utility.Log
{
    /// <summary>
    /// 盒子日志：按日写 yyyyMMdd-1.log（LogHelper.FileName）；交给框架的 LogHelper 写，盒子里用 LogHelper 的代码与之写同一个文件、同一把锁
    /// </summary>
    public class LogOperator
    {
        public LogOperator(string folder)
        {
            // LogHelper.LogFolder is static, so the most recently constructed LogOperator decides
            // the folder for all writers.
            LogHelper.LogFolder = folder;
            // Does nothing if the folder already exists.
            Directory.CreateDirectory(folder);
        }

        public string LogFile
        {
            // Recomputed on every read, so it moves to the next day's file after midnight.
            get { return LogFileOf(DateTime.Now); }
        }

        /// <summary> 某日的日志文件 </summary>
        public string LogFileOf(DateTime day)
        {
            return Path.Combine(LogHelper.LogFolder, LogHelper.FileName(day));
        }

        public void WriteDebugLog(string msg) { LogHelper.Debug(msg); }

        public void WriteInfoLog(string msg) { LogHelper.Info(msg); }

        /// <summary>
        /// The exception text is appended directly after msg with no separator.
        /// </summary>
        public void WriteInfoLog(string msg, Exception ex) { LogHelper.Info(msg + ex); }

        public void WriteWarnLog(string msg) { LogHelper.Warning(msg); }

        public void WriteWarnLog(Exception ex) { LogHelper.Warning(ex.ToString()); }

        public void WriteErrorLog(string msg) { LogHelper.Error(msg); }

        public void WriteErrorLog(Exception ex) { LogHelper.Exception(ex); }

        public void WriteErrorLog(string msg, Exception ex) { LogHelper.Exception(msg, ex); }
    }
}
