/*
 * Holds process-wide environment values and one shared INI settings object built from
 * Config/Settings.ini under the application base directory. The INIOperator constructor reads the
 * file once into a case-insensitive dictionary that ignores section headers, so a key found in two
 * sections keeps the value from the later line. Update rewrites the file on disk under a lock but
 * never touches Settingini, so values read through it stay as loaded until a new INIOperator is
 * created.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ValbeNex.Entities.Common
{
    /// <summary>
    /// 代理的运行环境：网管服务器 IP、本机 IP、设置文件 Config/Settings.ini
    /// </summary>
    public class EnvironmentInfo
    {
        /// <summary>
        /// Built once by the static initializer the first time EnvironmentInfo is used; if the file
        /// does not exist, Settingini is simply empty.
        /// </summary>
        private static readonly INIOperator m_iniOperator = new INIOperator(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "Settings.ini"));

        /// <summary> 网管服务器 IP </summary>
        public static string JalviTixIP { get; set; }

        /// <summary> 本机 IP </summary>
        public static string LocalIP { get; set; }

        /// <summary> 设置文件 </summary>
        public static INIOperator iNIOperator
        {
            get { return m_iniOperator; }
        }
    }

    /// <summary>
    /// INI 设置文件：Settingini 是各节全部键值（键名不分节），Update 改写文件中某节的键
    /// </summary>
    public class INIOperator
    {
        private readonly object m_lock = new object();

        private readonly string m_filePath;

        public INIOperator(string filePath)
        {
            m_filePath = filePath;
            Settingini = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (File.Exists(filePath))
            {
                foreach (string line in File.ReadAllLines(filePath).Select(l => l.Trim()))
                {
                    // Lines are trimmed first, so indented headers and comments are skipped too;
                    // "Port = 8080" splits at its first '=' into key "Port" and value "8080", and
                    // any further '=' stays in the value.
                    if (!line.StartsWith("[") && !line.StartsWith(";") && line.Contains("="))
                    {
                        Settingini[line.Substring(0, line.IndexOf('=')).Trim()] = line.Substring(line.IndexOf('=') + 1).Trim();
                    }
                }
            }
        }

        public Dictionary<string, string> Settingini { get; private set; }

        /// <summary> 写 [section] 下的 key：已有则改，否则加在该节末尾（没有该节则新建） </summary>
        public void Update(string section, string key, string value)
        {
            lock (m_lock)
            {
                List<string> lines = File.Exists(m_filePath) ? File.ReadAllLines(m_filePath).ToList() : new List<string>();
                // The header match ignores surrounding whitespace and letter case, and the first
                // matching header wins.
                int start = lines.FindIndex(l => string.Equals(l.Trim(), "[" + section + "]", StringComparison.OrdinalIgnoreCase));
                if (start < 0)
                {
                    lines.Add("[" + section + "]");
                    start = lines.Count - 1;
                }
                // The section's body is every line strictly between start and end, where end is
                // the next header or the end of the file; for ["[A]","x=1","[B]"] and section A,
                // start is 0, end is 2 and only "x=1" is searched.
                int end = lines.FindIndex(start + 1, l => l.Trim().StartsWith("["));
                end = end < 0 ? lines.Count : end;
                // The count end - start - 1 is zero for a new or empty section, so nothing matches
                // and the key is inserted.
                int at = lines.FindIndex(start + 1, end - start - 1, l => l.Contains("=")
                    && string.Equals(l.Substring(0, l.IndexOf('=')).Trim(), key, StringComparison.OrdinalIgnoreCase));
                if (at >= 0)
                {
                    // The whole line is replaced, so the old spacing and key casing are lost.
                    lines[at] = key + "=" + value;
                }
                else
                {
                    // Inserting at end places the key just before the next header, i.e. as the
                    // last line of its own section.
                    lines.Insert(end, key + "=" + value);
                }
                // Creates the Config folder if it is missing, so the write cannot fail for lack of
                // it.
                Directory.CreateDirectory(Path.GetDirectoryName(m_filePath));
                File.WriteAllLines(m_filePath, lines);
            }
        }
    }
}
