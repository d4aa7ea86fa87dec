/*
 * Holds installer settings as static state that every window shares, filled once by
 * InitEnvironment. Values come from appSettings in Setup.exe.config, from ShortCut nodes read as
 * raw XML from the same file, from VersionConfig.json and from the dbscript folder. GetVersion
 * must run before AppName is built and before GetScriptName, since both use DisplayVersion;
 * GetScriptName ends the process when no matching script exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Configuration;
using System.Xml;
using System.IO;
using CommonTools;
using Newtonsoft.Json;

namespace Setup
{
    public static class EnvironmentInfo
    {
        /// <summary>
        /// InstallSuccessWindow picks which shortcut entries to run and delete based on this type.
        /// </summary>
        static enumAppType _appType = enumAppType.LorlaDex;
        /// <summary>
        /// AppSettingsReader reads appSettings of the running exe's config; GetValue throws if a
        /// key is missing.
        /// </summary>
        public static AppSettingsReader SettingsReader = new AppSettingsReader();
        public static string InstallPath;
        public static string UninstFileName;
        public static string AppName;
        public static string DisplayName;
        public static string Publisher;
        public static string HelpLink;
        public static string DisplayVersion;
        public static int EstimatedSize;
        public static string TopFolder;
        public static string MysqlCompression;
        public static List<ShortCutInfo> LstShortCutInfo;
        public static string Script;
        /// <summary>
        /// The same config is read as raw XML because the ShortCut nodes sit outside appSettings.
        /// </summary>
        static string _xmlFile = AppDomain.CurrentDomain.BaseDirectory + "Setup.exe.config";

        public static enumAppType AppType
        {
            get { return _appType; }
            set { _appType = value; }
        }
        public static enumInstallStep InstallStep { get; set; }

        public static List<string> LstScripts { get; set; }

        public static string IpAddr { get; set; }
        public static string Port { get; set; }
        public static string UserName { get; set; }
        public static string Password { get; set; }
        public static string DbName { get; set; }
        public static int DbAction { get; set; }
        public static string MySqlBinPath { get; set; }

        public static void InitEnvironment()
        {
            GetShortCutInfo();
            InstallPath = SettingsReader.GetValue("InstallPath", typeof(string)).ToString();
            UninstFileName = SettingsReader.GetValue("UninstFileName", typeof(string)).ToString();
            DisplayName = SettingsReader.GetValue("DisplayName", typeof(string)).ToString();
            ProcessStatus.GetInstance().ProductName = DisplayName;
            Publisher = SettingsReader.GetValue("Publisher", typeof(string)).ToString();
            HelpLink = SettingsReader.GetValue("HelpLink", typeof(string)).ToString();
            GetVersion();
            ProcessStatus.GetInstance().Version = string.Format("V{0}", DisplayVersion);
            AppName = string.Format("{0}V{1}", DisplayName, DisplayVersion);
            ProcessStatus.GetInstance().AppName = AppName;

            // Keeps the text after the last backslash, so "C:\Apps\Box" gives "Box"; with no
            // backslash LastIndexOf returns -1, so the whole path is kept.
            TopFolder = InstallPath.Substring(InstallPath.LastIndexOf("\\") + 1);
            MysqlCompression = SettingsReader.GetValue("MysqlCompression", typeof(string)).ToString();
            GetScriptName();

            IpAddr = "127.0.0.1";
            Port = "10080";
            UserName = "dbuser";
            Password = "<PASSWORD>";
            DbName = "lorladex";
            DbAction = 0;
        }

        private static void GetShortCutInfo()
        {
            LstShortCutInfo = new List<ShortCutInfo>();

            XmlDocument xmlDoc = new XmlDocument();
            // A null resolver stops the loader from fetching external DTDs or entities.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(_xmlFile);
            // The lookup is positional: child 0 is taken as the XML declaration and child 3 of
            // configuration as the ShortCut container, so comments or reordered sections shift
            // these indexes.
            XmlNode rootNode = xmlDoc.ChildNodes[1]; //document->configuration(1)
            var nodeChilds = from XmlNode node in rootNode.ChildNodes[3].ChildNodes
                             where node.Name == "ShortCut"
                             select node;
            foreach (XmlNode nodeChild in nodeChilds)
            {
                var shortCutInfo = new ShortCutInfo();
                // Each attribute must be present, or the indexer returns null and Value throws;
                // list order follows the file, and InstallSuccessWindow relies on it by index.
                shortCutInfo.ShortCutName = nodeChild.Attributes["ShortCutName"].Value;
                shortCutInfo.DisplayName = nodeChild.Attributes["DisplayName"].Value;
                shortCutInfo.Type = nodeChild.Attributes["Type"].Value;
                shortCutInfo.ExecuteFile = nodeChild.InnerXml;
                LstShortCutInfo.Add(shortCutInfo);
            }
        }

        private static void GetScriptName()
        {
            if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "dbscript\\total.sql"))
            {
                // Removed first so that a leftover combined script is not added to LstScripts or
                // matched below.
                File.Delete(AppDomain.CurrentDomain.BaseDirectory + "dbscript\\total.sql");
            }

            LstScripts = new List<string>();
            var dir = new DirectoryInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dbscript"));
            if (dir.Exists)
            {
                var files = dir.GetFiles();
                foreach (var file in files)
                {
                    LstScripts.Add(file.FullName);
                }

                // Matches the version before any '-': DisplayVersion "2.3.1-beta" looks for
                // "2.3.1" in file names, and the first hit in GetFiles order wins.
                var file_script = files.Where(x => x.Name.Contains(DisplayVersion.Split('-')[0])).FirstOrDefault();
                if (file_script != null)
                {
                    Script = file_script.Name;
                    return;
                }
            }
            // Reached when the folder is missing or no file matches; the installer cannot continue
            // without a script.
            CMessageBox.Show("dbscript文件夹下缺少脚本文件");
            Environment.Exit(0);
        }

        private static void GetVersion()
        {
            // The anonymous object only gives the shape for deserialization, and only version is
            // used afterwards.
            var obj = JsonConvert.DeserializeAnonymousType(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VersionConfig.json")), new { version = "V1.0.0", desc = "", date = "V1.0.0", app_code = "JSMC1102", updatedate = "2017-09-28 16:50:01", down_url = "", update_desc = "bug fix", name = "JSMC1102 V1.0.0 - 智行车场盒子" });
            // Trim strips V from both ends, so "V2.3.1" becomes "2.3.1".
            DisplayVersion = obj.version.Trim('V');
        }

    }
}
