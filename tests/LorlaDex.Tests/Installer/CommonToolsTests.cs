/*
 * Exercises the installer's shared helpers against a local MariaDB and the machine itself. The
 * tests cover creating the database and running scripts, running a command line, reading the MySQL
 * install folder and the install entry from the registry, unzipping, and reporting port owners and
 * physical memory. Each test uses new temporary folders and unique registry key names, so reruns
 * do not collide. Registry entries are removed in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using CommonTools;
using CommonTools.Common;
using Microsoft.Win32;
using Xunit;

namespace LorlaDex.Tests.Installer
{
    /// <summary>
    /// The MariaDb collection supplies the running LocalMariaDb instance whose port and credentials
    /// these tests use.
    /// </summary>
    [Collection("MariaDb")]
    public class CommonToolsTests
    {
        private readonly LocalMariaDb m_db;

        public CommonToolsTests(LocalMariaDb db)
        {
            m_db = db;
        }

        private static string TempDir()
        {
            // Each call returns a new folder that already exists.
            var dir = Path.Combine(Path.GetTempPath(), "lorladex-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void CreateDataBase_OnAnExistingServer_CreatesLorladexRunsTheScript_AndLaterScriptsRunThere()
        {
            var script = Path.Combine(TempDir(), "V1.0.0.sql");
            // Each time it runs, the script recreates the table and writes V0.9.0.
            File.WriteAllText(script,
                "DROP TABLE IF EXISTS sys_boxinformation;\n" +
                "CREATE TABLE sys_boxinformation (systemver varchar(20), databasever varchar(20));\n" +
                "INSERT INTO sys_boxinformation VALUES ('V0.9.0', 'V0.9.0');\n");
            var conn = new Dictionary<string, string>
            {
                { "server", "127.0.0.1" }, { "user", LocalMariaDb.User }, { "database", "lorladex" },
                { "port", m_db.Port.ToString() }, { "password", LocalMariaDb.Password }
            };

            // 安装程序“使用本机已有的 MySQL”：建库并用 mysql 客户端执行脚本
            MySqlHelper.CreateDataBase(conn, "/usr/bin", script, 0);
            var version = "select systemver from sys_boxinformation";
            Assert.Equal("V0.9.0", MySql.Data.MySqlClient.MySqlHelper.ExecuteScalar(m_db.ConnectString("lorladex"), version));

            // 其后的补充脚本在同一个服务上执行并写入版本
            MySqlHelper.ExecuteOtherScript(new List<string> { script }, "V1.0.0");
            Assert.Equal("V1.0.0", MySql.Data.MySqlClient.MySqlHelper.ExecuteScalar(m_db.ConnectString("lorladex"), version));

            // 再次安装到同一个服务（库已在）：建库一步不中断安装，补充脚本照常执行
            MySqlHelper.CreateDataBase(conn, "/usr/bin", script, 0);
            MySqlHelper.ExecuteOtherScript(new List<string> { script }, "V1.1.0");
            Assert.Equal("V1.1.0", MySql.Data.MySqlClient.MySqlHelper.ExecuteScalar(m_db.ConnectString("lorladex"), version));
        }

        [Fact]
        public void CommandLine_Ends_WhenTheLastProgramReadsTheInput()
        {
            var dir = TempDir();
            // cat ends only at the end of its input, so finishing within 10 seconds shows that the
            // input cat reads gets closed.
            var run = Task.Run(() => CommandLineHelper.ExecuteExeFileOnCommandLine(dir, new List<string> { "cat > seen.txt" }));
            Assert.True(run.Wait(10000));
        }

        [Fact]
        public void GetMySqlInstallPath_OfAQuotedServicePath_IsThePlainFolder()
        {
            var service = @"SYSTEM\CurrentControlSet\services\LorlaDexTests" + Guid.NewGuid().ToString("N");
            using (var key = Registry.LocalMachine.CreateSubKey(service))
            {
                // A quoted executable path followed by arguments.
                key.SetValue("ImagePath", @"""C:\Program Files\MySQL\bin\mysqld"" --defaults-file=""C:\Program Files\MySQL\my.ini"" MySQL");
            }
            try
            {
                // The quotes and arguments are dropped and bin\mysqld is removed: "C:\Program
                // Files\MySQL\bin\mysqld" gives C:\Program Files\MySQL.
                Assert.Equal(@"C:\Program Files\MySQL", MySqlHelper.GetMySqlInstallPath());
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(service, false);
            }
        }

        [Fact]
        public void RegisterHelper_WritesReadsAndDeletesTheInstallEntry()
        {
            var info = new RegisterInfo
            {
                RegKey = "LorlaDexTests" + Guid.NewGuid().ToString("N"),
                Path = "/opt/LorlaDex/LorlaDex",
                InstallLocation = "/opt/LorlaDex/LorlaDex",
                DisplayVersion = "2.1.0",
                EstimatedSize = 1024,
                LstDeskTopLnkPath = new List<string> { "/desk/智行车场盒子.lnk" },
                StartMenuLnkPath = "/menu/智行车场盒子"
            };
            RegisterHelper.SetLorlaDexRegister(info);
            // Only the key is set, so every other field asserted below must have been read from
            // the registry.
            var read = new RegisterInfo { RegKey = info.RegKey };
            try
            {
                Assert.True(RegisterHelper.GetInstallInfo(read));
            }
            finally
            {
                RegisterHelper.DeleteRegister(info);
            }

            // These asserts come after the deletion because read already holds the values.
            Assert.Equal(info.Path, read.Path);
            Assert.Equal(info.InstallLocation, read.InstallLocation);
            Assert.Equal("2.1.0", read.DisplayVersion);
            Assert.Equal(1024, read.EstimatedSize);
            Assert.Equal(info.LstDeskTopLnkPath, read.LstDeskTopLnkPath);
            Assert.Equal(info.StartMenuLnkPath, read.StartMenuLnkPath);
            // After DeleteRegister, the same key is no longer found.
            Assert.False(RegisterHelper.GetInstallInfo(new RegisterInfo { RegKey = info.RegKey }));
        }

        [Fact]
        public void UnZip_UnpacksTheFoldersOfTheZip()
        {
            var src = TempDir();
            Directory.CreateDirectory(Path.Combine(src, "mysql", "bin"));
            File.WriteAllText(Path.Combine(src, "mysql", "bin", "my.ini"), "port=10080");
            var zip = Path.Combine(TempDir(), "mysql.zip");
            // With includeBaseDirectory set to true, every entry sits under mysql/, so UnZip must
            // recreate that folder inside target.
            ZipFile.CreateFromDirectory(Path.Combine(src, "mysql"), zip, CompressionLevel.Fastest, true);
            var target = TempDir();

            UnCompression.UnZip(zip, target);

            Assert.Equal("port=10080", File.ReadAllText(Path.Combine(target, "mysql", "bin", "my.ini")));
        }

        [Fact]
        public void SystemInfo_ReportsThisMachine()
        {
            // Port 0 lets the system pick a free port, which this listener then holds.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            try
            {
                var uses = SystemInfo.PortInUseInfo(new[] { port, LocalMariaDb.FreePort() });
                // A port in use reports the id of the process that owns it, here this test
                // process; a port nobody listens on reports 0.
                Assert.Equal(Process.GetCurrentProcess().Id, uses[0].Value);
                Assert.Equal(0, uses[1].Value);
            }
            finally
            {
                listener.Stop();
            }
            // The size comes back through an out parameter and must be at least 1.
            SystemInfo.GetPhysicalMemory(out int size);
            Assert.True(size >= 1);
        }
    }
}
