/*
 * Installs, checks and removes a local MySQL server on Windows, and brings the lorladex database
 * up to a given version by running SQL scripts. InstallMysql registers and starts the service
 * through CommandLineHelper and polls CheckMySqlRunningNew until the service runs. It then grants
 * the configured account access through the mysql client, waits until a connection opens, and
 * hands off to CreateDataBase, which creates lorladex, loads the first script and rewrites the
 * shared _conn string. ExecuteOtherScript and CheckInstallSuccess later use that _conn to read the
 * version in sys_boxinformation and run each upgrade script through ExecuteSqlFile. The status and
 * path helpers scan the registry services hive and act on the first service whose lower-cased
 * ImagePath contains bin\mysqld.
 */
using Microsoft.Win32;
using MySql.Data.MySqlClient;
using System;
using System.Text;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.ServiceProcess;

namespace CommonTools
{
    /// <summary>
    /// mysql帮助类 20160902
    /// </summary>
    public class MySqlHelper
    {
        /// <summary>
        /// The account name and password are built into _conn and into the grant statements that
        /// InstallMysql sends. The account created at install therefore matches the one every
        /// connection string logs in with.
        /// </summary>
        private static string _userName = "dbuser";
        private static string _password = "<PASSWORD>";
        // 数据库连接字符串
        private static string _conn = "Data Source=127.0.0.1;User ID=" + _userName + ";Initial Catalog=lorladex;port=10080;Password=" + _password + ";Charset=utf8;Connection Timeout=600;";
        /// <summary>
        /// 安装Mysql
        /// </summary>
        /// <param name="installPath">安装路径</param>
        /// <param name="scriptPath">脚本路径</param>
        public static void InstallMysql(string installPath, string scriptPath,int count)
        {
            // 拼接bin路径
            var path = $"{installPath}\\bin";

            // 安装并启动服务
            CommandLineHelper.ExecuteExeFileOnCommandLine(path, $"mysqld -install mysql --defaults-file=\"{installPath}\\my.ini\"");
            // The service is registered with the my.ini from the install folder, and commands run
            // with the bin folder as their working location, where mysqld and mysql live.
            CommandLineHelper.ExecuteExeFileOnCommandLine(path, "net start mysql");


            // After a fixed 10-second wait, this makes up to 60 polls about one second apart, and
            // each failed poll sends net start again. The loop stops early once
            // CheckMySqlRunningNew reports a running service. If the service never starts,
            // installation still goes on, after roughly 70 seconds plus command time.
            System.Threading.Thread.Sleep(10000);
            int time = 60;
            do
            {
                if (CheckMySqlRunningNew())
                {
                    break;
                }
                //重启一次mysql
                CommandLineHelper.ExecuteExeFileOnCommandLine(path, "net start mysql");
                System.Threading.Thread.Sleep(1000);
                time--;
            } while (time > 0);
            //设置用户权限及远程登录权限
            var lstCmd = new List<string>();
            // The list goes to CommandLineHelper as one batch. The first entry starts the mysql
            // client as root on port 10080, and the later entries are the statements and exit
            // meant for that client.
            lstCmd.Add("mysql -uroot -P10080");
            // There are two grants: '%' covers logins from other hosts, and the second covers TCP
            // logins that arrive as 127.0.0.1.
            lstCmd.Add($"grant all privileges on *.* to '{_userName}'@'%' identified by '{_password}';");
            lstCmd.Add($"grant all privileges on *.* to '{_userName}'@127.0.0.1 identified by '{_password}';");
            lstCmd.Add("flush privileges;");
            lstCmd.Add("exit;");
            CommandLineHelper.ExecuteExeFileOnCommandLine(path, lstCmd);

            // The second connection string targets information_schema, because lorladex does not
            // exist yet at this point.
            System.Threading.Thread.Sleep(1000);
            //不带数据库的连接字符串
            var conn = "Data Source=127.0.0.1;User ID=" + _userName + ";Initial Catalog=information_schema;port=10080;Password=" + _password + ";Charset=utf8;";

            // This makes up to 10 attempts, one second apart, to open a connection as the granted
            // account. Each failed attempt sends net start and repeats the grants. After a
            // successful open, the next pass sees the Open state and breaks. The connection only
            // proves that the server accepts the account, and it is closed before CreateDataBase
            // opens its own.
            time = 10;
            MySqlConnection connection = new MySqlConnection(conn);
            do
            {
                if (connection.State == ConnectionState.Open)
                {
                    break;
                }
                try
                {
                    connection.Open();
                }
                catch (Exception)
                {
                    lstCmd.Clear();
                    lstCmd.Add("net start mysql");
                    lstCmd.Add("mysql -uroot -P10080");
                    lstCmd.Add($"grant all privileges on *.* to '{_userName}'@'%' identified by '{_password}';");
                    lstCmd.Add($"grant all privileges on *.* to '{_userName}'@127.0.0.1 identified by '{_password}';");
                    lstCmd.Add("flush privileges;");
                    lstCmd.Add("exit;");
                    CommandLineHelper.ExecuteExeFileOnCommandLine(path, lstCmd);
                }
                System.Threading.Thread.Sleep(1000);
                time--;
            } while (time > 0);
            connection.Close();

            // The bin folder is passed as filePath, so the mysql client that loads the first
            // script runs from there.
            CreateDataBase(new Dictionary<string, string>()
                {
                    {"server", "127.0.0.1"},
                    {"user", _userName},
                    {"database", "information_schema"},
                    {"port", "10080"},
                    {"password",_password}
                }, path, scriptPath, count);


        }
        /// <summary>
        /// 创建数据库（mysql必须用数据库连接方式创建数据库）
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="filePath"></param>
        /// <param name="scriptPath"></param>
        public static void CreateDataBase(Dictionary<string, string> conn, string filePath, string scriptPath,int count)
        {
            // The connection uses information_schema so that it can log in before lorladex exists.
            var connStr = string.Format("Data Source={0};User ID={1};Initial Catalog=information_schema;Port={2};Password={3};Charset=utf8;", conn["server"], conn["user"], conn["port"], conn["password"]);
            // 之后的脚本（ExecuteOtherScript）在同一个数据库服务上执行
            _conn = string.Format("Data Source={0};User ID={1};Initial Catalog=lorladex;Port={2};Password={3};Charset=utf8;Connection Timeout=600;", conn["server"], conn["user"], conn["port"], conn["password"]);
            // There are up to 10 tries, one second apart. ExecuteNonQuery returns the number of
            // rows affected, which is 1 after CREATE DATABASE succeeds and stays 0 when the
            // statement throws.
            int retries = 10;
            do
            {
                int created = 0;
                try
                {
                    // A MySqlException, such as a server that is not ready or a database that
                    // already exists, is swallowed. In that case created stays 0 and the loop
                    // tries again.
                    created = MySql.Data.MySqlClient.MySqlHelper.ExecuteNonQuery(connStr, "CREATE DATABASE lorladex DEFAULT CHARACTER SET utf8 COLLATE utf8_general_ci");
                }
                catch (MySqlException)
                {
                    //服务尚未就绪或库已存在（如卸载时保留了 MySQL）时不中断安装，稍后重试
                }
                // The script is loaded only when the database was created in this call. It is fed
                // through input redirection to the mysql client against lorladex, and then the
                // loop ends. If lorladex already existed, all 10 tries fail and no script is
                // loaded.
                if (created > 0)
                {
                    var cmds = new List<string>()
                    {
                        $"mysql -h{conn["server"]} -u{conn["user"]} -P{conn["port"]} -p{conn["password"]} lorladex < \"{scriptPath}\""
                    };
                    CommandLineHelper.ExecuteExeFileOnCommandLine(filePath, cmds);
                    break;
                }
                System.Threading.Thread.Sleep(1000);
                retries--;
            } while (retries > 0);
            // This sleep runs whatever the outcome, for count × 3 seconds. For example, a count of
            // 5 gives 15 seconds, and a count of 0 gives no wait.
            System.Threading.Thread.Sleep(count * 3 *1000);
        }
        /// <summary>
        /// This relies on _conn pointing at the target server, as set by CreateDataBase or by its
        /// initial value. Nothing happens unless the table-count query returns a value that parses
        /// as an integer.
        /// </summary>
        public static void ExecuteOtherScript(List<string> lstScripts, string version)
        {
            int tableCount = 0;
            // The query checks information_schema for the table, so it succeeds even when
            // sys_boxinformation is missing and returns 0 in that case.
            var tableSql = "select count(*) from information_schema.`TABLES` where TABLE_SCHEMA='lorladex' and TABLE_NAME='sys_boxinformation'";
            object flag = MySql.Data.MySqlClient.MySqlHelper.ExecuteScalar(_conn, tableSql);
            if (flag != null && int.TryParse(flag.ToString(), out tableCount))
            {
                //数据可用
                if (tableCount > 0)
                {
                    var sqlVersion = "select * from sys_boxinformation";
                    // All rows are read, and the version comes from the last row's systemver. An
                    // empty table keeps "V1.0.0". For example, a row holding "V2.1.0" with version
                    // "V2.1.0" returns at once and skips CheckInstallSuccess.
                    DataTable dt = MySql.Data.MySqlClient.MySqlHelper.ExecuteDataset(_conn, sqlVersion).Tables[0];
                    string tempVersion = "V1.0.0";
                    foreach (DataRow dr in dt.Rows)
                    {
                        //表示 已经不是空的
                        tempVersion = dr["systemver"].ToString();
                    }
                    //版本一致
                    if (tempVersion == version)
                        return;
                    // Scripts run in list order, each on its own connection. An exception from a
                    // script leaves this method before the version stamp and before
                    // CheckInstallSuccess.
                    for (int i = 0; i < lstScripts.Count; i++)
                    {
                        ExecuteSqlFile(_conn, lstScripts[i]);
                        System.Threading.Thread.Sleep(1000);
                    }
                    //执行完所有脚本
                    {
                        // The parameterised update writes the same version into both columns on
                        // every row, which is what the next comparison reads back.
                        var strSql = "update sys_boxinformation set systemver=@version,databasever=@version;";
                        MySql.Data.MySqlClient.MySqlHelper.ExecuteNonQuery(_conn, strSql, new MySqlParameter("@version", version));
                    }
                }
                // This is reached after the scripts have run, or when the table count was 0. In
                // the second case, the select inside CheckInstallSuccess fails on the missing
                // table and its catch branch runs the scripts.
                CheckInstallSuccess(lstScripts, version);

            }
        }


        /// <summary>
        /// This makes up to 10 rounds. Each round re-reads systemver from the last row and stops
        /// once it equals version. Otherwise it reruns every script and stamps the version again,
        /// so a run whose stamp took effect ends on the next round.
        /// </summary>
        private static void CheckInstallSuccess(List<string> lstScripts, string version)
        {
            try
            {
                for (int k = 0; k < 10; k++)
                {
                    //表示已经连接上了数据库
                    var sqlVersion = "select * from sys_boxinformation";
                    // An exception here or in any script, including a missing sys_boxinformation
                    // table, abandons the remaining rounds and jumps to the catch branch.
                    DataTable dt = MySql.Data.MySqlClient.MySqlHelper.ExecuteDataset(_conn, sqlVersion).Tables[0];
                    string tempVersion = "V1.0.0";
                    foreach (DataRow dr in dt.Rows)
                    {
                        //表示 已经不是空的
                        tempVersion = dr["systemver"].ToString();
                    }
                    //版本一致
                    if (tempVersion == version)
                        break;
                    for (int i = 0; i < lstScripts.Count; i++)
                    {
                        ExecuteSqlFile(_conn, lstScripts[i]);
                        System.Threading.Thread.Sleep(1000);
                    }
                    //执行完所有脚本
                    {
                        var strSql = "update sys_boxinformation set systemver=@version,databasever=@version;";
                        MySql.Data.MySqlClient.MySqlHelper.ExecuteNonQuery(_conn, strSql, new MySqlParameter("@version", version));
                    }
                }
            }
            catch (Exception ex)
            {
                // The catch branch makes one more full pass over the scripts and stamps the
                // version. It has no handler of its own, so a second failure reaches the caller.
                for (int i = 0; i < lstScripts.Count; i++)
                {
                    ExecuteSqlFile(_conn, lstScripts[i]);
                    System.Threading.Thread.Sleep(1000);
                }
                //执行完所有脚本
                {
                    var strSql = "update sys_boxinformation set systemver=@version,databasever=@version;";
                    MySql.Data.MySqlClient.MySqlHelper.ExecuteNonQuery(_conn, strSql, new MySqlParameter("@version", version));
                }
            }
        }

        /// <summary>
        /// 卸载Mysql
        /// </summary>
        /// <param name="installPath">安装路径</param>
        public static void UnInstallMysql(string installPath)
        {
            // Removal is repeated four times, and no command result is checked between passes.
            for (int i = 0; i < 4; i++)
            {
                RemoveMysql(installPath);
            }
            //检查是否有残留的mysql进程
            Process[] processes = Process.GetProcesses();
            // Only the first process whose name contains "mysqld" is killed. The method then
            // returns after one second, so any later matching processes are left running.
            if (processes.Length != 0)
            {
                foreach (var item in processes)
                {
                    if (item.ProcessName.Contains("mysqld"))
                    {
                        //删除进程
                        item.Kill();
                        System.Threading.Thread.Sleep(1000);
                        return;
                    }
                }
            }
            return;

        }
        private static void RemoveMysql(string installPath)
        {
            // The service is stopped, removed through mysqld and then deleted through sc. The
            // commands run from the bin folder, and their results are not inspected here.
            var lstCmd = new List<string>();
            lstCmd.Add("net stop mysql");
            lstCmd.Add("mysqld remove");
            lstCmd.Add("sc delete mysql");
            CommandLineHelper.ExecuteExeFileOnCommandLine($"{installPath}\\bin", lstCmd);
        }
        /// <summary>
        /// 合并多个脚本
        /// </summary>
        /// <param name="folderPath"></param>
        public static void SplitJointScript(string folderPath, string version)
        {
            // If the folder is missing, the method returns without writing total.sql.
            var direInfo = new DirectoryInfo(folderPath);
            if (!direInfo.Exists)
                return;
            // Only files whose extension equals ".sql" exactly are taken, and they are sorted by
            // name as strings. For example, "001_a.sql" comes before "002_b.sql", but "10.sql"
            // sorts before "2.sql", so numbered names need padding.
            var fileInfos = direInfo.GetFiles().Where(x => x.Extension.Equals(".sql"))
                .OrderBy(x => x.Name).ToArray();
            var strbuilder = new StringBuilder();
            foreach (var item in fileInfos)
            {
                // Each file's full text is followed by two blank-line separators, so a statement
                // that lacks a final newline does not run into the next file.
                strbuilder.Append(item.OpenText().ReadToEnd()).Append(Environment.NewLine).Append(Environment.NewLine);
            }
            // The version is put directly into the SQL text, so it ends up as a quoted literal in
            // the final statement.
            strbuilder.Append($"update sys_boxinformation set systemver='{version}',databasever='{version}';")
                    .Append(Environment.NewLine).Append(Environment.NewLine);
            // The merged text is written as total.sql inside the same folder, replacing any
            // existing file of that name.
            File.WriteAllText(folderPath + "\\total.sql", strbuilder.ToString());
        }

        /// <summary>
        /// 执行sql脚本
        /// </summary>
        /// <param name="connStr"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static bool ExecuteSqlFile(string connStr, string filePath)
        {
            // Each call opens its own connection. MySqlScript splits the file text into statements
            // at the delimiter and runs them in order. The method returns true on success, and
            // every exception is rethrown to the caller after the connection is closed.
            var conn = new MySqlConnection(connStr);
            try
            {
                conn.Open();
                var file = new FileInfo(filePath);
                var data = file.OpenText().ReadToEnd();
                var ms = new MySqlScript(conn)
                {
                    Query = data
                };
                ms.Execute();
                conn.Close();
                return true;
            }
            catch (Exception ex)
            {
                conn.Close();
                throw ex;
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// 测试Mysql连接字符串
        /// </summary>
        /// <param name="connStr">连接字符</param>
        /// <returns>true成功 false失败</returns>
        public static bool TestConn(string connStr)
        {
            // Because the constructor sits inside the try, a malformed connection string also
            // yields false. The null-conditional Close covers the case where construction failed.
            MySqlConnection conn = null;
            try
            {
                conn = new MySqlConnection(connStr);
                conn.Open();

                // 新建测试命令
                MySqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "select 1";
                // Running "select 1" checks that the server accepts a statement, not only that the
                // login succeeds.
                cmd.ExecuteNonQuery();

                // 关闭数据库连接，默认会自动释放数据库连接依赖的底 //层协议相关资源
                conn.Close();

                // 没有抛出异常，返回成功
                return true;
            }
            catch (Exception)
            {
                conn?.Close();
                return false;
            }
        }
        /// <summary>
        /// 测试连接抛出异常
        /// </summary>
        /// <param name="connStr"></param>
        /// <returns></returns>
        public static bool TestConnException(string connStr)
        {
            // This behaves like TestConn, except that a failure is rethrown instead of being
            // turned into false, so callers can show the server's error.
            MySqlConnection conn = null;
            try
            {
                conn = new MySqlConnection(connStr);
                conn.Open();

                // 新建测试命令
                MySqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "select 1";
                cmd.ExecuteNonQuery();

                // 关闭数据库连接，默认会自动释放数据库连接依赖的底 //层协议相关资源
                conn.Close();

                // 没有抛出异常，返回成功
                return true;
            }
            catch (Exception ex)
            {
                conn?.Close();
                throw ex;
            }
        }
        /// <summary>
        /// 通过注册表检查mysql是否已经安装
        /// </summary>
        /// <returns></returns>
        public static bool CheckMySqlInstalledByService()
        {
            // Any registry error, such as a missing key or denied access, is swallowed and returns
            // false. A true result only means that some service's ImagePath points at a bin\mysqld
            // executable.
            var installed = false;
            try
            {
                var path = @"SYSTEM\CurrentControlSet\services";
                RegistryKey root = Registry.LocalMachine.OpenSubKey(path);
                foreach (string subKey in root.GetSubKeyNames())
                {
                    RegistryKey item = Registry.LocalMachine.OpenSubKey(path + "\\" + subKey);
                    object ImagePath = item.GetValue("ImagePath");
                    string mySqlPath = string.Empty;
                    if (ImagePath != null)
                    {
                        mySqlPath = ImagePath.ToString();
                        if (mySqlPath.ToLower().Contains(@"bin\mysqld") || mySqlPath.ToLower().Contains(@"bin\mysqld.exe "))
                        {
                            installed = true;
                            break;
                        }
                    }
                }
                root.Close();
            }
            catch (Exception e)
            {

            }

            return installed;
        }
        /// <summary>
        /// This returns the folder above bin. For ImagePath "\"C:\mysql\bin\mysqld\" …", the
        /// lower-cased index of bin\mysqld is 10. Substring(0, 9) gives "\"C:\mysql", and trimming
        /// the quotes leaves C:\mysql. It returns an empty string when there is no match or on any
        /// error.
        /// </summary>
        public static string GetMySqlInstallPath()
        {
            try
            {
                string serviceKeyPath = @"SYSTEM\CurrentControlSet\services";
                RegistryKey servicesKey = Registry.LocalMachine.OpenSubKey(serviceKeyPath);
                foreach (string itemKeyName in servicesKey.GetSubKeyNames())
                {
                    RegistryKey currentService = Registry.LocalMachine.OpenSubKey(serviceKeyPath + "\\" + itemKeyName);
                    object ImagePath = currentService.GetValue("ImagePath");
                    string mySqlPath = string.Empty;
                    if (ImagePath != null)
                    {
                        mySqlPath = ImagePath.ToString();
                        if (mySqlPath.ToLower().Contains(@"bin\mysqld") || mySqlPath.ToLower().Contains(@"bin\mysqld.exe "))
                        {
                            int index = mySqlPath.ToLower().IndexOf(@"bin\mysqld");
                            return mySqlPath.Substring(0, index - 1).Trim(new char[] { '"' }); ;
                        }
                    }
                }
                servicesKey.Close();
            }
            catch (Exception e)
            {

            }
            return "";
        }
        /// <summary>
        /// 获取mysql名称
        /// </summary>
        /// <returns></returns>
        public static string getMySqlServiceName()
        {
            // This returns the DisplayName value of the first matching service, not its registry
            // key name. It returns an empty string when the value is absent, no service matches,
            // or the registry read fails.
            try
            {
                string serviceKeyPath = @"SYSTEM\CurrentControlSet\services";
                RegistryKey servicesKey = Registry.LocalMachine.OpenSubKey(serviceKeyPath);
                foreach (string itemKeyName in servicesKey.GetSubKeyNames())
                {
                    RegistryKey currentService = Registry.LocalMachine.OpenSubKey(serviceKeyPath + "\\" + itemKeyName);
                    object ImagePath = currentService.GetValue("ImagePath");
                    string mySqlPath = string.Empty;
                    if (ImagePath != null)
                    {
                        mySqlPath = ImagePath.ToString();
                        if (mySqlPath.ToLower().Contains(@"bin\mysqld") || mySqlPath.ToLower().Contains(@"bin\mysqld.exe "))
                        {
                            //mysql
                            object serviceName = currentService.GetValue("DisplayName");
                            if (serviceName == null)
                                return string.Empty;
                            else
                            {
                                return serviceName.ToString();
                            }
                        }
                    }
                }
                return string.Empty;
            }
            catch (Exception e)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The service name is read once. Each poll enumerates all services and compares
        /// ServiceName with that display name, so a match needs the two to be equal.
        /// </summary>
        public static bool MySqlServiceStartedStatus()
        {
            var flag = false;
            var serviceName = getMySqlServiceName();
            int count = 0;
            LogHelper.Info($"开始检测服务{serviceName}状态");

            // Counts 0 through 150 give up to 151 polls, 2 seconds apart, which is about 302
            // seconds. A poll that finds Running still sleeps and logs once before the loop exits.
            while (!flag && count <= 150)
            {
                ServiceController[] services = ServiceController.GetServices();
                for (int i = 0; i < services.Count(); i++)
                {
                    if (services[i].ServiceName == serviceName)
                    {
                        if (services[i].Status == ServiceControllerStatus.Running)
                        {
                            flag = true;
                        }
                    }
                }
                System.Threading.Thread.Sleep(2000);
                count++;
                LogHelper.Info($"状态：{flag},计数{count}");

            }

            return flag;

        }

        /// <summary>
        /// Here seconds counts polls, not seconds. With 2-second sleeps, a value of 30 allows up to
        /// 31 checks over about 62 seconds. The method returns as soon as the service is seen
        /// running.
        /// </summary>
        public static bool MySqlServiceStartedStatusNew(int seconds)
        {

            int count = 0;
            var serviceName = getMySqlServiceName();
            LogHelper.Info($"开始检测服务{serviceName}状态");
            while (count <= seconds)
            {
                ServiceController[] services = ServiceController.GetServices();
                for (int i = 0; i < services.Count(); i++)
                {
                    if (services[i].ServiceName == serviceName)
                    {
                        if (services[i].Status == ServiceControllerStatus.Running)
                        {
                            return true;
                        }
                    }
                }
                System.Threading.Thread.Sleep(2000);
                count++;
                // The service name is looked up again each round, so a service registered while
                // waiting is picked up.
                serviceName = getMySqlServiceName();
                LogHelper.Info($"状态：{false},计数{count}");
            }
            return false;
        }
        /// <summary> 
        /// 检查mysql是否运行中
        /// </summary>
        public static bool CheckMySqlRunning()
        {
            // Only the first matching service key is examined. As written, the result becomes true
            // once that key has a bin\mysqld ImagePath and a DisplayName. The status loop can only
            // set true again, so the service's state does not change the result.
            var installed = false;

            try
            {
                var path = @"SYSTEM\CurrentControlSet\services";
                RegistryKey root = Registry.LocalMachine.OpenSubKey(path);
                foreach (string subKey in root.GetSubKeyNames())
                {
                    RegistryKey item = Registry.LocalMachine.OpenSubKey(path + "\\" + subKey);
                    object ImagePath = item.GetValue("ImagePath");
                    string mySqlPath = string.Empty;
                    if (ImagePath != null)
                    {
                        mySqlPath = ImagePath.ToString();
                        if (mySqlPath.ToLower().Contains(@"bin\mysqld") || mySqlPath.ToLower().Contains(@"bin\mysqld.exe "))
                        {
                            installed = true;
                            //mysql
                            object serviceName = item.GetValue("DisplayName");
                            if (serviceName == null)
                                installed = false;
                            // If DisplayName is absent, the ToString call throws. The catch then
                            // returns the false set just above.
                            var serName = serviceName.ToString();
                            ServiceController[] services = ServiceController.GetServices();
                            for (int i = 0; i < services.Count(); i++)
                            {
                                if (services[i].ServiceName == serName)
                                {
                                    if (services[i].Status != ServiceControllerStatus.Running)
                                    {
                                        installed = true;
                                    }
                                }
                            }
                            break;
                        }
                    }
                }
                root.Close();
            }
            catch (Exception e)
            {

            }

            return installed;
        }
        /// <summary>
        /// 检查mysql服务是否处于运行状态
        /// </summary>
        /// <returns></returns>
        public static bool CheckMySqlRunningNew()
        {
            // The result is true only when the first matching key's DisplayName equals the name of
            // a service whose status is Running. A missing DisplayName throws at ToString and ends
            // in false.
            var installed = false;

            try
            {
                var path = @"SYSTEM\CurrentControlSet\services";
                RegistryKey root = Registry.LocalMachine.OpenSubKey(path);
                foreach (string subKey in root.GetSubKeyNames())
                {
                    RegistryKey item = Registry.LocalMachine.OpenSubKey(path + "\\" + subKey);
                    object ImagePath = item.GetValue("ImagePath");
                    string mySqlPath = string.Empty;
                    if (ImagePath != null)
                    {
                        mySqlPath = ImagePath.ToString();
                        if (mySqlPath.ToLower().Contains(@"bin\mysqld") || mySqlPath.ToLower().Contains(@"bin\mysqld.exe "))
                        {

                            //mysql
                            object serviceName = item.GetValue("DisplayName");
                            if (serviceName == null)
                                installed = false;
                            var serName = serviceName.ToString();
                            ServiceController[] services = ServiceController.GetServices();
                            for (int i = 0; i < services.Count(); i++)
                            {
                                if (services[i].ServiceName == serName)
                                {
                                    if (services[i].Status == ServiceControllerStatus.Running)
                                    {
                                        installed = true;
                                    }
                                }
                            }
                            break;
                        }
                    }
                }
                root.Close();
            }
            catch (Exception e)
            {

            }

            return installed;
        }

        /// <summary>
        /// 检测mysql的时候并不会考虑服务是否已经成功注册，这是有别于CheckMySqlRunning
        /// </summary>
        public static int CheckMySqlAbnormal()
        {
            //检查包体是否存在
            if (!Directory.Exists(GetMySqlBinPath()))
                return 1;
            // The method returns 1 when the folder from GetMySqlBinPath does not exist. That
            // includes the empty string returned when no service matches, since Directory.Exists
            // reports false for it. It returns 2 when the service is not running, and 0 when both
            // checks pass.
            if (!CheckMySqlRunningNew())
                return 2;
            return 0;
        }
        /// <summary>
        /// This returns the text before "\bin\" with quotes trimmed, so the same ImagePath as above
        /// gives C:\mysql. The service match ignores case, but the "\bin\" search does not. With
        /// C:\MySQL\BIN\mysqld, the whole ImagePath is returned with only its quotes trimmed.
        /// </summary>
        public static string GetMySqlBinPath()
        {
            try
            {
                string serviceKeyPath = @"SYSTEM\CurrentControlSet\services";
                RegistryKey servicesKey = Registry.LocalMachine.OpenSubKey(serviceKeyPath);
                foreach (string itemKeyName in servicesKey.GetSubKeyNames())
                {
                    RegistryKey currentService = Registry.LocalMachine.OpenSubKey(serviceKeyPath + "\\" + itemKeyName);
                    object ImagePath = currentService.GetValue("ImagePath");
                    string mySqlPath = string.Empty;
                    if (ImagePath != null)
                    {
                        mySqlPath = ImagePath.ToString();
                        if (mySqlPath.ToLower().Contains(@"bin\mysqld") || mySqlPath.ToLower().Contains(@"bin\mysqld.exe "))
                        {
                            if (mySqlPath.Contains(@"\bin\"))
                                return mySqlPath.Substring(0, mySqlPath.IndexOf(@"\bin\")).Trim(new char[] { '"' });
                            else
                                return mySqlPath.Trim(new char[] { '"' });


                        }
                    }
                }
                servicesKey.Close();
            }
            catch (Exception e)
            {
                return string.Empty;
            }
            return string.Empty;
        }
    }
}
