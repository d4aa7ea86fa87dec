/*
 * Starts a throwaway MariaDB server for tests that need a real database, and shares it across a
 * test collection through an xunit collection fixture. The constructor picks a free loopback port
 * and initialises a data directory under a fresh temp folder with mariadb-install-db. It then
 * launches mariadbd against that folder and polls the port until it accepts a TCP connection.
 * ConnectString builds the MySql.Data connection string that other tests use for that port, and
 * Dispose kills the server and deletes the whole folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace LorlaDex.Tests.Installer
{
    /// <summary>
    /// 测试自己起的 MariaDB：临时数据目录、空闲端口、只听 127.0.0.1、不校验账号；测试结束时结束它
    /// （安装程序建的库名固定为 lorladex，不能碰本机共用的数据库服务；old-mode 让 MySql.Data 能读 MariaDB 的字符集表）
    /// </summary>
    public sealed class LocalMariaDb : IDisposable
    {
        public const string User = "dbuser";
        public const string Password = "test";
        /// <summary>
        /// The GUID gives each instance its own folder, which holds the data directory, the socket
        /// and error.log.
        /// </summary>
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "lorladex-mariadb-" + Guid.NewGuid().ToString("N"));
        private readonly Process m_server;

        public LocalMariaDb()
        {
            Port = FreePort();
            var data = Path.Combine(m_dir, "data");
            // Reading stdout to the end blocks until mariadb-install-db has finished writing the
            // data directory, so the server below never starts on a half-built one.
            Process.Start(new ProcessStartInfo("mariadb-install-db",
                $"--no-defaults --datadir={data} --user=root --auth-root-authentication-method=normal --skip-test-db")
            { UseShellExecute = false, RedirectStandardOutput = true }).StandardOutput.ReadToEnd();
            m_server = Process.Start(new ProcessStartInfo("/usr/sbin/mariadbd",
                $"--no-defaults --datadir={data} --port={Port} --socket={m_dir}/mysqld.sock --bind-address=127.0.0.1 --user=root --skip-grant-tables --old-mode=NO_NULL_COLLATION_IDS --log-error={m_dir}/error.log")
            { UseShellExecute = false });
            // Up to 300 attempts 100 ms apart, about 30 seconds, before the constructor gives up
            // and throws with the folder path, where error.log can be read.
            for (var i = 0; i < 300; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", Port)) return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new InvalidOperationException("MariaDB did not start, see " + m_dir);
        }

        public int Port { get; }

        public string ConnectString(string database)
        {
            return $"Data Source=127.0.0.1;Port={Port};User ID={User};Password={Password};Initial Catalog={database};Charset=utf8;";
        }

        /// <summary>
        /// Binding port 0 lets the OS choose an unused loopback port. The listener is stopped right
        /// away so that mariadbd can bind the same number.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            // The server is killed and waited for before the folder is deleted, so its files are
            // no longer in use when Directory.Delete runs.
            m_server.Kill();
            m_server.WaitForExit();
            Directory.Delete(m_dir, true);
        }
    }

    /// <summary>
    /// Every test class marked [Collection("MariaDb")] receives this one LocalMariaDb instance, so
    /// the server starts once for the whole collection.
    /// </summary>
    [CollectionDefinition("MariaDb")]
    public class MariaDbCollection : ICollectionFixture<LocalMariaDb>
    {
    }
}
