/*
 * Reads two updater switches from the application's appSettings on each access, with no caching.
 */
using System;
using System.Configuration;

namespace BraroLix.Tools.Updater
{
    public static class Config
    {
        public static bool IsBackDB
        {
            get
            {
                // True only when the IsBakDB value, trimmed, is exactly "1"; a missing key gives
                // false.
                return GetAppConfig("IsBakDB")?.Trim() == "1";
            }
        }

        //是否需要更新数据库
        public static bool IsUpdateDB
        {
            get
            {
                // Updating is on by default: only a value that trims to "0" turns it off, and a
                // missing key gives true.
                return GetAppConfig("IsUpdateDB")?.Trim() != "0";
            }
        }

        private static string GetAppConfig(string appKey)
        {
            return ConfigurationManager.AppSettings[appKey];
        }
    }
}
