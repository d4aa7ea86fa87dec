using System.Collections.Generic;

namespace BraroLix.Tools.Updater
{
    /// <summary>
    /// 升级参数：update\args.txt（JSON，由盒子 UpdateServiceProxy 与网管 DownLorlaDexUpdateAdapter 写入）；
    /// IsBakDB、IsUpdateDB 取自升级程序自己的配置（Config）
    /// </summary>
    public class InputArgs
    {
        /// <summary>产品型号，临时目录以它命名</summary>
        public string ProductModel { get; set; }
        /// <summary>
        /// Used in the temp folder name and written as the new version to the database and
        /// config.xml.
        /// </summary>
        public string NewVersion { get; set; }
        /// <summary>
        /// If this is empty, the database script step cannot run.
        /// </summary>
        public string CurrentVersion { get; set; }
        /// <summary>安装包下载地址</summary>
        public string DownloadUrl { get; set; }
        /// <summary>
        /// Any value args.txt holds here is replaced by Config in Program.ReadArgs.
        /// </summary>
        public bool IsBakDB { get; set; }
        public bool IsUpdateDB { get; set; }
        public string ConnectString { get; set; }
        /// <summary>程序目录（升级程序在其 update 子目录下）</summary>
        public string AppDir { get; set; }
        /// <summary>不覆盖的文件</summary>
        public List<string> IgnoreFiles { get; set; } = new List<string>();
        /// <summary>要合并新配置项的配置文件</summary>
        public string ConfigFilePath { get; set; }
        /// <summary>SmartWeb 目录，其他 web 部件在它的同级目录</summary>
        public string WebDir { get; set; }
        public string UserNo { get; set; }
        public string UserName { get; set; }
    }

    /// <summary>
    /// 安装包的 VersionConfig.json
    /// </summary>
    public class PackageSetting
    {
        /// <summary>补丁包：只能打在同一基线版本上</summary>
        public bool IsPatch { get; set; }
        public string version { get; set; }
        /// <summary>
        /// Written to the database and to the result's version field.
        /// </summary>
        public string compileTime { get; set; }
        public string orderId { get; set; }
        public string customer { get; set; }
        public string summary { get; set; }
    }
}
