/*
 * Runs installer code inside the test process: the database step against the shared MariaDB
 * fixture, the registry lookup for an unregistered product, and a directory copy whose source is
 * missing. The database test runs the installer in a separate AppDomain configured with
 * Setup.exe.config. It passes the port and target folder in through SetData, reads the version
 * back through GetData, and then checks the rewritten box config and the database it produced.
 * Each test uses GUID-named temp folders or registry keys and removes the database or registry key
 * in finally.
 */
using System;
using System.Configuration;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using MySql.Data.MySqlClient;
using Xunit;

namespace LorlaDex.Tests.Installer
{
    [Collection("MariaDb")]
    public class SetupTests
    {
        private readonly LocalMariaDb m_db;

        public SetupTests(LocalMariaDb db)
        {
            m_db = db;
        }

        /// <summary>
        /// 安装程序在以 Setup.exe.config 为配置的应用程序域里运行：程序目录即测试目录（Setup.exe 及其旁边的 VersionConfig.json、dbscript 随引用复制到这里）
        /// </summary>
        [Fact]
        public void TheDatabaseStep_BuildsLorladexFromTheShippedScript_AndWritesTheChosenServerIntoTheBoxConfig()
        {
            // 程序目录以分隔符结尾（安装程序按 BaseDirectory + 文件名拼路径）
            var baseDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // A LorlaDex folder under a unique temp folder stands in for the box install directory
            // whose exe.config the installer rewrites.
            var box = Path.Combine(Path.GetTempPath(), "lorladex-setup-" + Guid.NewGuid().ToString("N"), "LorlaDex");
            Directory.CreateDirectory(box);
            var config = Path.Combine(box, "LorlaDex.Infrastructures.View.Main.exe.config");
            // Seeds that config from the main app's App.config, found five levels up from the test
            // output folder.
            File.Copy(Path.Combine(baseDir, "../../../../../LorlaDex.Infrastructures.View.Main/App.config"), config);
            // This connection targets information_schema, so it works while lorladex does not
            // exist.
            var server = m_db.ConnectString("information_schema");
            // Drops anything left by an earlier failed run, so the installer has to build lorladex
            // from the script.
            MySqlHelper.ExecuteNonQuery(server, "DROP DATABASE IF EXISTS lorladex");
            // A new domain is needed because Setup.exe.config can only be the configuration file
            // of a domain created with it.
            var domain = AppDomain.CreateDomain("Setup", null, new AppDomainSetup { ApplicationBase = baseDir, ConfigurationFile = Path.Combine(baseDir, "Setup.exe.config") });
            try
            {
                // Only strings cross the domain boundary. The callback reads them back with
                // GetData, since it takes no arguments.
                domain.SetData("port", m_db.Port.ToString());
                domain.SetData("box", box);
                domain.DoCallBack(InstallOnAnExistingMySql);
                Assert.Equal("1.0.0", domain.GetData("version"));
                // Unloaded before the assertions, which all run in the test domain against the
                // files and database the installer left.
                AppDomain.Unload(domain);

                // Reads the box config file the installer rewrote, not the test assembly's own
                // configuration.
                var connect = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = config }, ConfigurationUserLevel.None)
                    .AppSettings.Settings["ConnectString"].Value;
                // The installer must write exactly the string LocalMariaDb builds for lorladex,
                // with the same host, port, user, password and charset.
                Assert.Equal(m_db.ConnectString("lorladex"), connect);
                Assert.Equal("V1.0.0", MySqlHelper.ExecuteScalar(connect, "select systemver from sys_boxinformation"));
                // Counts CREATE TABLE occurrences in the shipped V1.0.0 script, ignoring case. For
                // example, a script with 40 of them must leave exactly 40 tables in lorladex.
                var tables = Regex.Matches(File.ReadAllText(Path.Combine(baseDir, "dbscript", "V1.0.0.sql")), "CREATE TABLE", RegexOptions.IgnoreCase).Count;
                Assert.Equal(tables, Convert.ToInt32(MySqlHelper.ExecuteScalar(connect, "select count(1) from information_schema.TABLES where TABLE_SCHEMA='lorladex'")));
            }
            finally
            {
                // Runs even when an assertion fails, so the next run and the other tests in the
                // collection start without lorladex.
                MySqlHelper.ExecuteNonQuery(server, "DROP DATABASE IF EXISTS lorladex");
            }
        }

        [Fact]
        public void TryGetSoftwarePath_OfSoftwareNotRegistered_IsFalse()
        {
            // The GUID suffix makes the name unlike any registered product.
            Assert.False(Setup.InstallHelper.TryGetSoftwarePath("LorlaDexTests" + Guid.NewGuid().ToString("N"), out string path));
            // On the false path the out value must be null, not an empty string.
            Assert.Null(path);
        }

        [Fact]
        public void ACopyStepThatFails_IsShownAsAFailure_NotAsCompleted()
        {
            // 本机装有 .net framework 4.8，安装直接开始复制；要复制的目录不在
            const string dotNet = @"SOFTWARE\Microsoft\NET Framework Setup";
            // Writes the Release value the installer checks, so the copy step starts without a
            // framework install. The finally block removes the whole NET Framework Setup subtree
            // again.
            using (var key = Registry.LocalMachine.CreateSubKey(dotNet + @"\NDP\v4\Full"))
                key.SetValue("Release", 528040);
            // This folder is never created, so the copy source does not exist.
            var missing = Path.Combine(Path.GetTempPath(), "lorladex-setup-" + Guid.NewGuid().ToString("N"));
            var helper = new Setup.FileDirHelper();
            var completed = false;
            helper.OnCopyCompleted += () => completed = true;
            try
            {
                // Runs the copy on a worker thread and waits for it. Success or failure is then
                // reported through OnCopyCompleted or through the shared ProcessStatus message.
                Task.Run(() => helper.CopyDirectory(missing, missing, Path.Combine(missing, "LorlaDex"))).Wait();
                // Polls for up to 10 seconds until either the completed flag is set or the status
                // message starts with the failure prefix; a null message is treated as empty.
                for (var i = 0; i < 100 && !completed && !(CommonTools.ProcessStatus.GetInstance().ProcessMessage ?? "").StartsWith("安装失败"); i++)
                    Thread.Sleep(100);
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(dotNet, false);
            }

            // A failed copy must not raise OnCopyCompleted.
            Assert.False(completed);
            Assert.StartsWith("安装失败", CommonTools.ProcessStatus.GetInstance().ProcessMessage);
        }

        /// <summary>
        /// 在安装程序的域里：读取设置，选“使用本机已有的 MySQL”（MainWindow 填入的服务器），执行数据库这一步
        /// </summary>
        private static void InstallOnAnExistingMySql()
        {
            // Loads the installer settings inside the setup domain. DisplayVersion is read only
            // after this and handed back through domain data.
            Setup.EnvironmentInfo.InitEnvironment();
            AppDomain.CurrentDomain.SetData("version", Setup.EnvironmentInfo.DisplayVersion);
            // These static fields must be set before InstallDataBase, which reads them instead of
            // taking parameters.
            Setup.EnvironmentInfo.DbAction = 1;
            Setup.EnvironmentInfo.IpAddr = "127.0.0.1";
            Setup.EnvironmentInfo.Port = (string)AppDomain.CurrentDomain.GetData("port");
            Setup.EnvironmentInfo.UserName = LocalMariaDb.User;
            Setup.EnvironmentInfo.Password = LocalMariaDb.Password;
            Setup.EnvironmentInfo.MySqlBinPath = "/usr";
            // The box folder arrives as a string from the test domain. InstallDataBase writes the
            // connection string into the exe.config placed there.
            new Setup.FileDirHelper().InstallDataBase((string)AppDomain.CurrentDomain.GetData("box"));
        }
    }
}
