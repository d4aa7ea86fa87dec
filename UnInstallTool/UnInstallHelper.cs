/*
 * Runs the uninstall sequence: stop known processes, delete the install folder through
 * FileDirHelper, then remove the registry record and shortcuts and raise OnUnInstallCompleted.
 * Completion comes from the helper's worker when the folder exists, or at once when it does not;
 * it never comes if deletion fails. CheckIISVersion is a separate registry query.
 */
using System;
using System.IO;
using CommonTools;

using Microsoft.Win32;

namespace UnInstallTool
{
    public class UnInstallHelper
    {

        public static string SerialNo { get; set; }
        public static int DotNetFrameworkVer = 378389;
        public static event Action OnUnInstallCompleted;

        /// <summary>
        /// 获取IIS版本
        /// </summary>
        public static float CheckIISVersion()
        {
            RegistryKey iis = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("software\\microsoft\\inetstp");
            if (iis != null)
            {
                using (iis)
                    return Single.Parse(iis.GetValue("VersionString", 0.0).ToString().Replace("Version", "").Trim(), System.Globalization.CultureInfo.InvariantCulture);
            }
            return 0.0f;
        }

        /// <summary>
        /// 删除快捷方式
        /// </summary>
        public static void DeleteShortcut()
        {
            foreach (var lnkSrc in EnvironmentInfo.RegisterInfo.LstDeskTopLnkPath)
            {
                if (File.Exists(lnkSrc))
                    File.Delete(lnkSrc);
            }
            if (Directory.Exists(EnvironmentInfo.RegisterInfo.StartMenuLnkPath))
            {
                // Removes the whole start menu folder with its contents, not single links.
                Directory.Delete(EnvironmentInfo.RegisterInfo.StartMenuLnkPath, true);
            }
        }
        private static int _totalFiles = 0;
        public static void Uninstall()
        {
            FileDirHelper tmpFileDirHelper = new FileDirHelper();
            CommonTools.Common.ProcessHelper.KillProcess("LorlaDexWatcher");
            CommonTools.Common.ProcessHelper.KillProcess("LorlaDex.Infrastructures.View.Main");
            CommonTools.Common.ProcessHelper.KillProcess("LorlaDex.Infrastructures.View.CenterChargeMain");
            CommonTools.Common.ProcessHelper.KillProcess("ValbeNex.Host");
            // Gives the stopped processes a second to exit before their files are counted and
            // deleted.
            System.Threading.Thread.Sleep(1000);

            string srcDir = EnvironmentInfo.RegisterInfo.InstallLocation;

            if (Directory.Exists(srcDir))
            {
                _totalFiles = 0;
                // Counting fills the helper's own _totalFiles, which its progress percent divides
                // by; this field only keeps the returned total.
                _totalFiles = tmpFileDirHelper.CalculateDirectory(srcDir);
                tmpFileDirHelper.OnDeleteCompleted += new Action(fileDirHelper_OnDeleteCompleted);
                tmpFileDirHelper.DeleteDirectory(srcDir);
            }
            else
            {
                fileDirHelper_OnDeleteCompleted();
            }
        }

        /// <summary>
        /// Runs on the UI thread in both paths, so OnUnInstallCompleted handlers can open windows.
        /// </summary>
        static void fileDirHelper_OnDeleteCompleted()
        {
            RegisterHelper.DeleteRegister(EnvironmentInfo.RegisterInfo);
            DeleteShortcut();
            if (OnUnInstallCompleted != null)
                OnUnInstallCompleted();
        }
    }
}
