/*
 * Prepares an upgrade package on disk: it picks a temporary folder with enough free space,
 * downloads the package, unpacks it with or without a password, and copies or writes files into
 * place. The first three helpers catch their own errors, log them and report failure by return
 * value, while CopyFile and WriteFile let exceptions reach the caller.
 */
using LorlaDex.Entities.Utility;
using System;
using System.IO;
using System.IO.Compression;
using System.Net;

namespace LorlaDex.Infrastructures.Utility
{
    /// <summary>
    /// 升级包：临时目录、下载、解压、复制、写文件
    /// </summary>
    public static class UpdateHelper
    {
        /// <summary> 升级包至少要的剩余空间 </summary>
        private const long MinFreeBytes = 200L * 1024 * 1024;

        /// <summary> 产品的升级临时目录；所在磁盘空间不足时返回空 </summary>
        public static string GetUpgradeTempPath(string productCode)
        {
            try
            {
                string dir = Path.Combine(Path.GetTempPath(), "upgrade", productCode);
                Directory.CreateDirectory(dir);
                // Free space is checked on the drive that holds the folder. Below 200 MiB
                // (209,715,200 bytes) the folder is still created but an empty string is returned,
                // as on any exception, such as a null productCode.
                return new DriveInfo(Path.GetPathRoot(Path.GetFullPath(dir))).AvailableFreeSpace >= MinFreeBytes ? dir : "";
            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteErrorLog("升级临时目录不可用", ex);
                return "";
            }
        }

        public static bool DownloadPackage(string url, string savePath)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(url, savePath);
                }
                return true;
            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteErrorLog("下载升级包失败:" + url, ex);
                return false;
            }
        }

        public static bool ExtractZip(string zipPath, string extractDir, string password)
        {
            try
            {
                // The old folder is removed first because ZipFile.ExtractToDirectory throws when a
                // file it would write already exists; SharpZipLib's FastZip handles the password
                // case.
                if (Directory.Exists(extractDir)) Directory.Delete(extractDir, true);
                if (string.IsNullOrEmpty(password)) ZipFile.ExtractToDirectory(zipPath, extractDir);
                else new ICSharpCode.SharpZipLib.Zip.FastZip { Password = password }.ExtractZip(zipPath, extractDir, null);
                return true;
            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteErrorLog("解压升级包失败:" + zipPath, ex);
                return false;
            }
        }

        /// <summary> 把目录（含子目录）复制到目标目录 </summary>
        public static void CopyFile(string sourceDir, string destDir, bool overwrite)
        {
            if (!Directory.Exists(sourceDir))
            {
                return;
            }
            Directory.CreateDirectory(destDir);
            foreach (string file in Directory.GetFiles(sourceDir))
            {
                // Files are copied level by level and subfolders recursively. With overwrite
                // false, an existing target file throws IOException, which is not caught here.
                File.Copy(file, Path.Combine(destDir, Path.GetFileName(file)), overwrite);
            }
            foreach (string dir in Directory.GetDirectories(sourceDir))
            {
                CopyFile(dir, Path.Combine(destDir, Path.GetFileName(dir)), overwrite);
            }
        }

        public static bool WriteFile(string content, string filePath)
        {
            // filePath must contain a folder part, or CreateDirectory receives an empty or null
            // path and throws; the method either returns true or throws.
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            File.WriteAllText(filePath, content);
            return true;
        }
    }
}
