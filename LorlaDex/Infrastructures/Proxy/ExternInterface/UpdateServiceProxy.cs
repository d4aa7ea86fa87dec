/*
 * Starts a self-update by writing the updater's arguments as JSON to update/args.txt. A separate
 * thread then downloads a zip package, extracts it, copies the package's updater files into the
 * update folder and launches the updater executable. Failures are reported by writing a JSON
 * result with result 1 and a reason into update/result.txt. StartUpdate returns before the
 * download finishes, so it returns false only for exceptions raised before the thread starts.
 */
namespace LorlaDex.Infrastructures.Proxy.ExternInterface
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;
    using NewG3.Framework.Helper;
    using Newtonsoft.Json;
    using LorlaDex.Entities.OperatorManage;
    using LorlaDex.Entities.Utility;
    using LorlaDex.Infrastructures.Utility;
    using LorlaDex.UseCases.Maintainance;

    public class UpdateServiceProxy : IUpdateServiceProxy
    {
        private readonly string _updateProcessName = "BraroLix.Tools.Updater.exe";

        public bool StartUpdate(string newVer,string url,OperatorInfo userInfo)
        {
            try
            {
                string currentProcessName = Process.GetCurrentProcess().ProcessName;
                // Anonymous object serialized to args.txt, carrying the app and web directories,
                // config path, files to ignore, current and new versions, the download URL and the
                // operator who started the update.
                var args = new
                {
                    AppDir = AppDomain.CurrentDomain.BaseDirectory,
                    PackagePath = string.Empty,
                    DownloadUrl = url,
                    IsSilent = false,
                    ProcessName = currentProcessName,
                    ConnectString = EnvironmentInfo.ConnectString,
                    ConfigFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LorlaDex.Infrastructures.View.Main.exe.config"),
                    IgnoreFiles = new List<string>() { "LorlaDex.Infrastructures.View.Main.exe.config", "LorlaDex.Infrastructures.View.CenterChargeMain.exe.config" },
                    ProductModel = "jsmc1102",
                    WebDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "SmartWeb"),
                    CurrentVersion = EnvironmentInfo.Version,
                    UpdateType = 1,
                    UserNo = userInfo.OperatorNO,
                    UserName = userInfo.OperatorName,
                    NewVersion = newVer
                };
                string exePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "update", _updateProcessName);
                LogHelper.Debug(exePath);
                string argPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "update", "args.txt");
                string argsJson = JsonConvert.SerializeObject(args);
                // Written before the download thread starts, so the file is in place by the time
                // the updater is launched; a missing update folder makes FileStream throw, which
                // the catch below turns into false.
                WriteFile(argsJson, argPath);
                LogHelper.Error(exePath);
                // Reports a failure by overwriting update/result.txt with result 1, the version
                // pair, the operator and the given reason; it may run on the download thread.
                Action<string> failed = reason =>
                {
                    string resultPath = Path.Combine(args.AppDir, "update", "result.txt");
                    var updateResult = new
                    {
                        result = 1,
                        cerVersion = args.CurrentVersion,
                        tagVersion = args.NewVersion,
                        endTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                        userNo = args.UserNo,
                        userName = args.UserName,
                        Extra1 = "",
                        Extra2 = "",
                        Extra3 = "",
                        Extra4 = "",
                        reason = reason
                    };
                    UpdateHelper.WriteFile(JsonConvert.SerializeObject(updateResult), resultPath);
                };
                // UpdateTools returns false only when no temp directory is available, so this path
                // records a disk-space reason synchronously.
                if (!UpdateTools(url, exePath, failed))
                {
                    failed("磁盘空间不足，下载文件失败");
                }
                // True means the download thread was started, not that the update succeeded; later
                // failures show up only in result.txt.
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Exception(ex);
                return false;
            }
        }

        /// <summary>
        /// FileMode.Create replaces any existing file; the method returns true whenever it does not
        /// throw.
        /// </summary>
        private bool WriteFile(string content, string filePath)
        {
            var fs = new FileStream(filePath, FileMode.Create);
            var sw = new StreamWriter(fs);
            //开始写入
            sw.Write(content);
            //清空缓冲区
            sw.Flush();
            //关闭流
            sw.Close();
            fs.Close();

            return true;
        }

        private bool UpdateTools(string url, string exePath, Action<string> failed)
        {
            // A null or empty temp path stops the update before any thread is created.
            string tempDir = UpdateHelper.GetUpgradeTempPath("jsmc1102");
            if (string.IsNullOrEmpty(tempDir))
            {
                return false;
            }
            // The yyyyMMddHHmmss timestamp names both the zip file and the folder it is extracted
            // into.
            string zipFileName = DateTime.Now.ToString("yyyyMMddHHmmss");
            string zipSavePath = Path.Combine(tempDir, zipFileName + ".zip");
            // The thread is not marked as background, so it keeps running after UpdateTools has
            // already returned true.
            Thread thread = new Thread(() =>
            {
                bool ret = UpdateHelper.DownloadPackage(url, zipSavePath);
                Thread.Sleep(1000);
                if (ret)
                {
                    string extractDir = Path.Combine(tempDir, zipFileName);
                    ret = UpdateHelper.ExtractZip(zipSavePath, extractDir, "");
                    Thread.Sleep(3000);
                    if (ret)
                    {
                        // Only the first extracted subdirectory is used; its programfiles/update
                        // folder is copied into the app's update folder.
                        DirectoryInfo[] childDirs = new DirectoryInfo(extractDir).GetDirectories();
                        if (childDirs.Length > 0)
                        {
                            string sourceDir = childDirs[0].FullName;
                            string destDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "update");
                            string newTool = Path.Combine(sourceDir, "programfiles", "update");
                            UpdateHelper.CopyFile(newTool, destDir, true);
                            // Cleanup errors are swallowed so they cannot keep the updater from
                            // starting.
                            try
                            {
                                Directory.Delete(extractDir, true);
                                File.Delete(zipSavePath);
                            }
                            catch (Exception) { }
                        }
                        // The updater is launched whenever extraction succeeded, even if no
                        // subdirectory was found to copy from.
                        Process.Start(exePath);
                    }
                }
                // ret is false here only if the download or the extraction failed.
                if (!ret)
                {
                    failed("下载或解压升级包失败");
                }
            });
            thread.Start();
            return true;
        }
    }
}
