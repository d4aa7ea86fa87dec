using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MySql.Data.MySqlClient;
using NewG3.Framework.Helper;

namespace BraroLix.Tools.Updater
{
    /// <summary>
    /// 命令行与数据库升级：备份（mysqldump）、按版本执行脚本、比对结果
    /// </summary>
    public class DBUpdate
    {
        /// <summary>
        /// 在 dir 目录下执行一条命令（Windows 为 cmd /c，其他系统交给 /bin/sh），退出码为 0 时返回 true
        /// </summary>
        public static bool StartCmd(string dir, string cmd)
        {
            var windows = Environment.OSVersion.Platform == PlatformID.Win32NT;
            // On Windows the command goes to cmd /c. Elsewhere sh -s reads it from standard input.
            var psi = new ProcessStartInfo(windows ? "cmd.exe" : "/bin/sh", windows ? "/c " + cmd : "-s")
            {
                UseShellExecute = false,
                RedirectStandardInput = !windows,
                CreateNoWindow = true,
                WorkingDirectory = dir
            };
            return Run(psi, cmd, windows ? null : cmd);
        }

        /// <summary>
        /// 启动 psi 并等它退出，退出码为 0 时返回 true；shown 为日志里的命令，input 不为空时写进标准输入
        /// </summary>
        private static bool Run(ProcessStartInfo psi, string shown, string input = null)
        {
            try
            {
                using (var p = Process.Start(psi))
                {
                    if (input != null)
                    {
                        p.StandardInput.WriteLine(input);
                        // Closing standard input gives sh end of input, so it exits after the
                        // command.
                        p.StandardInput.Close();
                    }
                    // There is no timeout, so a command that never exits blocks here.
                    p.WaitForExit();
                    LogHelper.Info(string.Format("执行命令：{0}，退出码：{1}", shown, p.ExitCode));
                    return p.ExitCode == 0;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Exception("执行命令失败：" + shown, ex);
                return false;
            }
        }

        /// <summary>
        /// 用 mysqldump 把连接串所指的库备份到 file
        /// </summary>
        public static bool Backup(string connectString, string file)
        {
            var setting = new DataSetting();
            setting.Init(connectString);
            //不经命令行解释器，参数逐个传给 mysqldump；密码经环境变量 MYSQL_PWD 传递，不出现在命令行上
            var psi = new ProcessStartInfo("mysqldump", string.Format("-h\"{0}\" -P\"{1}\" -u\"{2}\" -r\"{4}\" \"{3}\"",
                setting.DataSource, setting.Port, setting.User, setting.InitialCatalog, file))
            {
                UseShellExecute = false,
                CreateNoWindow = true
            };
            psi.EnvironmentVariables["MYSQL_PWD"] = setting.Password;
            // Success requires both exit code 0 and an existing output file.
            return Run(psi, "mysqldump " + psi.Arguments) && File.Exists(file);
        }

        /// <summary>
        /// 执行 dir 下文件名中版本号高于当前版本的 .sql 脚本（如 V2.1.0.sql），按版本从低到高
        /// </summary>
        public static bool ExecSqlScript(string currentVersion, string dir, string connectString)
        {
            try
            {
                var current = ParseVersion(currentVersion);
                // Subdirectories are searched, and only files whose names contain a version above
                // the current one are kept. For current 2.1.0 with V2.0.5, V2.1.1 and V2.2.0, the
                // scripts 2.1.1 and 2.2.0 run in that order. Files with the same version run in
                // path order.
                var scripts = Directory.GetFiles(dir, "*.sql", SearchOption.AllDirectories)
                    .Select(x => new { File = x, Version = ParseVersion(Path.GetFileNameWithoutExtension(x)) })
                    .Where(x => x.Version != null && x.Version > current)
                    .OrderBy(x => x.Version).ThenBy(x => x.File).ToList();
                foreach (var script in scripts)
                {
                    LogHelper.Info("执行数据库脚本：" + script.File);
                    // The first failing script stops the run. Scripts already executed are not
                    // rolled back.
                    if (!ExecuteSqlFile(connectString, script.File))
                        return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Exception("执行数据库脚本失败", ex);
                return false;
            }
        }

        /// <summary>
        /// 比对升级结果：dir（安装包的 DbInitScript）中各脚本建的表在库中都存在；安装包没有 DbInitScript 时不比对
        /// </summary>
        public static bool CheckUpdateResult(string dir, string connectString)
        {
            if (!Directory.Exists(dir))
                return true;
            try
            {
                var setting = new DataSetting();
                setting.Init(connectString);
                var sql = "select count(1) from information_schema.TABLES where TABLE_SCHEMA=@db and TABLE_NAME=@table";
                // Only the top level of dir is scanned. Every CREATE TABLE name found must exist
                // in the target schema.
                foreach (var file in Directory.GetFiles(dir, "*.sql"))
                {
                    foreach (Match m in Regex.Matches(File.ReadAllText(file), @"CREATE\s+TABLE\s+(?:IF\s+NOT\s+EXISTS\s+)?`?(\w+)`?", RegexOptions.IgnoreCase))
                    {
                        var count = MySqlHelper.ExecuteScalar(connectString, sql,
                            new MySqlParameter("@db", setting.InitialCatalog), new MySqlParameter("@table", m.Groups[1].Value));
                        if (Convert.ToInt32(count) == 0)
                        {
                            LogHelper.Info("升级后的数据库缺少表：" + m.Groups[1].Value);
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Exception("比对数据库升级结果失败", ex);
                return false;
            }
        }

        /// <summary>
        /// 执行一个 sql 文件（MySqlScript，支持 DELIMITER）
        /// </summary>
        public static bool ExecuteSqlFile(string connectString, string file)
        {
            if (!File.Exists(file))
            {
                LogHelper.Info("脚本文件不存在：" + file);
                return false;
            }
            try
            {
                // Each file gets its own connection. MySqlScript splits the text into statements
                // and honours DELIMITER.
                using (var conn = new MySqlConnection(connectString))
                {
                    conn.Open();
                    new MySqlScript(conn, File.ReadAllText(file)).Execute();
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Exception("执行脚本失败：" + file, ex);
                return false;
            }
        }

        private static Version ParseVersion(string text)
        {
            // The first run of 2 to 4 dot-separated numbers is used, so "V2.1.0_fix" gives 2.1.0
            // and "12" gives null. A component above int.MaxValue makes the Version constructor
            // throw.
            var match = Regex.Match(text ?? string.Empty, @"\d+(\.\d+){1,3}");
            return match.Success ? new Version(match.Value) : null;
        }
    }
}
