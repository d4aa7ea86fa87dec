// 替身：厂家框架 NewG3.Framework 的 INIBaseHelper（原库不可得，原库调用 Windows 的 GetPrivateProfileString）：
// 先指定 INI 文件，再按节、键读值。
using System;
using System.IO;

namespace NewG3.Framework.Helper
{
    public static class INIBaseHelper
    {
        private static string m_filePath;

        /// <summary> 指定要读的 INI 文件 </summary>
        public static void INIFilePath(string path)
        {
            m_filePath = path;
        }

        /// <summary> 读 [section] 下 key 的值，没有时为空串 </summary>
        public static string Read(string section, string key)
        {
            if (string.IsNullOrEmpty(m_filePath) || !File.Exists(m_filePath))
            {
                return string.Empty;
            }
            string current = null;
            foreach (string raw in File.ReadAllLines(m_filePath))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2).Trim();
                }
                else if (string.Equals(current, section, StringComparison.OrdinalIgnoreCase) && line.Contains("=")
                    && string.Equals(line.Substring(0, line.IndexOf('=')).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    return line.Substring(line.IndexOf('=') + 1).Trim();
                }
            }
            return string.Empty;
        }
    }
}
