/*
 * Loads shared state once at startup: two app config keys, the install record found under RegKey,
 * and a title built from a version string. Everything here is static, so the helpers and windows
 * share one RegisterInfo, MysqlFolder and Action, and InitEnvironment must run before any of them
 * reads these.
 */
using System;
using System.Configuration;
using System.IO;

namespace UnInstallTool
{
    public static class EnvironmentInfo
    {
        public static CommonTools.RegisterInfo RegisterInfo;

        public static int Action { get; set; }

        public static AppSettingsReader SettingsReader = new AppSettingsReader();

        public static string MysqlFolder;
        public static string RegKey;
        public static void InitEnvironment()
        {
            RegKey = SettingsReader.GetValue("RegKey", typeof(string)).ToString();
            MysqlFolder = SettingsReader.GetValue("MysqlFolder", typeof(string)).ToString();

            RegisterInfo = new CommonTools.RegisterInfo();
            RegisterInfo.RegKey = RegKey;
            CommonTools.RegisterHelper.GetInstallInfo(RegisterInfo);

            string version = string.Empty;
            string vFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LorlaDex/_v");
            if (File.Exists(vFilePath))
            {
                try
                {
                    // Takes the text before the first '-', then the part after the first ':', and
                    // trims quotes, so a:"V2.1"-x gives V2.1. Text without ':' throws; the throw
                    // is swallowed and leaves version empty, so the registry DisplayVersion is
                    // used instead.
                    version = File.ReadAllText(vFilePath).Split('-')[0].Split(':')[1].Trim('"');
                }
                catch (Exception)
                {
                }
            }
            if (string.IsNullOrEmpty(version) && !string.IsNullOrEmpty(RegisterInfo.DisplayVersion))
            {
                version = "V" + RegisterInfo.DisplayVersion;
            }
            AppName = "智行车场盒子" + version;
            CommonTools.ProcessStatus.GetInstance().AppName = AppName;
            Action = 0;
        }


        public static string AppName;
    }
}
