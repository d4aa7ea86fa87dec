/*
 * Drives the whole installation and records it afterwards. InstallLorlaDex stops a running copy of
 * the main program, checks that both bundled folders exist, counts their files and hands them to
 * FileDirHelper. When that copy phase finishes, fileDirHelper_OnCopyCompleted creates the desktop
 * and start-menu shortcuts, registers the ValbeNex host for the LorlaDex type and writes the
 * uninstall entry with the shortcut paths gathered along the way. OnInstallCompleted is raised
 * last, and the shortcut paths are kept in static fields between those steps.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using System.Threading;
using CommonTools;
using System.Windows.Forms;

namespace Setup
{
    public class InstallHelper
    {
        private static List<String> _lstDeskTopLnkPath = new List<string>();
        private static string _startMenuLnkPath = "";

        /// <summary>
        /// Computed once when the type is initialized, so later changes to InstallPath or TopFolder
        /// do not reach it; shortcuts and registry paths use it, so it has to name the same folder
        /// passed to CopyDirectory.
        /// </summary>
        public static string _installTopFolder = EnvironmentInfo.InstallPath + @"\" + EnvironmentInfo.TopFolder;
        private static int _totalFiles = 0; //总的文件数
        public static string SerialNo { set; get; }

        private int _diskSpace = 524288000;
        public int DiskSpace { set { _diskSpace = value; } get { return _diskSpace; } }
        /// <summary>
        /// Reads the Path value under HKLM App Paths for softName plus ".exe"; returns true with
        /// that text only when the key exists and the value is a non-empty string, otherwise false
        /// with path null. Registry errors are rethrown wrapped, with access denial kept as
        /// SecurityException.
        /// </summary>
        public static bool TryGetSoftwarePath(string softName, out string path)
        {
            string outPath = string.Empty;

            const string registryPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths\\";//"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\devenv.exe"
            const string field_InstallPath = "Path";
            object obj = null;
            RegistryKey currentMachineKey = null;
            RegistryKey key = null;
            try
            {
                currentMachineKey = Registry.LocalMachine;
                key = currentMachineKey.OpenSubKey(registryPath + softName + ".exe");

                obj = key?.GetValue(field_InstallPath);
                if (obj != null && key.GetValueKind(field_InstallPath) == RegistryValueKind.String)
                {
                    outPath = obj.ToString();
                }
            }
            catch (System.Security.SecurityException ex)
            {
                throw new System.Security.SecurityException("You have no right to read the registry!", ex);
            }
            catch (Exception ex)
            {
                throw new Exception("Reading registry error!", ex);
            }
            finally
            {
                // Both keys are closed whether or not the read succeeded.
                if (currentMachineKey != null)
                {
                    currentMachineKey.Close();
                    currentMachineKey = null;
                }
                if (key != null)
                {
                    key.Close();
                    key = null;
                }
            }

            if (outPath != string.Empty)
            {
                path = outPath;
                return true;
            }
            else
            {
                path = null;
                return false;
            }
        }

        public static event Action OnInstallCompleted;

        /// <summary>
        /// 创建桌面快捷方式
        /// </summary>
        /// <param name="targetPath"></param>
        /// <returns></returns>
        public static bool CreateDesktopShortcut(string targetPath)
        {
            string desktop = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);//获取系统桌面的路径  

            // Only desktop entries (Type "D") whose ShortCutName equals the current AppType are
            // made; an existing .lnk of the same name is deleted first, and each path is kept in
            // _lstDeskTopLnkPath for the registry entry.
            foreach(var lnks in EnvironmentInfo.LstShortCutInfo.Where(x=>x.Type == "D"))
            {
                if (lnks.ShortCutName != EnvironmentInfo.AppType.ToString())
                    continue;
                if(File.Exists(Path.Combine(desktop, lnks.DisplayName) + ".lnk"))
                {
                    File.Delete(System.IO.Path.Combine(desktop, lnks.DisplayName) + ".lnk");
                }
                string vfileName = Path.Combine(targetPath, lnks.ExecuteFile);
                _lstDeskTopLnkPath.Add(Path.Combine(desktop, lnks.DisplayName) + ".lnk");
                CommonTools.ShortcutCreator.CreateShortcutOnDesktop(lnks.DisplayName, vfileName, null, null);
            }
            return true;
        }

        /// <summary>
        /// 地址：开始-> 所有程序 -> 菜单项
        /// </summary>
        /// <param name="targetPath"></param>
        /// <returns></returns>
        public static bool CreateProgramsShortcut(string targetPath)
        {
            string programs = System.Environment.GetFolderPath(Environment.SpecialFolder.Programs);//获取系统program files  
            // Shortcuts go into a folder named after DisplayName under the user's Programs menu;
            // that folder path is kept for the registry entry.
            programs = Path.Combine(programs, EnvironmentInfo.DisplayName);
            _startMenuLnkPath = programs;
            var lnks = EnvironmentInfo.LstShortCutInfo.Where(x => x.Type == "M");
            CommonTools.ShortCutInfo uninstLnks = new CommonTools.ShortCutInfo();
            foreach (var lnk in lnks)
            {
                // Old links are deleted for every menu entry, including the uninstaller and
                // entries of other app types, before the checks below skip them.
                if (File.Exists(Path.Combine(programs, lnk.DisplayName) + ".lnk"))
                {
                    File.Delete(System.IO.Path.Combine(programs, lnk.DisplayName) + ".lnk");
                }
                // The uninstall entry is set aside and created after the loop, pointing at
                // InstallPath rather than targetPath, and is made whatever the AppType.
                if (lnk.ExecuteFile == EnvironmentInfo.UninstFileName)
                {
                    uninstLnks = lnk;
                     continue;
                }
                if (lnk.ShortCutName != EnvironmentInfo.AppType.ToString())
                    continue;
                CommonTools.ShortcutCreator.CreateShortcut(programs, lnk.DisplayName, Path.Combine(targetPath, lnk.ExecuteFile), null, null);//setargument or iconfile
                
            }

            if (uninstLnks.ExecuteFile == EnvironmentInfo.UninstFileName)
            {
                CommonTools.ShortcutCreator.CreateShortcut(programs, uninstLnks.DisplayName, Path.Combine(EnvironmentInfo.InstallPath, uninstLnks.ExecuteFile), null, null);//setargument or iconfile
            }
            return true;
        }

        public static void CancelInstall()
        {
            
        }
        /// <summary>
        /// Subscribes before the copy starts so the follow-up steps run when the copy phase
        /// completes.
        /// </summary>
        public static void InstallLorlaDex()
        {
            FileDirHelper fileDirHelper = new FileDirHelper();           
            fileDirHelper.OnCopyCompleted += fileDirHelper_OnCopyCompleted;
            CommonTools.ProcessStatus.GetInstance().ProcessMessage = "检测是否有正在运行的进程";
            // Kills at most one process, the first whose name contains the main executable's name
            // without ".exe", then waits a second before going on.
            var ps = Process.GetProcesses();
            if (ps.Length > 0)
            {
                foreach (var p in ps)
                {
                    if (p.ProcessName.Contains(EnvironmentInfo.LstShortCutInfo[0].ExecuteFile.Replace(".exe", "")))
                    {
                        p.Kill();
                        Thread.Sleep(1000);
                        break;
                    }
                }
            }
            // Both bundled folders must exist under the startup path; if either is missing the
            // user is told and nothing is copied.
            string srcDir = Application.StartupPath + "\\programfiles";
            if (!Directory.Exists(srcDir))
            {
                CMessageBox.Show("安装文件缺失!");
                return;
            }
            
            string networkdir = Application.StartupPath + "\\ValbeNex";
            if (!Directory.Exists(networkdir))
            {
                CMessageBox.Show("安装文件ValbeNex缺失!");
                return;
            }
            _totalFiles = 0;
            CommonTools.ProcessStatus.GetInstance().ProcessMessage = "正在计算安装文件总数...";
            //递归计算出所有的文件数
            _totalFiles = fileDirHelper.CalculateDirectory(srcDir);
            // CalculateDirectory adds to the same counter on fileDirHelper, so this second call
            // returns the count for both folders, e.g. 300 plus 50 gives 350, which becomes the
            // 100% mark for progress.
            _totalFiles = fileDirHelper.CalculateDirectory(networkdir);
            fileDirHelper.CopyDirectory(srcDir, networkdir, EnvironmentInfo.InstallPath + "\\" + EnvironmentInfo.TopFolder);
        }

        /// <summary>
        /// Raised from FileDirHelper's completion handler only after an error-free copy phase; the
        /// shortcut methods must run first because they fill the paths stored in the registry
        /// below.
        /// </summary>
        static void fileDirHelper_OnCopyCompleted()
        {
            EnvironmentInfo.InstallStep = enumInstallStep.CreateDesktopLnk;           
            CommonTools.ProcessStatus.GetInstance().ProcessMessage = "正在创建桌面快捷方式...";
            CreateDesktopShortcut(_installTopFolder);


            CommonTools.ProcessStatus.GetInstance().ProcessMessage = "正在创建应用程序菜单快捷方式...";
            CreateProgramsShortcut(_installTopFolder);

            CommonTools.ProcessStatus.GetInstance().ProcessMessage = "正在更新注册表...";

            //执行安装后的注册动作
            EnvironmentInfo.InstallStep = enumInstallStep.UpdateRegister;
            string exeFile = "";
            if (EnvironmentInfo.AppType == enumAppType.LorlaDex)
            {
                // The icon executable comes from shortcut entry 1 for LorlaDex and entry 3
                // otherwise, so the other types need at least four shortcut entries.
                exeFile = EnvironmentInfo.LstShortCutInfo[1].ExecuteFile;
                LogHelper.Info("正在注册网管系统客户端。");
                //执行卸载
                CommonTools.CommandLineHelper.ExecuteExeFileOnCommandLine(EnvironmentInfo.InstallPath + "\\ValbeNex", new List<string>() { "ValbeNex.Host.exe -u" });
                //执行安装
                CommonTools.CommandLineHelper.ExecuteExeFileOnCommandLine(EnvironmentInfo.InstallPath + "\\ValbeNex", new List<string>() { "ValbeNex.Host.exe -s" });
            }
            else
            {
                exeFile = EnvironmentInfo.LstShortCutInfo[3].ExecuteFile;
            }
            // Writes the uninstall registration under the LorlaDex key whatever the AppType, with
            // a new random GUID as serial number on each install and the shortcut paths gathered
            // by the two shortcut methods.
            CommonTools.RegisterHelper.SetLorlaDexRegister(new CommonTools.RegisterInfo()
            {
                RegKey = enumAppType.LorlaDex.ToString(),
                Path = _installTopFolder,
                SerialNo = Guid.NewGuid().ToString(),
                DisplayName = EnvironmentInfo.DisplayName,
                UninstallString = Path.Combine(EnvironmentInfo.InstallPath, EnvironmentInfo.UninstFileName),
                Publisher = EnvironmentInfo.Publisher,
                InstallLocation = _installTopFolder,
                DisplayVersion = EnvironmentInfo.DisplayVersion,
                DisplayIcon = Path.Combine(_installTopFolder, exeFile),
                HelpLink = EnvironmentInfo.HelpLink,
                EstimatedSize = EnvironmentInfo.EstimatedSize,
                LstDeskTopLnkPath = _lstDeskTopLnkPath,
                StartMenuLnkPath = _startMenuLnkPath,
                ExecuteFileName = exeFile
            });

            if (OnInstallCompleted != null)
            {
                OnInstallCompleted();
            }
        }      
    }
}
