/*
 * Static helpers that an updater uses to compare version strings, choose a temporary folder, read
 * a package description, copy, filter and delete directory trees, stop and start Windows services
 * and processes, download a package and unpack a zip archive. The methods share no state. Each one
 * reads the file system, the process table or a URL directly. Most report problems through
 * LogHelper and return false or null instead of throwing. The stop methods send service stop
 * commands through DBUpdate.StartCmd and then kill leftover processes by name, and the start
 * methods send the matching start commands.
 */
using ICSharpCode.SharpZipLib.Zip;
using NewG3.Framework.Helper;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace BraroLix.Tools.Updater
{
    public class CommHelper
    {
        /// <summary>
        /// 检验版本信息
        /// </summary>
        ///<param name="currentVersion">当前版本</param>
        ///<param name="targetVersion">目标版本</param>
        /// <returns>true:可更新;false:不可更新</returns>
        public static bool CheckVersion(string currentVersion, string targetVersion)
        {
            try
            {
                // Everything from the first '-', then '+', then '#' is cut off, so build or
                // prerelease tags take no part in the comparison; for example "v4.2.1-beta"
                // becomes "v4.2.1".
                currentVersion = currentVersion.Split(new[] { '-' })[0].Split(new[] { '+' })[0].Split(new char[] { '#' })[0];
                targetVersion = targetVersion.Split(new[] { '-' })[0].Split(new[] { '+' })[0].Split(new char[] { '#' })[0];
                Version current;
                Version target;
                // Any character other than a digit or a dot is removed before parsing, so "v4.2.1"
                // parses as 4.2.1; when parsing fails the out value is null.
                Version.TryParse(Regex.Replace(currentVersion, @"[^\d.]", ""), out current);

                Version.TryParse(Regex.Replace(targetVersion, @"[^\d.]", ""), out target);
                // Equal versions count as updatable: current "4.2.1" against target "4.3.0+5" (cut
                // to 4.3.0) gives true, and 4.2.1 against 4.2.1 also gives true.
                return target >= current;
            }
            catch (Exception ex)
            {
                // Any exception, such as a null argument reaching Split, is written to both logs
                // and reported as not updatable.
                LogHelper.Exception(ex);
                LogHelper.DbLog.Exception(ex);
                return false;
            }
        }

        /// <summary>
        /// 检验补丁包旧版本是否是当前要打补丁的（大版本）版本
        /// </summary>
        /// <param name="currentVersion"></param>
        /// <param name="newVersion"></param>
        /// <returns></returns>
        public static bool CheckPatchVersion(string currentVersion, string newVersion)
        {
            // If either value is missing, no patch can match.
            if (string.IsNullOrEmpty(currentVersion) || string.IsNullOrEmpty(newVersion))
                return false;

            // The new version is cut at '+', '-' and '_', and any 'V' or 'v' at either end is
            // trimmed; for example "V4.2.0_fix-1" becomes "4.2.0".
            var newPath = newVersion.Split(new char[] { '+' })[0].Split(new char[] { '-' })[0].Split(new char[] { '_' })[0].Trim("Vv".ToArray());
            // The current version is cut only at '+' and '-', not at '_'.
            var currPath = currentVersion.Split(new char[] { '+' })[0].Split(new char[] { '-' })[0].Trim("Vv".ToArray());
            // The last numeric component of the current version is replaced by 0, so "4.2.7-rc"
            // becomes "4.2.0" and matches a patch built for 4.2.0; a value with no dot-number at
            // its end is left unchanged.
            currPath = Regex.Replace(currPath, @"\.\d+$", ".0");
            // The comparison is plain ordinal string equality, so "4.2.0" and "4.02.0" do not
            // match.
            return newPath == currPath;
        }

        /// <summary>
        /// 获取更新升级的临时路径
        /// </summary>
        /// <returns></returns>
        public static string GetUpgradeTempPath(string productModel)
        {
            var localPath = "";
            // Only fixed drives are considered, and the one with the most free space is chosen.
            var targetDrive = DriveInfo.GetDrives().Where(x => x.DriveType == DriveType.Fixed)
                .OrderByDescending(x => x.TotalFreeSpace).First();
            if (targetDrive != null)
            {
                // Free space is converted from bytes to whole megabytes; 1610612736 bytes gives
                // 1536, which is enough, while anything under 1024 MB returns an empty string and
                // the caller gets no path.
                if (targetDrive.TotalFreeSpace / 1024 / 1024 < 1024)//小于1024m空间
                {
                    return "";
                }
                localPath = targetDrive.Name;
            }
            else
            {
                return "";
            }
            // The folder is the drive root, then the product model, then today's date as eight
            // digits in year-month-day order; it is created if absent, so calls on the same day
            // share one folder.
            localPath = Path.Combine(localPath, productModel, DateTime.Now.ToString("yyyyMMdd"));
            if (!System.IO.Directory.Exists(localPath))
            {
                System.IO.Directory.CreateDirectory(localPath);
            }
            return localPath;
        }
        /// <summary>
        /// 从文件创建版本信息
        /// </summary>
        /// <param name="path">配置文件目录</param>
        /// <returns></returns>
        public static PackageSetting GetPackageFromFile(string path)
        {
            try
            {
                // The package description is expected as VersionConfig.json directly inside the
                // given folder.
                var fileName = "VersionConfig.json";
                path = System.IO.Path.Combine(path, fileName);
                if (!System.IO.File.Exists(path))
                {
                    // A missing file is logged at info level and returns null rather than
                    // throwing, so callers must check for null.
                    LogHelper.Info(string.Format("文件不存在,文件路径：{0}", path));
                    return null;
                }
                // Read and deserialization errors go to the catch below and also return null.
                return JsonHelper.Decode<PackageSetting>(FileHelper.GetFileStrem(path));
            }
            catch (Exception ex)
            {
                LogHelper.Exception(ex);
                LogHelper.DbLog.Exception(ex);
                return null;
            }
        }

        /// <summary>
        /// 仅用于在线升级 拷贝update目录下所有文件，不过滤
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="dstPath"></param>
        /// <returns></returns>


        public static bool CopyAllDir(string sourcePath, string dstPath)
        {
            // Overall success is the AND of every subdirectory's result; a file copy error here
            // aborts the whole call through the outer catch.
            var result = true;
            try
            {
                // A missing source counts as success, since there is nothing to copy.
                if (!Directory.Exists(sourcePath))
                {
                    return true;
                }
                if (!Directory.Exists(dstPath))
                {
                    Directory.CreateDirectory(dstPath);
                }

                var listFiles = new List<string>(Directory.GetFiles(sourcePath));//文件目录s
                listFiles.ForEach(x =>
                        {
                            // Files are copied by name into the destination, with no filtering,
                            // and overwrite any existing file of the same name.
                            string filePath = Path.Combine(dstPath, Path.GetFileName(x));
                            File.Copy(x, filePath, true);
                            LogHelper.Debug(string.Format("复制文件：源：{0} 目标:{1}", x, filePath));
                        });

                var listDir = new List<string>(Directory.GetDirectories(sourcePath));//文件夹s
                listDir.ForEach(x =>
                        {
                            var newDir = Path.Combine(dstPath, Path.GetFileName(x));
                            // The recursive call comes before '&& result', so each later
                            // subdirectory is still copied after an earlier one has failed.
                            result = CopyAllDir(x, newDir) && result;
                        });
            }
            catch (Exception ex)
            {
                LogHelper.Exception(ex);
                LogHelper.DbLog.Exception(ex);
                return false;
            }
            return result;
        }

        /// <summary>
        /// 复制文件夹
        /// </summary>
        /// <param name="sourcePath">原始文件目录</param>
        /// <param name="dstPath">目标文件路径</param>
        /// <param name="ignores">忽略的文件</param>
        /// <returns></returns>
        public static bool CopyDir(string sourcePath, string dstPath, List<string> ignores)
        {
            // Unlike CopyAllDir, a failure on one file is logged and recorded in result, and the
            // remaining files and folders are still copied.
            var result = true;
            try
            {
                if (!Directory.Exists(sourcePath))
                {
                    return true;
                }
                if (!Directory.Exists(dstPath))
                {
                    Directory.CreateDirectory(dstPath);
                }

                var listFiles = new List<string>(Directory.GetFiles(sourcePath));//文件目录s
                string extension = "";
                listFiles.ForEach(x =>
                        {
                            extension = Path.GetExtension(x);
                            // Files without an extension are never copied.
                            if (x != null && !string.IsNullOrEmpty(extension))
                            {
                                // Debugger host executables and files ending in .config, .pdb,
                                // .dat, .eldetia or .cfg are skipped; the extension test is
                                // case-sensitive, so ".CONFIG" would still be copied.
                                if (!Path.GetFileName(x).Contains(".vshost.exe")
                                    && extension != ".config" && extension != ".pdb" && extension != ".dat" && extension != ".eldetia" && extension != ".cfg")
                                {
                                    // ignores is matched against the bare file name with exact,
                                    // case-sensitive equality and must not be null.
                                    if (!ignores.Contains(Path.GetFileName(x)))
                                    {
                                        string filePath = Path.Combine(dstPath, Path.GetFileName(x));
                                        try
                                        {
                                            File.Copy(x, filePath, true);
                                            LogHelper.Debug(string.Format("复制文件：源：{0} 目标:{1}", x, filePath));
                                        }
                                        catch (Exception ex)
                                        {
                                            LogHelper.Debug(string.Format("复制文件：源：{0} 目标:{1}出现异常", x, filePath));
                                            LogHelper.Exception(ex);
                                            LogHelper.DbLog.Exception("复制文件：源：{0} 目标:{1}出现异常", ex);
                                            result = false;
                                        }
                                    }
                                    else
                                    {
                                        LogHelper.Info(string.Format("不复制文件：源：{0}", x));
                                    }
                                }
                            }
                        });

                var listDir = new List<string>(Directory.GetDirectories(sourcePath));//文件夹s
                listDir.ForEach(x =>
                        {
                            // Folder names are lowered before the test, so "Logs" and "LOGS" are
                            // skipped. The same holds for update, log, config, package and
                            // download folders, and everything inside them is skipped too.
                            var dirName = new DirectoryInfo(x).Name.ToLower();
                            if (!(dirName.Equals("update") || dirName.Equals("log") || dirName.Equals("config") ||
                                  dirName.Equals("logs") || dirName.Equals("package") || dirName.Equals("download")))
                            {
                                var newDir = Path.Combine(dstPath, Path.GetFileName(x));
                                // As in CopyAllDir, the recursion runs before the AND, so later
                                // folders still get copied.
                                result = CopyDir(x, newDir, ignores) && result;
                            }
                        });
            }
            catch (Exception ex)
            {
                // Errors outside the per-file copy, such as failing to list a folder, end the call
                // with false.
                LogHelper.Info(ex.StackTrace);
                LogHelper.Exception("CopyDir出现异常", ex);
                LogHelper.DbLog.Exception("CopyDir出现异常", ex);
                return false;
            }
            return result;
        }

        /// <summary>
        /// 复制文件夹
        /// </summary>
        /// <param name="sourcePath">原始文件目录</param>
        /// <param name="dstPath">目标文件路径</param>
        /// <param name="ignores">忽略的文件</param>
        /// <returns></returns>
        public static bool CopyDirWeb(string sourcePath, string dstPath, List<string> ignores)
        {
            var result = true;
            try
            {
                // The ignores argument is replaced by an empty list, so names passed by the caller
                // have no effect and every name passes that test.
                ignores = new List<string>();//web重载config文件
                if (!Directory.Exists(sourcePath))
                {
                    return true;
                }
                if (!Directory.Exists(dstPath))
                {
                    Directory.CreateDirectory(dstPath);
                }

                var listFiles = new List<string>(Directory.GetFiles(sourcePath));//文件目录s
                string extension = "";
                listFiles.ForEach(x =>
                        {
                            extension = Path.GetExtension(x);
                            if (x != null && !string.IsNullOrEmpty(extension))
                            {
                                if (!Path.GetFileName(x).Contains(".vshost.exe"))
                                {
                                    // A .config file is copied only when its full path contains
                                    // ".Area" anywhere; a .config file whose path lacks that text
                                    // is skipped.
                                    if (extension != ".config" || x.Contains(".Area"))
                                    {
                                        // The other extensions stay excluded, as in CopyDir.
                                        if (extension != ".pdb" && extension != ".dat" && extension != ".eldetia" && extension != ".cfg" && !ignores.Contains(Path.GetFileName(x)))
                                        {
                                            string filePath = Path.Combine(dstPath, Path.GetFileName(x));
                                            try
                                            {
                                                File.Copy(x, filePath, true);
                                                LogHelper.Debug(string.Format("复制文件：源：{0} 目标:{1}", x, filePath));
                                            }
                                            catch (Exception ex)
                                            {
                                                LogHelper.Debug(string.Format("复制文件：源：{0} 目标:{1}出现异常", x, filePath));
                                                LogHelper.Exception(ex);
                                                LogHelper.DbLog.Exception("复制文件：源：{0} 目标:{1}出现异常", ex);
                                                result = false;
                                            }
                                        }

                                    }

                                }
                            }
                        });

                var listDir = new List<string>(Directory.GetDirectories(sourcePath));//文件夹s
                listDir.ForEach(x =>
                        {
                            var dirName = new DirectoryInfo(x).Name.ToLower();
                            // Unlike CopyDir, a folder named update is copied here; log, config,
                            // logs, package and download folders are still skipped.
                            if (!(dirName.Equals("log") || dirName.Equals("config") || dirName.Equals("logs") || dirName.Equals("package") || dirName.Equals("download")))
                            {
                                var newDir = Path.Combine(dstPath, Path.GetFileName(x));
                                result = CopyDirWeb(x, newDir, ignores) && result;
                            }
                        });
            }
            catch (Exception ex)
            {
                // Errors here are written only to LogHelper, not to LogHelper.DbLog.
                LogHelper.Exception("CopyDirWeb执行异常", ex);
                return false;
            }
            return result;
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="sourcePath">原始文件目录</param>
        /// <param name="ignores">忽略的文件</param>
        /// <returns></returns>
        public static bool DeleteDir(string sourcePath, List<string> ignores)
        {
            try
            {
                if (!Directory.Exists(sourcePath))
                {
                    return true;
                }
                // Only files are deleted; folders, even emptied ones, stay in place.
                var listFiles = new List<string>(Directory.GetFiles(sourcePath));//文件目录s
                listFiles.ForEach(x =>
                        {
                            // Files whose bare name is in ignores are kept at every level of the
                            // tree.
                            if (!ignores.Contains(Path.GetFileName(x)))
                            {
                                File.Delete(x);
                            }
                        });

                var listDir = new List<string>(Directory.GetDirectories(sourcePath));//文件夹s
                listDir.ForEach(x =>
                        {
                            // The result of the recursive call is discarded, so a failure in a
                            // subdirectory is logged there while this call still returns true.
                            DeleteDir(x, ignores);
                        });
            }
            catch (Exception ex)
            {
                LogHelper.Exception(ex);
                LogHelper.DbLog.Exception(ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// 杀死进程
        /// </summary>
        /// <param name="processName">进程名</param>
        /// <returns></returns>
        public static bool KillProcess(string processName)
        {
            try
            {
                Process[] pros = Process.GetProcessesByName(processName);
                var i = 1;
                // The post-increment test runs nine rounds (i = 1 through 9); each round kills
                // every matching process, waits about 500 ms and looks again.
                while (i++ < 10)
                {
                    // Success is reported only when a round starts with no matching process, so
                    // processes that exit after the ninth kill still give false.
                    if (pros.Length == 0)
                    {
                        return true;
                    }
                    foreach (Process p in pros)
                    {
                        // If Kill throws, for example on a process that has already exited, the
                        // catch logs it and the method returns false.
                        p.Kill();
                    }
                    // Spinning until a condition that is never true just waits the full 500 ms.
                    SpinWait.SpinUntil(() => false, TimeSpan.FromMilliseconds(500));
                    pros = Process.GetProcessesByName(processName);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Exception(ex);
            }
            return false;
        }
        /// <summary>
        /// 停止3.0服务
        /// </summary>
        public static void StopJalviTixService()
        {
            // The services are asked to stop first; the KillProcess calls afterwards end any host
            // process still running by name, each with up to nine rounds.
            DBUpdate.StartCmd(AppDomain.CurrentDomain.BaseDirectory, "net stop ELDETIA.BraroLix.Daemon");
            DBUpdate.StartCmd(AppDomain.CurrentDomain.BaseDirectory, "net stop EldetiaBraroLixJalviTix");
            DBUpdate.StartCmd(AppDomain.CurrentDomain.BaseDirectory, "net stop EldetiaSmartWebMasterClient");
            DBUpdate.StartCmd(AppDomain.CurrentDomain.BaseDirectory, "net stop EldetiaSmartWebMaster");
            KillProcess("ELDETIA.BraroLix.Daemon");
            KillProcess("JalviTix.Host");
            KillProcess("SmartWebMaster.Host");
            KillProcess("ValbeNex.Host");
        }

        /// <summary>
        /// 停止门口机服务
        /// </summary>
        public static void StopSmartDoorBox()
        {
            // The daemon host service is stopped before the server service, and the processes are
            // killed in the same order; StartSmartDoorBox starts them in the reverse order.
            DBUpdate.StartCmd(AppDomain.CurrentDomain.BaseDirectory, "net stop ELDETIADoorServerDaemonHost");
            DBUpdate.StartCmd(AppDomain.CurrentDomain.BaseDirectory, "net stop ELDETIADoorServer");
            KillProcess("LorlaDexDoor.Infrastructures.Server.DoorServerDaemonHost");
            KillProcess("LorlaDexDoor.Infrastructures.Server.DoorServer");
        }

        /// <summary>
        /// 启动无服务程序
        /// </summary>
        public static void StartProcess(string processName)
        {
            // Starts processName with ".exe" appended and the single argument "auto", without
            // waiting for it to exit.
            Process.Start(processName + ".exe", "auto");
        }

        /// <summary>
        /// 重启4.0服务
        /// </summary>
        public static void StartJalviTixService(bool isNewSmartWebMaster = false)
        {
            // The start commands run on a separate task, so the wait below caps how long this
            // method blocks.
            var task = Task.Factory.StartNew(() =>
               {
                   LogHelper.Info("开启服务");
                   DBUpdate.StartCmd(AppDomain.CurrentDomain.BaseDirectory, "net start EldetiaBraroLixJalviTix");
                   DBUpdate.StartCmd(AppDomain.CurrentDomain.BaseDirectory, "net start ELDETIA.BraroLix.Daemon");
                   if (isNewSmartWebMaster)
                   {
                       // In this branch the two hosts are run from folders two levels above the
                       // base directory, with -i and -s, before the web master service is started
                       // by name.
                       DBUpdate.StartCmd(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"../../SmartWebMaster/"), "SmartWebMaster.Host.exe -i");
                       DBUpdate.StartCmd(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"../../ValbeNex/"), "ValbeNex.Host.exe -s");
                       DBUpdate.StartCmd(AppDomain.CurrentDomain.BaseDirectory, "net start EldetiaSmartWebMaster");
                   }
                   else
                   {
                       // In this branch all three are started as services by name.
                       DBUpdate.StartCmd(AppDomain.CurrentDomain.BaseDirectory, "net start ValbeNex.Host");
                       DBUpdate.StartCmd(AppDomain.CurrentDomain.BaseDirectory, "net start EldetiaSmartWebMasterClient");
                       DBUpdate.StartCmd(AppDomain.CurrentDomain.BaseDirectory, "net start EldetiaSmartWebMaster");
                   }
               });
            // Waits at most 15 seconds; if the commands take longer, the method returns while the
            // task keeps running, and the timeout is not reported.
            task.Wait(TimeSpan.FromSeconds(15));
        }

        /// <summary>
        /// 重启门口机服务
        /// </summary>
        public static void StartSmartDoorBox()
        {
            // Starts the server service before its daemon host service.
            DBUpdate.StartCmd(AppDomain.CurrentDomain.BaseDirectory, "net start ELDETIADoorServer");
            DBUpdate.StartCmd(AppDomain.CurrentDomain.BaseDirectory, "net start ELDETIADoorServerDaemonHost");
        }
        /// <summary>
        /// 下载网络升级包
        /// </summary>
        /// <param name="url"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool DownloadPackage(string url, string fileName)
        {
            try
            {
                var client = new WebClient();
                var file = new FileInfo(fileName);
                // Any existing file at the target is deleted first, so if the download then fails
                // the old file is already gone.
                if (file.Exists)
                {
                    file.Delete();
                }
                client.DownloadFile(url, fileName);
                return true;
            }
            catch (Exception ex)
            {
                // Network, URL and file errors are logged and return false.
                LogHelper.Exception(ex);
                LogHelper.DbLog.Exception(ex);
                return false;
            }
        }

        /// <summary>
        /// 解压压缩包
        /// </summary>
        /// <param name="zipFileName"></param>
        /// <param name="targetDirectory"></param>
        /// <param name="fileFilter"></param>
        /// <returns></returns>
        public static bool ExtractZip(string zipFileName, string targetDirectory, string fileFilter = "")
        {
            try
            {
                // The target directory is created first, so its full path exists for writing
                // entries.
                if (!Directory.Exists(targetDirectory))
                {
                    Directory.CreateDirectory(targetDirectory);
                }
                using (var s = new ZipInputStream(File.OpenRead(zipFileName)))
                {
                    ZipEntry theEntry;
                    while ((theEntry = s.GetNextEntry()) != null)
                    {
                        // Entries whose name has no file part are folders and are skipped; their
                        // folders are created when a file inside them is written.
                        if (string.IsNullOrEmpty(Path.GetFileName(theEntry.Name)))
                        {
                            continue;
                        }

                        // The entry name is joined to the target and normalized, which resolves
                        // any ".." parts.
                        String entryPath = Path.GetFullPath(targetDirectory + @"/" + theEntry.Name);
                        String entryDirectory = Path.GetDirectoryName(entryPath);
                        //文件须在解压目录内
                        if (!entryPath.StartsWith(Path.GetFullPath(targetDirectory).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar))
                        {
                            // An entry that resolves outside the target stops the whole extraction
                            // with false, and files already written stay on disk. For example,
                            // "../x.dll" under C:\t becomes C:\x.dll. The trailing separator in
                            // the test keeps a sibling such as C:\t2 from counting as inside C:\t.
                            return false;
                        }

                        if (!string.IsNullOrEmpty(entryDirectory))
                        {
                            //创建目录
                            System.IO.Directory.CreateDirectory(entryDirectory);
                            try
                            {
                                // FileMode.Create overwrites an existing file of the same name.
                                using (var streamWriter = new FileStream(entryPath, FileMode.Create))
                                {
                                    while (true)
                                    {
                                        var data = new byte[2048];
                                        // ZipInputStream.Read returns only the current entry's
                                        // bytes and 0 at its end, so this loop copies exactly one
                                        // entry in chunks of up to 2048 bytes.
                                        var size = s.Read(data, 0, data.Length);
                                        if (size > 0)
                                        {
                                            streamWriter.Write(data, 0, size);
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }

                                    streamWriter.Close();
                                }

                            }
                            catch (Exception ex)
                            {
                                // A write failure on any entry ends extraction with false.
                                LogHelper.Exception(ex);
                                LogHelper.DbLog.Exception(ex);
                                return false;
                            }

                        }
                    }
                }
            }

            catch (Exception ex)
            {
                LogHelper.Exception(ex);
                LogHelper.DbLog.Exception(ex);
                return false;
            }
            // true means every file entry was written inside the target.
            return true;
        }
        /// <summary>
        /// 写文件
        /// </summary>
        /// <param name="content"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static bool WriteFile(string content, string filePath)
        {
            // FileMode.Create creates the file or truncates an existing one; the StreamWriter uses
            // its default UTF-8 encoding.
            var stream = new FileStream(filePath, FileMode.Create);
            var strWriter = new StreamWriter(stream);
            strWriter.Write(content);
            strWriter.Flush();
            strWriter.Close();
            stream.Close();
            // Always returns true; an exception, for example from a missing folder, is not caught
            // and reaches the caller.
            return true;
        }
    }
}
