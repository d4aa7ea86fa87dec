using System.Configuration;

namespace LorlaDex.Entities.Utility
{
    /// <summary>
    /// 程序配置（exe 旁 .config 的 appSettings）按键读取
    /// </summary>
    public static class LorlaDexConfiguration
    {
        public static string Get(string key)
        {
            return ConfigurationManager.AppSettings[key] ?? "";
        }
    }
}
