/*
 * Runs a full in-place upgrade of the JalviTix service and its companion web sites from a
 * downloaded zip, reports progress through an optional callback and returns an EnumErrorType.
 * StartUpdate works strictly in sequence: stop services and kill processes, download and extract
 * the package, check its version against the current one, back up the database and application,
 * copy new files, merge the host config, run database scripts, upgrade each web component, then
 * record the new version in MySQL and config.xml. Most failures restart the service, and most also
 * write a failure record through WriteResult; the process-kill failures do neither. WriteResult
 * and UpdateVersionConfig are helpers called only from StartUpdate.
 */
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using NewG3.Framework.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace BraroLix.Tools.Updater
{
    /// <summary>
    /// Holds the upgrade sequence as static members that share nothing but their arguments.
    /// </summary>
    public class UpdateJalviTix
    {
        /// <summary>
        /// Returns Success only if every step completes; inputArgs must supply the paths, versions,
        /// connection string and flags read below, and msgCallback may be null.
        /// </summary>
        public static EnumErrorType StartUpdate(InputArgs inputArgs, Action<string> msgCallback)
        {
            // Wraps the callback so each step can report progress synchronously without its own
            // null check.
            var setMsg = new Action<string>(msg =>
            {
                msgCallback?.Invoke(msg);
            });
            try
            {
                // Checked before anything else because WriteResult and every later step
                // dereference inputArgs; nothing is written or restarted in this case.
                if (inputArgs == null)
                {
                    return EnumErrorType.InputArgErr;
                }
                //获取临时目录
                var tempDir = CommHelper.GetUpgradeTempPath(inputArgs.ProductModel);
                // An empty result from GetUpgradeTempPath is reported as insufficient disk space,
                // and the service is restarted even though nothing has been stopped yet.
                if (string.IsNullOrEmpty(tempDir))
                {
                    WriteResult(null, inputArgs, 1, "磁盘空间不足，下载文件失败");
                    setMsg("磁盘空间不足，下载文件失败");
                    CommHelper.StartJalviTixService();
                    return EnumErrorType.DownloadFailed;
                }
                LogHelper.Info("临时路径为：" + tempDir);
                // Names both the zip and its extraction folder: NewVersion, an underscore, then a
                // 14-digit local timestamp, so runs in different seconds get distinct names.
                var dirName = $"{inputArgs.NewVersion}_{DateTime.Now:yyyyMMddHHmmss}";
                // 如果服务没有关闭先关闭服务
                setMsg("开始结束进程...");
                // Stops, in order, the JalviTix service, the daemon, the central service host and
                // the web master host; each net stop is followed by a kill of the matching
                // process, and only the kill result decides whether the upgrade continues.
                CommHelper.StopJalviTixService();
                DBUpdate.StartCmd("", "net stop ELDETIA.BraroLix.Daemon");
                var killResult = CommHelper.KillProcess("ELDETIA.BraroLix.Daemon");
                // A failed kill returns SetupErr at once, without writing result.txt or restarting
                // the service, so services stopped so far stay stopped.
                if (!killResult)
                {
                    setMsg("守护进程结束失败! 升级结束！(如果当前为Win10系统，请尝试手动使用管理员权限运行升级程序！)");
                    return EnumErrorType.SetupErr;
                }
                setMsg("关闭守护进程完成...");
                DBUpdate.StartCmd(string.Empty, "net stop EldetiaBraroLixJalviTix");
                killResult = CommHelper.KillProcess("JalviTix.Host");
                if (!killResult)
                {
                    setMsg("中心服务进程结束失败! 升级结束！(如果当前为Win10系统，请尝试手动使用管理员权限运行升级程序！)");
                    return EnumErrorType.SetupErr;
                }
                setMsg("关闭中心服务完成...");
                DBUpdate.StartCmd(string.Empty, "net stop EldetiaSmartWebMasterClient");
                killResult = CommHelper.KillProcess("SmartWebMaster.Host");
                if (!killResult)
                {
                    setMsg("网管服务进程结束失败! 升级结束！(如果当前为Win10系统，请手动使用管理员权限运行升级程序！)");
                    return EnumErrorType.SetupErr;
                }
                setMsg("关闭网管服务完成...");
                // Repeats the same service stop and process kill as the previous step, under the
                // client message.
                DBUpdate.StartCmd(string.Empty, "net stop EldetiaSmartWebMasterClient");

                killResult = CommHelper.KillProcess("SmartWebMaster.Host");
                if (!killResult)
                {
                    setMsg("网管客户端进程结束失败! 升级结束！");
                    return EnumErrorType.SetupErr;
                }
                setMsg("关闭网管客户端完成...");


                //下载安装包
                string zipPath = "";
                setMsg("开始下载安装包...");
                {
                    // The zip is saved directly in the temp directory, next to the folder it will
                    // be extracted into.
                    zipPath = Path.Combine(tempDir, dirName + ".zip");
                    //将文件下载到此目录
                    if (!CommHelper.DownloadPackage(inputArgs.DownloadUrl, zipPath))
                    {
                        WriteResult(null, inputArgs, 1, $"下载文件失败，下载地址：{inputArgs.DownloadUrl} 保存路径：{zipPath}");
                        LogHelper.Info($"下载文件失败，下载地址：{inputArgs.DownloadUrl} 保存路径：{zipPath}");
                        CommHelper.StartJalviTixService();
                        return EnumErrorType.DownloadFailed;
                    }
                    // Short pause after the download before the extraction step begins.
                    System.Threading.Thread.Sleep(500);
                }
                setMsg("安装包下载完成...");

                //解压安装包
                setMsg("开始解压安装包...");
                string targetPath = "";
                {
                    targetPath = Path.Combine(tempDir, dirName);
                    // A leftover folder with the same name is removed first; a failed delete is
                    // only logged, and extraction then runs into the existing folder.
                    if (Directory.Exists(targetPath))
                    {
                        try
                        {
                            Directory.Delete(targetPath, true);
                        }
                        catch (Exception)
                        {
                            LogHelper.Warning("删除文件夹失败：" + targetPath);
                        }
                    }
                    if (!CommHelper.ExtractZip(zipPath, targetPath))
                    {
                        WriteResult(null, inputArgs, 1, $"解压文件失败， 保存路径：{zipPath}");
                        LogHelper.Info($"解压文件失败， 保存路径：{zipPath}");
                        CommHelper.StartJalviTixService();
                        return EnumErrorType.ExtractPackageFailed;
                    }
                }
                setMsg("安装包解压完成...");
                System.Threading.Thread.Sleep(500);

                //解析安装包文件
                setMsg("开始校验版本...");
                // Only the first directory returned is used as the package root; an empty result
                // aborts with VersionErr and a service restart but no result record.
                var subDir = new DirectoryInfo(targetPath).GetDirectories();
                if (subDir.Length == 0)
                {
                    LogHelper.Info("安装包描述文件格式不对！");
                    CommHelper.StartJalviTixService();
                    return EnumErrorType.VersionErr;
                }

                string unZipPath = subDir[0].FullName;
                // A null setting means the package description could not be read; like the folder
                // check above, this restarts the service but does not write result.txt.
                PackageSetting setting = CommHelper.GetPackageFromFile(unZipPath);
                if (setting == null)
                {
                    LogHelper.Info("安装包描述文件格式不对！");
                    CommHelper.StartJalviTixService();
                    return EnumErrorType.VersionErr;
                }

                //判断sql补丁
                //补丁包 当前版本在补丁包的区间内 
                if (setting.IsPatch && !CommHelper.CheckPatchVersion(inputArgs.CurrentVersion, setting.version))
                {
                    // Patch packages must pass CheckPatchVersion, and full packages CheckVersion
                    // in the branch below, each comparing the caller's CurrentVersion with the
                    // package's version; failing either returns VersionErr before anything is
                    // backed up.
                    var log = $"安装包不能在当前版本升级， 当前版本：{inputArgs.CurrentVersion},安装包基线版本：{setting.version}";
                    WriteResult(null, inputArgs, 1, log);
                    LogHelper.Info(log);
                    CommHelper.StartJalviTixService();
                    return EnumErrorType.VersionErr;
                }
                //升级包 当前版本与升级包的基线版本
                else if (!setting.IsPatch && !CommHelper.CheckVersion(inputArgs.CurrentVersion, setting.version))
                {
                    WriteResult(null, inputArgs, 1, $"安装包版本不符， 源版本：{inputArgs.CurrentVersion},目标版本：{setting.version}");
                    LogHelper.Info($"安装包版本不符， 源版本：{inputArgs.CurrentVersion},目标版本：{setting.version}");
                    CommHelper.StartJalviTixService();
                    return EnumErrorType.VersionErr;
                }

                setMsg("校验版本结束...");

                //备份数据库
                if (inputArgs.IsBakDB)
                {
                    // Database backup is optional; when enabled, a failed backup stops the upgrade
                    // before any application file is touched.
                    setMsg("开始备份数据库...");
                    var dbBackPath = Path.Combine(tempDir, @"appBack\dbBack");
                    if (!Directory.Exists(dbBackPath))
                    {
                        Directory.CreateDirectory(dbBackPath);
                    }
                    // Each backup is a new .sql file named by the current timestamp inside
                    // appBack\dbBack, so earlier backups in the same temp directory are kept.
                    dbBackPath = Path.Combine(dbBackPath, $"{DateTime.Now.ToString("yyyyMMddHHmmss")}.sql");
                    if (!DBUpdate.Backup(inputArgs.ConnectString, dbBackPath))
                    {
                        WriteResult(null, inputArgs, 1, "备份数据库失败");
                        LogHelper.Info("备份数据库失败");
                        CommHelper.StartJalviTixService();
                        return EnumErrorType.BackDbErr;
                    }
                    setMsg("备份数据库完成...");
                }

                //备份文件
                setMsg("开始备份源程序...");
                string appBackDir = Path.Combine(tempDir, @"appBack\jalviTix");
                // Copies the whole application directory with an empty ignore list, so the backup
                // has no exclusions; this runs before the new files overwrite AppDir.
                if (!CommHelper.CopyDir(inputArgs.AppDir, appBackDir, new List<string>()))
                {
                    WriteResult(null, inputArgs, 1, "备份应用程序失败");
                    LogHelper.Info($"备份文件失败，安装路径：{inputArgs.AppDir} 备份路径：{appBackDir}");
                    CommHelper.StartJalviTixService();
                    return EnumErrorType.BackAppFailed;
                }

                //升级文件
                setMsg("开始升级应用程序...");
                // Entries whose lowercase text contains oss are dropped from the ignore list, so
                // those files are overwritten from the package; for example, OssSetting.config
                // would leave the list and be copied, while any other entry stays ignored.
                var ignoreFiles = inputArgs.IgnoreFiles.Where(x => !x.ToLower().Contains("oss")).ToList();
                // New program files come from programfiles\JalviTix inside the package root; a
                // failure returns SetupErr, and the backup from the step above remains in
                // appBack\jalviTix.
                if (!CommHelper.CopyDir(Path.Combine(unZipPath, "programfiles", "JalviTix"), inputArgs.AppDir, ignoreFiles))
                {
                    WriteResult(null, inputArgs, 1, $"升级应用程序 安装失败，安装包路径：{unZipPath} 安装路径：{inputArgs.AppDir}");
                    LogHelper.Info($"安装失败，安装包路径：{unZipPath} 安装路径：{inputArgs.AppDir}");
                    CommHelper.StartJalviTixService();
                    return EnumErrorType.SetupErr;
                }
                #region 配置文件更新
                //配置文件更新
                setMsg("开始升级JalviTix配置文件...");
                // The package's host config is read only as a source of entries to add to the
                // installed config at ConfigFilePath; if it is absent, the merge is skipped with a
                // log line.
                var newhostConfigPath = Path.Combine(unZipPath, "programfiles", "JalviTix", "JalviTix.Host.exe.config");
                if (File.Exists(newhostConfigPath))
                {
                    XmlDocument newXmlDoc = new XmlDocument();
                    newXmlDoc.Load(newhostConfigPath);

                    //   目标文件                    
                    if (File.Exists(inputArgs.ConfigFilePath))
                    {
                        XmlDocument originXmlDoc = new XmlDocument();
                        originXmlDoc.Load(inputArgs.ConfigFilePath);

                        //更新任务配置
                        XmlNodeList originTasksNodes = originXmlDoc.SelectNodes("configuration/Tasks/Task");
                        // Entries are only appended: a Task already matched by ExistsTasksNodes is
                        // left as it is, so values changed on the installed side survive. The
                        // installed file must already contain configuration/Tasks, since new
                        // elements are appended to that node.
                        var originTasksNode = originXmlDoc.SelectSingleNode("configuration/Tasks");
                        var newTaskNodes = newXmlDoc.SelectNodes("configuration/Tasks/Task");
                        foreach (XmlNode newTaskNode in newTaskNodes)
                        {
                            
                            if (!ConfigUpdate.ExistsTasksNodes(originXmlDoc, newTaskNode, originTasksNodes))
                            {
                                XmlElement newTaskCreatedXmlElement = originXmlDoc.CreateElement("Task");
                                // Only these five attributes are carried over; if any of them is
                                // missing on a package Task, the Value access throws and the outer
                                // catch turns it into SetupErr.
                                newTaskCreatedXmlElement.SetAttribute("ServiceName", newTaskNode.Attributes["ServiceName"].Value);
                                newTaskCreatedXmlElement.SetAttribute("ServiceID", newTaskNode.Attributes["ServiceID"].Value);
                                newTaskCreatedXmlElement.SetAttribute("AdapterMethod", newTaskNode.Attributes["AdapterMethod"].Value);
                                newTaskCreatedXmlElement.SetAttribute("Cron", newTaskNode.Attributes["Cron"].Value);
                                newTaskCreatedXmlElement.SetAttribute("TaskType", newTaskNode.Attributes["TaskType"].Value);
                                originTasksNode.AppendChild(newTaskCreatedXmlElement);// 添加属性节点到根节点下面
                            }

                        }


                        //更新配置节点
                        originTasksNodes = originXmlDoc.SelectNodes("configuration/appSettings/add");
                        // The same variables are reused for appSettings: an add entry is appended
                        // only when ExistsAppSettingsNodes finds no match, and only its key and
                        // value are copied.
                        originTasksNode = originXmlDoc.SelectSingleNode("configuration/appSettings");
                        var newConfigNodes = newXmlDoc.SelectNodes("configuration/appSettings/add");
                        foreach (XmlNode newConfigNode in newConfigNodes)
                        {

                            if (!ConfigUpdate.ExistsAppSettingsNodes(originXmlDoc, newConfigNode, originTasksNodes))
                            {
                                XmlElement newTaskCreatedXmlElement = originXmlDoc.CreateElement("add");
                                newTaskCreatedXmlElement.SetAttribute("key", newConfigNode.Attributes["key"].Value);
                                newTaskCreatedXmlElement.SetAttribute("value", newConfigNode.Attributes["value"].Value);
                                originTasksNode.AppendChild(newTaskCreatedXmlElement);// 添加属性节点到根节点下面
                            }

                        }
                        // The merged document is written back only when the installed config
                        // existed; if it is missing, nothing is created and the upgrade continues.
                        originXmlDoc.Save(inputArgs.ConfigFilePath);

                    }
                    else
                    {
                        LogHelper.Info("不存在配置文件:" + inputArgs.ConfigFilePath);
                    }
                }
                else {
                    LogHelper.Info("不存在配置文件:" + newhostConfigPath);
                }
                #endregion 配置文件更新
                setMsg("升级应用程序完成...");


                //执行数据库脚本
                if (inputArgs.IsUpdateDB)
                {
                    setMsg("开始升级数据库...");
                    // CurrentVersion is required here because ExecSqlScript receives it along with
                    // the script folder; with IsUpdateDB false, an empty version is not checked at
                    // this point.
                    if (string.IsNullOrEmpty(inputArgs.CurrentVersion))
                    {
                        setMsg("传入当前版本为空值，无法升级...");
                        WriteResult(null, inputArgs, 1, "传入当前版本为空值，无法升级数据库");
                        CommHelper.StartJalviTixService();
                        return EnumErrorType.UpdateDbErr;
                    }
                    var dbScriptBaseDir = Path.Combine(unZipPath, "dbscript");
                    // A package without a dbscript folder skips both scripts and comparison and
                    // still reports the database step as complete.
                    if (Directory.Exists(dbScriptBaseDir))
                    {
                        if (!DBUpdate.ExecSqlScript(inputArgs.CurrentVersion, dbScriptBaseDir, inputArgs.ConnectString))
                        {
                            WriteResult(null, inputArgs, 1, "安装数据库脚本失败");
                            setMsg("开始比对数据库升级结果...");
                            // After a script failure, the structure comparison against
                            // DbInitScript still runs, but its result is ignored; the step returns
                            // UpdateDbErr either way.
                            DBUpdate.CheckUpdateResult(Path.Combine(unZipPath, @"DbInitScript"), inputArgs.ConnectString);
                            LogHelper.Info("安装数据库脚本失败......");
                            CommHelper.StartJalviTixService();
                            return EnumErrorType.UpdateDbErr;
                        }
                        setMsg("开始比对数据库升级结果...");
                        // Scripts that succeed are still checked against DbInitScript; a mismatch
                        // returns UpdateDbErr with files and database already changed.
                        if (!DBUpdate.CheckUpdateResult(Path.Combine(unZipPath, @"DbInitScript"), inputArgs.ConnectString))
                        {
                            WriteResult(null, inputArgs, 1, "升级数据库脚本失败,数据结构不一致");
                            LogHelper.Info("升级数据库脚本失败,数据结构不一致......");
                            CommHelper.StartJalviTixService();
                            return EnumErrorType.UpdateDbErr;
                        }
                    }
                    setMsg("升级数据库完成...");
                }



                // Web components are upgraded one at a time in a fixed order: SmartWeb, SmartFile
                // Down and Upload, SmartApi, SmartSDK, SmartWebMaster and ValbeNex. Each gets its
                // own folder under appBack and the full IgnoreFiles list, unlike the JalviTix copy
                // above; the first non-Success code is returned, with its message written to
                // result.txt.
                setMsg("开始升级smartWeb...");
                //另外搞个备份文件夹给SmartWeb
                var upgradeSmartWeb = new UpgradeItem.UpgradeSmartWeb(Path.Combine(unZipPath, @"programfiles\smartWeb"), inputArgs.WebDir)
                {
                    BackDir = Path.Combine(tempDir, @"appBack\smartWeb"),
                    IgnoreFiles = inputArgs.IgnoreFiles//忽略文件
                };

                var errCode = upgradeSmartWeb.Upgrade(out string msg);
                if (errCode != EnumErrorType.Success)
                {
                    WriteResult(null, inputArgs, 1, msg);
                    CommHelper.StartJalviTixService();
                    return errCode;
                }
                setMsg("开始升级SmartFile...");
                // Sibling site folders are derived from WebDir by text replacement, so
                // C:\Sites\SmartWeb becomes C:\Sites\SmartFile\Down; Replace changes every
                // occurrence of SmartWeb in the path, not only the last folder name.
                var smartFileWeb = inputArgs.WebDir.Replace("SmartWeb", @"SmartFile\Down");
                errCode = new UpgradeItem.UpgradeSmartFile(Path.Combine(unZipPath, @"programfiles\SmartFile\Down"), smartFileWeb)
                {
                    BackDir = Path.Combine(tempDir, @"appBack\SmartFile\Down"),
                    IgnoreFiles = inputArgs.IgnoreFiles//忽略文件
                }.Upgrade(out msg);

                if (errCode != EnumErrorType.Success)
                {
                    WriteResult(null, inputArgs, 1, msg);
                    CommHelper.StartJalviTixService();
                    return errCode;
                }

                smartFileWeb = inputArgs.WebDir.Replace("SmartWeb", @"SmartFile\Upload");
                errCode = new UpgradeItem.UpgradeSmartFile(Path.Combine(unZipPath, @"programfiles\SmartFile\Upload"), smartFileWeb)
                {
                    BackDir = Path.Combine(tempDir, @"appBack\SmartFile\Upload"),
                    IgnoreFiles = inputArgs.IgnoreFiles//忽略文件
                }.Upgrade(out msg);

                if (errCode != EnumErrorType.Success)
                {
                    WriteResult(null, inputArgs, 1, msg);
                    CommHelper.StartJalviTixService();
                    return errCode;
                }

                
                if (msgCallback != null)
                {
                    // From here progress is sent with BeginInvoke, which runs the callback
                    // asynchronously, so the upgrade does not wait for it and these messages are
                    // not ordered against each other.
                    msgCallback.BeginInvoke("开始升级WebApi...", null, null);
                }
             

                var apiWeb = inputArgs.WebDir.Replace("SmartWeb", "SmartApi");
                errCode = new UpgradeItem.UpgradeWebApi(Path.Combine(unZipPath, @"programfiles\SmartApi"), apiWeb)
                {
                    BackDir = Path.Combine(tempDir, @"appBack\smartApi"),
                    IgnoreFiles = inputArgs.IgnoreFiles//忽略文件
                }.Upgrade(out msg);
                if (errCode != EnumErrorType.Success)
                {
                    WriteResult(null, inputArgs, 1, msg);
                    CommHelper.StartJalviTixService();
                    return errCode;
                }

                if (msgCallback != null)
                {
                    msgCallback.BeginInvoke("开始升级webSdk...", null, null);
                }

                var sdkWeb = inputArgs.WebDir.Replace("SmartWeb", "SmartSDK");
                errCode = new UpgradeItem.UpgradeSmartSdk(Path.Combine(unZipPath, @"programfiles\SmartSDK"), sdkWeb)
                {
                    BackDir = Path.Combine(tempDir, @"appBack\SmartSDK"),
                    IgnoreFiles = inputArgs.IgnoreFiles//忽略文件
                }.Upgrade(out msg);
                if (errCode != EnumErrorType.Success)
                {
                    WriteResult(null, inputArgs, 1, msg);
                    CommHelper.StartJalviTixService();
                    return errCode;
                }

                if (msgCallback != null)
                {
                    msgCallback.BeginInvoke("开始升级SmartWebMaster...", null, null);
                }
                var webMasterWeb = inputArgs.WebDir.Replace("SmartWeb", "SmartWebMaster");
                // Evaluated before the upgrade call, so it is true only when the SmartWebMaster
                // site folder did not exist yet and the package ships one; an install that already
                // has the folder gets false.
                bool isNewSmartWebMaster = !Directory.Exists(webMasterWeb) && Directory.Exists(Path.Combine(unZipPath, "programfiles", "SmartWebMaster"));
                errCode = new UpgradeItem.UpgradeSmartWebMaster(Path.Combine(unZipPath, @"programfiles\SmartWebMaster"), webMasterWeb)
                {
                    BackDir = Path.Combine(tempDir, @"appBack\SmartWebMaster"),
                    IgnoreFiles = inputArgs.IgnoreFiles//忽略文件
                }.Upgrade(out msg);
                // Only for a first-time SmartWebMaster install, its database is created from
                // 00_db_webmaster_main.sql; a failure turns a successful file upgrade into
                // UpdateConfigErr.
                if (errCode == EnumErrorType.Success && isNewSmartWebMaster)
                {
                    msgCallback?.BeginInvoke("开始安装网管数据库...", null, null);
                    var sqlFilePath = Path.Combine(unZipPath, @"dbwebmaster/00_db_webmaster_main.sql");
                    if (!DBUpdate.ExecuteSqlFile(inputArgs.ConnectString, sqlFilePath))
                    {
                        msgCallback?.BeginInvoke("安装网管数据库失败...", null, null);
                        errCode = EnumErrorType.UpdateConfigErr;
                    }
                }

                if (errCode != EnumErrorType.Success)
                {
                    // msg still holds the text from the Upgrade call, also when the failure came
                    // from the SQL file above.
                    WriteResult(null, inputArgs, 1, msg);
                    // From this point the restart call receives isNewSmartWebMaster, unlike the
                    // earlier failure paths.
                    CommHelper.StartJalviTixService(isNewSmartWebMaster);
                    return errCode;
                }

                if (msgCallback != null)
                {
                    msgCallback.BeginInvoke("开始升级network...", null, null);
                }
                var networkWeb = inputArgs.WebDir.Replace("SmartWeb", "ValbeNex");
                // The ValbeNex site is upgraded through the same UpgradeSmartWebMaster type, with
                // its own source and backup folders.
                errCode = new UpgradeItem.UpgradeSmartWebMaster(Path.Combine(unZipPath, "programfiles", "ValbeNex"), networkWeb)
                {
                    BackDir = Path.Combine(tempDir, @"appBack\ValbeNex"),
                    IgnoreFiles = inputArgs.IgnoreFiles//忽略文件
                }.Upgrade(out msg);
                if (errCode != EnumErrorType.Success)
                {
                    WriteResult(null, inputArgs, 1, msg);
                    CommHelper.StartJalviTixService(isNewSmartWebMaster);
                    return errCode;
                }

                // Two files from the package root are copied into the parent of AppDir; no result
                // is checked here.
                Utils.FileEx.Copy(Path.Combine(unZipPath, "NewG3Uninstall.exe"), Path.Combine(inputArgs.AppDir, @"../NewG3Uninstall.exe"));
                Utils.FileEx.Copy(Path.Combine(unZipPath, "CommonBraroLixTools.dll"), Path.Combine(inputArgs.AppDir, @"../CommonBraroLixTools.dll"));


                msgCallback?.BeginInvoke("更新版本号...", null, null);
                // Each version value is upserted: count the matching sys_key_value_setting row,
                // then update it or insert one. Values go in as parameters, and a null compileTime
                // or NewVersion is stored as an empty string.
                if (Convert.ToInt32(MySqlHelper.ExecuteScalar(inputArgs.ConnectString, "SELECT count(1) FROM `sys_key_value_setting` where KeyType='33' AND KeyID='CompileTime'")) > 0)
                {
                    var sql = "update sys_key_value_setting set ValueText=@ValueText where KeyType='33' AND KeyID='CompileTime'";
                    MySqlHelper.ExecuteNonQuery(inputArgs.ConnectString, sql, new MySqlParameter("@ValueText", setting.compileTime ?? string.Empty));
                }
                else
                {
                    MySqlHelper.ExecuteNonQuery(inputArgs.ConnectString, "INSERT INTO `sys_key_value_setting` (`KeyType`, `KeyID`, `KeyName`, `ValueText`, `Remark`) VALUES ('33', 'CompileTime', 'BraroLix编译时间', @ValueText, '');", new MySqlParameter("@ValueText", setting.compileTime ?? string.Empty));
                }

                System.Threading.Thread.Sleep(500);
                // ProjectVersion takes NewVersion from the caller, not from the package setting.
                if (Convert.ToInt32(MySqlHelper.ExecuteScalar(inputArgs.ConnectString, "SELECT count(1) FROM `sys_key_value_setting` where KeyType='33' AND KeyID='ProjectVersion'")) > 0)
                {
                    var sql = "update sys_key_value_setting set ValueText=@ValueText where KeyType='33' AND KeyID='ProjectVersion'";
                    MySqlHelper.ExecuteNonQuery(inputArgs.ConnectString, sql, new MySqlParameter("@ValueText", inputArgs.NewVersion ?? string.Empty));
                }
                else
                {
                    MySqlHelper.ExecuteNonQuery(inputArgs.ConnectString, "INSERT INTO `sys_key_value_setting` (`KeyType`, `KeyID`, `KeyName`, `ValueText`, `Remark`) VALUES ('33', 'ProjectVersion', '项目版本号', @ValueText, '');", new MySqlParameter("@ValueText", inputArgs.NewVersion ?? string.Empty));
                }
                // config.xml sits in the config folder beside AppDir; UpdateVersionConfig ignores
                // a missing file or any error, so this call never fails the upgrade.
                UpdateVersionConfig(Path.Combine(inputArgs.AppDir, "../config/config.xml"), inputArgs.NewVersion);
                System.Threading.Thread.Sleep(500);

                LogHelper.Info("开始写升级结果");
                // Result 0 with the package setting marks success, so result.txt carries orderId,
                // compileTime, customer and summary only on this path.
                WriteResult(setting, inputArgs, 0, "");
                CommHelper.StartJalviTixService(isNewSmartWebMaster);

            }
            catch (Exception ex)
            {
                // Any exception from a step above, including XML, SQL and attribute access errors,
                // ends here: it is logged, sent to the callback, the service is restarted and
                // result.txt records the message, and SetupErr is returned whichever step failed.
                LogHelper.Exception(ex);
                msgCallback?.BeginInvoke(ex.Message, null, null);
                CommHelper.StartJalviTixService();
                WriteResult(null, inputArgs, 1, ex.Message);
                return EnumErrorType.SetupErr;
            }
            // Reached only after the success path has written its result and restarted the
            // service.
            return EnumErrorType.Success;

        }

        private static void UpdateVersionConfig(string versionConfig, string argNewVersion)
        {
            // A missing file means there is nothing to update, and the caller gets no signal
            // either way.
            if (!File.Exists(versionConfig)) { return; }
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(versionConfig);
                // The path is relative to the document node, so it expects a root element Project
                // with a ProductVersion child; if the node is absent, the null reference is
                // swallowed by the catch and the file is not saved.
                xmlDoc.SelectSingleNode("./Project/ProductVersion").InnerText = argNewVersion;
                xmlDoc.Save(versionConfig);
            }
            catch (Exception)
            {
            }
        }


        private static void WriteResult(PackageSetting setting, InputArgs arg, int result, string reason)
        {
            var file = Path.Combine(arg.AppDir, "update", "result.txt");
            // Property names of the anonymous object become the JSON keys; package fields fall
            // back to an empty string when setting is null or the field is empty, so failure
            // records still contain every key.
            var tmp = new
            {
                result = result,
                cerVersion = arg.CurrentVersion,
                tagVersion = arg.NewVersion,
                endTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                userNo = arg.UserNo,
                userName = arg.UserName,
                orderId = setting == null || string.IsNullOrEmpty(setting.orderId) ? "" : setting.orderId,
                version = setting == null || string.IsNullOrEmpty(setting.compileTime) ? "" : setting.compileTime,
                customer = setting == null || string.IsNullOrEmpty(setting.customer) ? "" : setting.customer,
                summary = setting == null || string.IsNullOrEmpty(setting.summary) ? "" : setting.summary,
                reason = reason
            };
            // The object is serialized twice, once for the file and once for the log line,
            // producing the same text.
            CommHelper.WriteFile(JsonConvert.SerializeObject(tmp), file);
            LogHelper.Info($"升级完成！升级结果：{JsonConvert.SerializeObject(tmp)}");
        }
    }
}
