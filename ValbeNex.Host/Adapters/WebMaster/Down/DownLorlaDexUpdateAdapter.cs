/*
 * Handles the update command: it reads the current database version from MySQL, finds the install
 * directory in the registry, writes the updater's settings as JSON to update\args.txt, and
 * launches the updater executable from that same folder. Process only forwards the notification's
 * filePath to StartUpdate and always returns null. StartUpdate returns true once the updater
 * process has started, not when the update finishes.
 */
using System;
using System.IO;
using System.IO.Compression;
using FenneTec.QuateRix;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using NewG3.Framework.Helper;

namespace ValbeNex.Adapters.WebMaster.Down
{
    public class DownLorlaDexUpdateAdapter : PRIREBEXAdapterBase
    {
        private readonly string _updateProcessName = "BraroLix.Tools.Updater.exe";
        /// <summary>
        /// Built once per instance from the LorlaDexDb* app settings; it is used for the version
        /// query and is also passed to the updater inside the JSON arguments.
        /// </summary>
        private string ConnectString = "Data Source=" + ConfigHelper.GetAppSetting("LorlaDexDbServer") + ";port=" + ConfigHelper.GetAppSetting("LorlaDexDbPort") + ";Initial Catalog=lorladex;Persist Security Info=True;User ID=" + ConfigHelper.GetAppSetting("LorlaDexDbUser") + ";Password=<db-password>;MAX Pool Size=2000;Min Pool Size=3;Connection Lifetime=30;Connection Timeout=30;Pooling=true;charset=utf8;";
        public override QuateRix Process(QuateRix request)
        {
            try
            {
                LogHelper.Warning("接收到网管服务端信息,下发升级指令");
                var model = request.Context as comNeedUpdateNotify;
                // A Context that is not a comNeedUpdateNotify is ignored without logging.
                if (model != null)
                {
                    StartUpdate(model.filePath);
                }
            }
            catch (Exception exception)
            {
                LogHelper.Error("DownLorlaDexUpdateAdapter.Process\n" + exception.ToString());
            }
            return null;
        }

        public bool StartUpdate(string url)
        {
            try
            {
                LogHelper.Warning("开始升级");
                // Reads the databasever column of the first row. An empty table throws here, so
                // StartUpdate returns false and the updater is not launched.
                var databaseVersion = MySqlHelper.ExecuteDataset(ConnectString, "select *from sys_boxinformation").Tables[0].Rows[0]["databasever"].ToString();
                // GetPath returns "" when the registry entry is missing, and the paths below then
                // become relative to the current working directory.
                var path = GetPath("LorlaDex");
                var softName = "LorlaDex.Infrastructures.View.Main";
                // The property names of this anonymous object become the JSON keys in args.txt, so
                // renaming any property changes the key the updater reads.
                var updateArgs = new
                {
                    AppDir = path,
                    WebDir = Path.Combine(path, "..", "SmartWeb"),
                    Startup = "",
                    DownloadUrl = url,
                    Is_Force_Update = false,
                    ProductModel = softName,
                    ConnectString = ConnectString,
                    ConfigFilePath = Path.Combine(path, "LorlaDex.Infrastructures.View.Main.exe.config"),
                    IgnoreFiles = new System.Collections.Generic.List<string>
                    {
                        "LorlaDex.Infrastructures.View.Main.exe.config",
                        "LorlaDex.Infrastructures.View.CenterChargeMain.exe.config"
                    },
                    pwd = "<updater-password>",
                    CurrentVersion = databaseVersion,
                    updatefile_type = 1,
                    update_request_url = "",
                    device_id = "网管系统",
                    update_stype = "未知"
                };

                var updaterPath = Path.Combine(path, "update", _updateProcessName);
                LogHelper.Debug(updaterPath);

                var argsTxt = Path.Combine(path, "update", "args.txt");
                var json = JsonConvert.SerializeObject(updateArgs);
                // The file is fully written and closed before Process.Start runs; the updater is
                // launched with no command-line arguments.
                WriteFile(json, argsTxt);
                LogHelper.Error(updaterPath);
                System.Diagnostics.Process.Start(updaterPath);

                LogHelper.Warning("正在升级中！");
              
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Exception(ex);
                return false;
            }
        }

        /// <summary>
        /// 从注册表读取软件安装路径
        /// </summary>
        /// <param name="name">软件名称</param>
        /// <returns>安装路径，未找到时为空</returns>
        private string GetPath(string name)
        {
            var str = "";
            try
            {
                string keyValue = "path";
                string inpath = "SOFTWARE\\Wow6432Node\\";
                var softKey = Microsoft.Win32.Registry.LocalMachine;
                // Opens HKLM\SOFTWARE\Wow6432Node\<name> read-only. When the key is absent,
                // OpenSubKey returns null and the GetValue call throws, which the catch turns into
                // an empty result.
                var skey = softKey.OpenSubKey(inpath + name, false);
                var obj = skey.GetValue(keyValue);
                var objKind = skey.GetValueKind(keyValue);
                // Only a plain string value is accepted; any other value kind yields "".
                switch (objKind)
                {
                    case Microsoft.Win32.RegistryValueKind.String:
                        str = obj.ToString();
                        break;
                    default:
                        str = "";
                        break;

                }
            }
            catch
            {
                LogHelper.Debug("注册表中没有找到盒子地址");
            }
            return str;
        }

        private bool WriteFile(string content, string filePath)
        {
            // FileMode.Create truncates an existing args.txt, so the file holds only the latest
            // arguments. I/O errors propagate to StartUpdate's catch; otherwise the result is
            // always true.
            using (var fileStream = new FileStream(filePath, FileMode.Create))
            {
                using (var writer = new StreamWriter(fileStream))
                {
                    writer.Write(content);
                    writer.Flush();
                    writer.Close();
                }
                fileStream.Close();
            }
            return true;
        }
    }
}
