// 替身：厂家框架 NewG3.Framework 的 ConfigHelper（原库不可得）：读程序配置文件 appSettings。
using System.Configuration;

namespace NewG3.Framework.Helper
{
    public static class ConfigHelper
    {
        /// <summary> appSettings 中的值，没有时为 null </summary>
        public static string GetAppSetting(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }
    }
}
