using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace CommonTools
{
    /// <summary>
    /// 注册表帮助类：HKLM\SOFTWARE\Wow6432Node\{RegKey} 的 path（网管按它找盒子目录），
    /// 以及 Windows“卸载程序”列表中的 {RegKey} 项（卸载程序按它找安装目录和快捷方式）
    /// </summary>
    public static class RegisterHelper
    {
        private const string SoftwareKey = @"SOFTWARE\Wow6432Node\";
        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
        // .net framework 4.5 及以上的 Release 值
        private const int DotNetRelease = 378389;

        /// <summary>
        /// Returns false when the v4\Full key or its Release value is absent. A Release of 378389
        /// or higher counts as 4.5 or later.
        /// </summary>
        public static bool CheckDotNetVersionFromRegistry()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full"))
            {
                var release = key?.GetValue("Release");
                return release != null && Convert.ToInt32(release) >= DotNetRelease;
            }
        }

        public static void SetLorlaDexRegister(RegisterInfo info)
        {
            // RegistryKey.SetValue rejects null, so a missing Path or SerialNo is stored as an
            // empty string.
            using (var key = Registry.LocalMachine.CreateSubKey(SoftwareKey + info.RegKey))
            {
                key.SetValue("path", info.Path ?? string.Empty);
                key.SetValue("SerialNo", info.SerialNo ?? string.Empty);
            }
            using (var key = Registry.LocalMachine.CreateSubKey(UninstallKey + info.RegKey))
            {
                foreach (var item in Values(info))
                {
                    key.SetValue(item.Key, item.Value ?? string.Empty);
                }
                // Stored as a DWORD so that GetInstallInfo can read it back with Convert.ToInt32.
                key.SetValue("EstimatedSize", info.EstimatedSize, RegistryValueKind.DWord);
                // LstDeskTopLnkPath must not be null here, or ToArray throws. It is read back as a
                // string[].
                key.SetValue("DeskTopLnkPath", info.LstDeskTopLnkPath.ToArray(), RegistryValueKind.MultiString);
            }
        }

        /// <summary>
        /// 按 RegKey 读回安装信息，没有安装记录时返回 false
        /// </summary>
        public static bool GetInstallInfo(RegisterInfo info)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(UninstallKey + info.RegKey))
            {
                // Without the uninstall entry, info is left untouched and the caller sees false.
                if (key == null)
                    return false;
                info.DisplayName = key.GetValue("DisplayName") as string;
                info.UninstallString = key.GetValue("UninstallString") as string;
                info.Publisher = key.GetValue("Publisher") as string;
                info.InstallLocation = key.GetValue("InstallLocation") as string;
                info.DisplayVersion = key.GetValue("DisplayVersion") as string;
                info.DisplayIcon = key.GetValue("DisplayIcon") as string;
                info.HelpLink = key.GetValue("HelpLink") as string;
                info.StartMenuLnkPath = key.GetValue("StartMenuLnkPath") as string;
                info.ExecuteFileName = key.GetValue("ExecuteFileName") as string;
                info.EstimatedSize = Convert.ToInt32(key.GetValue("EstimatedSize", 0));
                info.LstDeskTopLnkPath = ((key.GetValue("DeskTopLnkPath") as string[]) ?? new string[0]).ToList();
            }
            // The SOFTWARE key may be gone while the uninstall entry remains. Path and SerialNo
            // then become null, and the result is still true.
            using (var key = Registry.LocalMachine.OpenSubKey(SoftwareKey + info.RegKey))
            {
                info.Path = key?.GetValue("path") as string;
                info.SerialNo = key?.GetValue("SerialNo") as string;
            }
            return true;
        }

        public static void DeleteRegister(RegisterInfo info)
        {
            // With false, a missing key is skipped rather than thrown on. Calling this twice, or
            // after a partial install, does no harm.
            Registry.LocalMachine.DeleteSubKeyTree(UninstallKey + info.RegKey, false);
            Registry.LocalMachine.DeleteSubKeyTree(SoftwareKey + info.RegKey, false);
        }

        /// <summary>
        /// These value names must match the ones GetInstallInfo reads back, or the values are lost
        /// between install and uninstall.
        /// </summary>
        private static Dictionary<string, string> Values(RegisterInfo info)
        {
            return new Dictionary<string, string>
            {
                { "DisplayName", info.DisplayName },
                { "UninstallString", info.UninstallString },
                { "Publisher", info.Publisher },
                { "InstallLocation", info.InstallLocation },
                { "DisplayVersion", info.DisplayVersion },
                { "DisplayIcon", info.DisplayIcon },
                { "HelpLink", info.HelpLink },
                { "StartMenuLnkPath", info.StartMenuLnkPath },
                { "ExecuteFileName", info.ExecuteFileName }
            };
        }
    }
}
