/*
 * Lazily loads the encrypted database connection string from Config/Settings.ini under the
 * application base directory, decrypts it and caches it in a static field so later reads skip the
 * file. An empty or missing setting is never cached, so every read retries the file.
 */
using NewG3.Framework.Helper;
using System;

namespace ValbeNex.Entities.AdoProvide
{
    /// <summary>
    /// <设置Settings.ini>里面连接字符串
    /// </summary>
    public class DbConfig
    {
        /// <summary>
        /// 主连接字符串
        /// </summary>
        private static string m_MainConnectionString = string.Empty;
        /// <summary>
        /// 主连接字符串
        /// </summary> 
        public static string MainConnectionString
        {
            get
            {
                if (string.IsNullOrEmpty(m_MainConnectionString))
                {
                    // The path must be set before Read so that the value comes from this file.
                    INIBaseHelper.INIFilePath(AppDomain.CurrentDomain.BaseDirectory + "Config/Settings.ini");
                    var str = INIBaseHelper.Read("Release", "DataConnectionString");
                    if (!string.IsNullOrEmpty(str))
                    {
                        // Only a non-empty setting is decrypted and stored; otherwise the getter
                        // returns an empty string.
                        m_MainConnectionString = DESEncrypt.Decrypt(str);
                    }
                }

                return m_MainConnectionString;
            }
        }

        /// <summary>
        /// 主连接字符串
        /// </summary>
        private static string m_DebugConnectionString = string.Empty;
        /// <summary>
        /// 主连接字符串
        /// </summary> 
        public static string DebugConnectionString
        {
            get
            {
                // Loaded and cached apart from MainConnectionString, in its own field.
                if (string.IsNullOrEmpty(m_DebugConnectionString))
                {
                    INIBaseHelper.INIFilePath(AppDomain.CurrentDomain.BaseDirectory + "Config/Settings.ini");
                    var str = INIBaseHelper.Read("Release", "DataConnectionString");
                    if (!string.IsNullOrEmpty(str))
                    {
                        m_DebugConnectionString = DESEncrypt.Decrypt(str);
                    }
                }

                return m_DebugConnectionString;
            }
        }

    }
}
