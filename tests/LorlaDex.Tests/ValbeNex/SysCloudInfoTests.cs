/*
 * Checks that the agent's cloud-info service reads sys_cloud_info from the database named in its
 * Settings.ini. The work runs in a fresh application domain whose base directory ends with a
 * separator. GetModelInTheAgent stores the DES-encrypted test connection string in Settings.ini,
 * seeds one row, resolves ISysCloudInfoInterface from a newly initialised engine, and passes the
 * serialised model back through the domain's data slot. The outer test parses that JSON, compares
 * each field and unloads the domain.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using LorlaDex.Tests.DB;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ValbeNex.Entities.AdoProvide;
using ValbeNex.Entities.Common;
using ValbeNex.Entities.Core;
using ValbeNex.UserCases.Interfaces;
using Xunit;

namespace LorlaDex.Tests.ValbeNex
{
    /// <summary>
    /// 代理的云平台设置：代理的库（Config/Settings.ini 的 [Release] DataConnectionString）里的 sys_cloud_info。
    /// 测试程序目录里的 Settings.ini 改指测试的库（与 BoxDatabase 同一连接串，DES 加密同 README），不碰盒子的库。
    /// 代理按“程序目录 + Config/Settings.ini”找设置，程序目录要以分隔符结尾，故在这样的应用程序域里运行代理的引擎
    /// </summary>
    public class SysCloudInfoTests
    {
        [Fact]
        public void GetModelReturnsTheRowTheAgentsDatabaseHolds()
        {
            // Trims any trailing separator and then appends one, so the path ends with exactly
            // one.
            var baseDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var domain = AppDomain.CreateDomain("ValbeNex", null, new AppDomainSetup { ApplicationBase = baseDir });
            try
            {
                // DoCallBack runs a static method with no captured state. The result comes back
                // only through the domain data slot, as a string that crosses the domain boundary.
                domain.DoCallBack(GetModelInTheAgent);
                var model = JObject.Parse((string)domain.GetData("model"));

                Assert.Equal("cloud-1", (string)model["CGUID"]);
                Assert.Equal("xmpp.lorladex.local", (string)model["XmppDomain"]);
                Assert.Equal(5222, (int)model["XmppPort"]);
                Assert.Equal("box01", (string)model["XmppUserName"]);
                Assert.Equal(7, (int)model["PlatformID"]);
                Assert.Equal("云平台", (string)model["PlatformName"]);
                Assert.Equal(1, (int)model["FileMode"]);
                // Url is not set by the INSERT, so the model serialises it as null.
                Assert.Equal(JTokenType.Null, model["Url"].Type);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static void GetModelInTheAgent()
        {
            // DES takes an 8-byte key, and the same 8 bytes serve as IV. The agent reads the
            // Base64 of the encrypted UTF-8 connection string from [Release] DataConnectionString.
            byte[] key = Encoding.ASCII.GetBytes("NewG3.Fw"), plain = Encoding.UTF8.GetBytes(BoxDatabase.Connect);
            using (var des = new DESCryptoServiceProvider { Key = key, IV = key })
                EnvironmentInfo.iNIOperator.Update("Release", "DataConnectionString", Convert.ToBase64String(des.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length)));
            // Read after the ini value is written, so it reflects the connection string just
            // stored.
            string connect = DbConfig.MainConnectionString;
            // Clears the table before inserting, so exactly one row exists when GetModel runs.
            MySqlHelper.ExecuteNonQuery(connect, "DELETE FROM sys_cloud_info; INSERT INTO sys_cloud_info (CGUID, XmppDomain, XmppPort, XmppUserName, PlatformID, PlatformName, FileMode) " +
                "VALUES ('cloud-1', 'xmpp.lorladex.local', 5222, 'box01', 7, '云平台', 1)");
            try
            {
                var engine = EngineContext.Initialize(new AppDomainTypeFinder(AppDomain.CurrentDomain.BaseDirectory));
                AppDomain.CurrentDomain.SetData("model", JsonConvert.SerializeObject(engine.Resolve<ISysCloudInfoInterface>().GetModel()));
            }
            finally
            {
                // Empties the table even if engine setup or GetModel throws.
                MySqlHelper.ExecuteNonQuery(connect, "DELETE FROM sys_cloud_info");
            }
        }
    }
}
