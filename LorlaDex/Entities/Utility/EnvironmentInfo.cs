using LorlaDex.Entities.Utility.Log;
using LorlaDex.Infrastructures.Utility;
using System;
using System.Configuration;
using System.IO;

namespace LorlaDex.Entities.Utility
{
    /// <summary>
    /// 盒子的运行环境：程序配置文件（exe 旁的 .config 的 appSettings）里的设置、日志、依赖容器
    /// </summary>
    public static class EnvironmentInfo
    {
        public static LogOperator Log { get; private set; }

        public static ContainerManager Dependency { get; set; }

        static EnvironmentInfo()
        {
            Log = new LogOperator(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Setting("LogFolder", "Log")));
        }

        private static string Setting(string key, string defaultValue)
        {
            return ConfigurationManager.AppSettings[key] ?? defaultValue;
        }
    }
}
