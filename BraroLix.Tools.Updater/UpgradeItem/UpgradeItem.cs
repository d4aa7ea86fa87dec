using System.Collections.Generic;
using System.IO;
using NewG3.Framework.Helper;

namespace BraroLix.Tools.Updater.UpgradeItem
{
    /// <summary>
    /// 升级一个部件：安装包里没有它时跳过；目标目录不存在时整目录复制（新装）；
    /// 否则先把目标目录备份到 BackDir，再复制安装包里的文件（不覆盖配置与 IgnoreFiles）
    /// </summary>
    public abstract class UpgradeBase
    {
        protected readonly string m_sourceDir;
        protected readonly string m_targetDir;

        /// <summary>
        /// sourceDir is the part's folder in the extracted package; targetDir is its installed
        /// folder.
        /// </summary>
        protected UpgradeBase(string sourceDir, string targetDir)
        {
            m_sourceDir = sourceDir;
            m_targetDir = targetDir;
        }

        public string BackDir { get; set; }

        public List<string> IgnoreFiles { get; set; } = new List<string>();

        /// <summary>
        /// The default copy uses CopyDirWeb. Override this to change how files land in an existing
        /// install.
        /// </summary>
        protected virtual bool CopyFiles()
        {
            return CommHelper.CopyDirWeb(m_sourceDir, m_targetDir, IgnoreFiles);
        }

        /// <summary>
        /// name is the type name without "Upgrade", so UpgradeSmartFile gives "SmartFile" and the
        /// Down and Upload runs report the same name.
        /// </summary>
        public EnumErrorType Upgrade(out string msg)
        {
            msg = string.Empty;
            var name = GetType().Name.Replace("Upgrade", "");
            if (!Directory.Exists(m_sourceDir))
            {
                LogHelper.Info(string.Format("安装包中没有{0}，不升级", name));
                return EnumErrorType.Success;
            }
            // A first install copies everything with CopyAllDir. There is no backup, and
            // IgnoreFiles is not applied.
            if (!Directory.Exists(m_targetDir))
            {
                if (CommHelper.CopyAllDir(m_sourceDir, m_targetDir))
                    return EnumErrorType.Success;
                msg = string.Format("安装{0}失败，安装路径：{1}", name, m_targetDir);
                return EnumErrorType.SetupErr;
            }
            // The backup comes first. If it fails, the installed folder is left untouched.
            if (!CommHelper.CopyAllDir(m_targetDir, BackDir))
            {
                msg = string.Format("备份{0}失败，备份路径：{1}", name, BackDir);
                return EnumErrorType.BackAppFailed;
            }
            if (!CopyFiles())
            {
                msg = string.Format("升级{0}失败，安装路径：{1}", name, m_targetDir);
                return EnumErrorType.SetupErr;
            }
            return EnumErrorType.Success;
        }
    }

    public class UpgradeSmartWeb : UpgradeBase
    {
        public UpgradeSmartWeb(string sourceDir, string targetDir) : base(sourceDir, targetDir) { }
    }

    public class UpgradeSmartFile : UpgradeBase
    {
        public UpgradeSmartFile(string sourceDir, string targetDir) : base(sourceDir, targetDir) { }
    }

    public class UpgradeWebApi : UpgradeBase
    {
        public UpgradeWebApi(string sourceDir, string targetDir) : base(sourceDir, targetDir) { }
    }

    public class UpgradeSmartSdk : UpgradeBase
    {
        public UpgradeSmartSdk(string sourceDir, string targetDir) : base(sourceDir, targetDir) { }
    }

    /// <summary>
    /// 网管与 ValbeNex 是服务程序：与 JalviTix 一样按程序目录复制（不覆盖 .config，遵守 IgnoreFiles）
    /// </summary>
    public class UpgradeSmartWebMaster : UpgradeBase
    {
        public UpgradeSmartWebMaster(string sourceDir, string targetDir) : base(sourceDir, targetDir) { }

        protected override bool CopyFiles()
        {
            return CommHelper.CopyDir(m_sourceDir, m_targetDir, IgnoreFiles);
        }
    }
}
