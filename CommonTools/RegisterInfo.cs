/*
 * Plain data holders for an installer: the values kept in an uninstall registry entry, shortcut
 * descriptions, the application kind and the named installation steps. None of them carries
 * behaviour; callers fill and read the properties.
 */
using System.Collections.Generic;

namespace CommonTools
{
    /// <summary>
    /// 安装信息：安装时写入注册表，卸载时读回
    /// </summary>
    public class RegisterInfo
    {
        public string RegKey { get; set; }
        public string Path { get; set; }
        public string SerialNo { get; set; }
        public string DisplayName { get; set; }
        public string UninstallString { get; set; }
        public string Publisher { get; set; }
        public string InstallLocation { get; set; }
        public string DisplayVersion { get; set; }
        public string DisplayIcon { get; set; }
        public string HelpLink { get; set; }
        public int EstimatedSize { get; set; }
        /// <summary>
        /// Starts as an empty list rather than null, so callers can append desktop shortcut paths
        /// at once and readers need no null check unless someone assigns null.
        /// </summary>
        public List<string> LstDeskTopLnkPath { get; set; } = new List<string>();
        public string StartMenuLnkPath { get; set; }
        public string ExecuteFileName { get; set; }
    }

    public class ShortCutInfo
    {
        public string ShortCutName { get; set; }
        public string DisplayName { get; set; }
        /// <summary>D 桌面 M 开始菜单</summary>
        public string Type { get; set; }
        public string ExecuteFile { get; set; }
    }

    public enum enumAppType
    {
        LorlaDex
    }

    /// <summary>
    /// Members take implicit values 0 to 7 in declared order, so inserting one renumbers every
    /// later step.
    /// </summary>
    public enum enumInstallStep
    {
        CopyServiceFile,
        CopyMySql,
        CopyUninstallFile,
        UnCompressMySql,
        DeleteMySqlCompression,
        InstallMySql,
        CreateDesktopLnk,
        UpdateRegister
    }
}
