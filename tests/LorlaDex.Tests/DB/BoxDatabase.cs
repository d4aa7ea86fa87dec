/*
 * Points the database layer at the test catalog and gives tests three helpers. Use stores the
 * connection string in the shared EnvironmentInfo and replaces its container with one built only
 * from the database registrations. Sql runs raw statements with that stored string, so Use must
 * run first. Unique makes keys that differ between runs.
 */
using Autofac;
using LorlaDex.Entities.Utility;
using LorlaDex.Infrastructures.DB;
using LorlaDex.Infrastructures.Utility;
using MySql.Data.MySqlClient;
using System;

namespace LorlaDex.Tests.DB
{
    /// <summary>
    /// 测试用的库 lorladex_test：本机 MariaDB 上已执行 dbscript/V1.0.0.sql（CI 与 README 的准备步骤），不碰盒子的库 lorladex；
    /// 连接串取环境变量 LORLADEX_CONNECT，没有时用盒子 App.config 的本机设置、库换成 lorladex_test；容器只含数据库层的注册
    /// </summary>
    public static class BoxDatabase
    {
        public const string DefaultConnect = "Data Source=127.0.0.1;Port=3306;User ID=lorladex;Password=lorladex;Initial Catalog=lorladex_test;Charset=utf8;";

        /// <summary> 测试用的连接串：环境变量 LORLADEX_CONNECT，没有时 DefaultConnect </summary>
        public static string Connect
        {
            get { return Environment.GetEnvironmentVariable("LORLADEX_CONNECT") ?? DefaultConnect; }
        }

        public static void Use()
        {
            EnvironmentInfo.ConnectString = Connect;
            ContainerBuilder builder = new ContainerBuilder();
            new DBDependencyRegistrar().Register(builder, null);
            EnvironmentInfo.Dependency = new ContainerManager(builder.Build());
        }

        public static void Sql(string sql)
        {
            MySqlHelper.ExecuteNonQuery(EnvironmentInfo.ConnectString, sql);
        }

        public static string Unique(string prefix)
        {
            // Takes the first 8 hex digits of a new GUID, so Unique("IN") gives "IN" plus 8
            // characters. Rows left by earlier runs in the same catalog then never clash with new
            // ones.
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }
    }
}
