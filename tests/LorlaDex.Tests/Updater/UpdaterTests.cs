/*
 * Exercises the BraroLix updater against a local MariaDB. Prepare lays out an installed box under
 * a fresh temp root and zips a package with a new program file, a config with an extra key and two
 * version-named SQL scripts. It also creates an empty database and returns the InputArgs that
 * StartUpdate consumes. The full-update tests then check replaced and backed-up files, the merged
 * config, which scripts ran, the version row and update/result.txt, which Result parses. The
 * remaining tests call single helpers: zip extraction, directory copies, database backup,
 * appSettings merging, version comparison and argument reading.
 */
using System;
using System.IO;
using System.IO.Compression;
using BraroLix.Tools.Updater;
using LorlaDex.Tests.Installer;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LorlaDex.Tests.Updater
{
    [Collection("MariaDb")]
    public class UpdaterTests
    {
        private readonly LocalMariaDb m_db;
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own Guid-named root
        /// and no files are shared between tests.
        /// </summary>
        private readonly string m_root = Path.Combine(Path.GetTempPath(), "lorladex-update-" + Guid.NewGuid().ToString("N"));

        public UpdaterTests(LocalMariaDb db)
        {
            m_db = db;
        }

        /// <summary>
        /// The installed box lives at &lt;root&gt;/LorlaDex. Its update subfolder is where
        /// StartUpdate writes result.txt.
        /// </summary>
        private string AppDir => Path.Combine(m_root, "LorlaDex");

        /// <summary>
        /// 已安装的盒子（一个程序文件、一份配置）和一个安装包（新程序文件、带新配置项的配置、一个脚本），返回升级参数
        /// </summary>
        private InputArgs Prepare(string packageVersion)
        {
            Directory.CreateDirectory(Path.Combine(AppDir, "update"));
            File.WriteAllText(Path.Combine(AppDir, "LorlaDex.Module.dll"), "old");
            File.WriteAllText(Path.Combine(AppDir, "Main.exe.config"),
                "<configuration><appSettings><add key=\"ParkName\" value=\"一号车场\" /></appSettings></configuration>");
            // The package folder inside the zip holds VersionConfig.json, programfiles/JalviTix
            // with the files to install, and dbscript with SQL files named by version.
            var package = Path.Combine(m_root, "pkg", "JSMC1102");
            var program = Path.Combine(package, "programfiles", "JalviTix");
            Directory.CreateDirectory(program);
            Directory.CreateDirectory(Path.Combine(package, "dbscript"));
            File.WriteAllText(Path.Combine(package, "VersionConfig.json"), "{\"IsPatch\":false,\"version\":\"" + packageVersion + "\",\"orderId\":\"ORD-1\"}");
            File.WriteAllText(Path.Combine(program, "LorlaDex.Module.dll"), "new");
            // The package config has a different file name from the installed Main.exe.config. The
            // full-update test expects UploadInterval to be merged in while the installed ParkName
            // value is kept.
            File.WriteAllText(Path.Combine(program, "JalviTix.Host.exe.config"),
                "<configuration><appSettings><add key=\"ParkName\" value=\"默认\" /><add key=\"UploadInterval\" value=\"30\" /></appSettings></configuration>");
            // V2.0.0 equals CurrentVersion and is expected not to run. V2.1.0 creates the table
            // that StartUpdate writes the new version into.
            File.WriteAllText(Path.Combine(package, "dbscript", "V2.0.0.sql"), "CREATE TABLE upgrade_old (a int);");
            File.WriteAllText(Path.Combine(package, "dbscript", "V2.1.0.sql"),
                "CREATE TABLE sys_key_value_setting (KeyType varchar(10), KeyID varchar(50), KeyName varchar(50), ValueText varchar(200), Remark varchar(200));");
            var zip = Path.Combine(m_root, "package.zip");
            // Zipping the pkg folder puts JSMC1102 at the archive root.
            ZipFile.CreateFromDirectory(Path.Combine(m_root, "pkg"), zip);

            var database = "update_" + Guid.NewGuid().ToString("N");
            // Runs against information_schema because the new database does not exist yet. Each
            // call gets its own database name.
            MySql.Data.MySqlClient.MySqlHelper.ExecuteNonQuery(m_db.ConnectString("information_schema"), "CREATE DATABASE " + database + " DEFAULT CHARACTER SET utf8");
            return new InputArgs
            {
                // 临时目录 = 最大磁盘\ProductModel\日期；给绝对路径让它落在测试目录下
                ProductModel = Path.Combine(m_root, "temp"),
                CurrentVersion = "V2.0.0",
                NewVersion = packageVersion,
                DownloadUrl = new Uri(zip).AbsoluteUri,
                IsBakDB = true,
                IsUpdateDB = true,
                ConnectString = m_db.ConnectString(database),
                AppDir = AppDir,
                ConfigFilePath = Path.Combine(AppDir, "Main.exe.config"),
                WebDir = Path.Combine(m_root, "SmartWeb"),
                UserNo = "0001"
            };
        }

        private JObject Result()
        {
            // result.txt is JSON. The tests read result (0 after success, 1 after a failure),
            // cerVersion, tagVersion and orderId.
            return JObject.Parse(File.ReadAllText(Path.Combine(AppDir, "update", "result.txt")));
        }

        [Fact]
        public void StartUpdate_ReplacesFilesWithBackup_MergesConfig_RunsNewerScripts_AndWritesResult()
        {
            var args = Prepare("V2.1.0");

            Assert.Equal(EnumErrorType.Success, UpdateJalviTix.StartUpdate(args, null));

            Assert.Equal("new", File.ReadAllText(Path.Combine(AppDir, "LorlaDex.Module.dll")));
            // Backups are expected under ProductModel/yyyyMMdd, with program files in
            // appBack\jalviTix and exactly one SQL dump in appBack\dbBack.
            var day = Path.Combine(args.ProductModel, DateTime.Now.ToString("yyyyMMdd"));
            Assert.Equal("old", File.ReadAllText(Path.Combine(day, @"appBack\jalviTix", "LorlaDex.Module.dll")));
            Assert.Single(Directory.GetFiles(Path.Combine(day, @"appBack\dbBack"), "*.sql"));
            var config = File.ReadAllText(args.ConfigFilePath);
            Assert.Contains("value=\"一号车场\"", config);
            Assert.Contains("key=\"UploadInterval\" value=\"30\"", config);
            // Counts both tables. A count of 1 means only the V2.1.0 script ran, because
            // upgrade_old from V2.0.0 would make it 2.
            var tables = "select count(1) from information_schema.TABLES where TABLE_NAME in ('upgrade_old', 'sys_key_value_setting') and TABLE_SCHEMA=database()";
            Assert.Equal(1, Convert.ToInt32(MySql.Data.MySqlClient.MySqlHelper.ExecuteScalar(args.ConnectString, tables)));
            // The version is expected in sys_key_value_setting under KeyType 33 and KeyID
            // ProjectVersion.
            Assert.Equal("V2.1.0", MySql.Data.MySqlClient.MySqlHelper.ExecuteScalar(args.ConnectString,
                "select ValueText from sys_key_value_setting where KeyType='33' and KeyID='ProjectVersion'"));
            var result = Result();
            Assert.Equal(0, (int)result["result"]);
            Assert.Equal("V2.0.0", (string)result["cerVersion"]);
            Assert.Equal("V2.1.0", (string)result["tagVersion"]);
            Assert.Equal("ORD-1", (string)result["orderId"]);
        }

        [Fact]
        public void StartUpdate_RefusesAnOlderPackage()
        {
            var args = Prepare("V1.9.0");

            // V1.9.0 is older than the current V2.0.0. The update is refused before any file
            // changes, and result.txt still reports 1.
            Assert.Equal(EnumErrorType.VersionErr, UpdateJalviTix.StartUpdate(args, null));

            Assert.Equal("old", File.ReadAllText(Path.Combine(AppDir, "LorlaDex.Module.dll")));
            Assert.Equal(1, (int)Result()["result"]);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void StartUpdate_AFailureAfterTheFilesAreReplaced_WritesAFailedResult(bool tableMissingAfterScripts)
        {
            var args = Prepare("V2.1.0");
            // Both branches let the file replacement go through and make a later step fail. Either
            // way the result file must report 1.
            if (tableMissingAfterScripts)
            {
                // 安装包的 DbInitScript 有一张升级脚本没建的表：比对不一致
                using (var archive = ZipFile.Open(new Uri(args.DownloadUrl).LocalPath, ZipArchiveMode.Update))
                using (var writer = new StreamWriter(archive.CreateEntry("JSMC1102/DbInitScript/init.sql").Open()))
                    writer.Write("CREATE TABLE upgrade_new (a int);");
            }
            else
            {
                // 不执行脚本，库里没有 sys_key_value_setting：写版本号时出错
                args.IsUpdateDB = false;
            }

            Assert.NotEqual(EnumErrorType.Success, UpdateJalviTix.StartUpdate(args, null));

            Assert.Equal(1, (int)Result()["result"]);
        }

        [Fact]
        public void ExtractZip_KeepsFilesInsideTheTargetFolder()
        {
            Directory.CreateDirectory(m_root);
            var zip = Path.Combine(m_root, "package.zip");
            using (var archive = ZipFile.Open(zip, ZipArchiveMode.Create))
            {
                archive.CreateEntry("V2.1.0/VersionConfig.json");
                // This entry's path climbs two levels out of the target. ExtractZip must return
                // false and write nothing outside the target folder.
                archive.CreateEntry("V2.1.0/../../readme.txt");
            }

            Assert.False(CommHelper.ExtractZip(zip, Path.Combine(m_root, "temp", "V2.1.0")));
            Assert.False(File.Exists(Path.Combine(m_root, "temp", "readme.txt")));
        }

        [Fact]
        public void CopyDirs_ReportAFileThatCannotBeWritten_AlsoInASubfolder()
        {
            var source = Path.Combine(m_root, "source");
            var target = Path.Combine(m_root, "target");
            Directory.CreateDirectory(Path.Combine(source, "bin"));
            Directory.CreateDirectory(Path.Combine(target, "bin"));
            File.WriteAllText(Path.Combine(source, "bin", "LorlaDex.Module.dll"), "new");
            File.WriteAllText(Path.Combine(target, "bin", "LorlaDex.Module.dll"), "old");

            // 目标文件被占用
            using (new FileStream(Path.Combine(target, "bin", "LorlaDex.Module.dll"), FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                // The open FileStream with FileShare.None blocks the file in the bin subfolder.
                // Each of the three copy helpers must report false instead of skipping it.
                Assert.False(CommHelper.CopyDir(source, target, new System.Collections.Generic.List<string>()));
                Assert.False(CommHelper.CopyDirWeb(source, target, null));
                Assert.False(CommHelper.CopyAllDir(source, target));
            }
        }

        [Fact]
        public void Backup_PassesThePasswordAsWritten()
        {
            var database = "update_" + Guid.NewGuid().ToString("N");
            MySql.Data.MySqlClient.MySqlHelper.ExecuteNonQuery(m_db.ConnectString("information_schema"), "CREATE DATABASE " + database);
            Directory.CreateDirectory(m_root);
            var file = Path.Combine(m_root, "back.sql");
            // Swaps in a password containing a quote and an equals sign. DataSetting must read it
            // back unchanged, and Backup must still produce a dump that names the database.
            var connect = m_db.ConnectString(database).Replace("Password=" + LocalMariaDb.Password, "Password=te\"s=t");
            var setting = new DataSetting();
            setting.Init(connect);

            Assert.Equal("te\"s=t", setting.Password);
            Assert.True(DBUpdate.Backup(connect, file));
            Assert.Contains(database, File.ReadAllText(file));
        }

        [Fact]
        public void AppSettingsNode_IsAddedOnceBesideTheOthers()
        {
            var doc = new System.Xml.XmlDocument();
            doc.LoadXml("<configuration><appSettings><add key=\"ParkName\" value=\"一号车场\" /><add key=\"CenterIP\" value=\"127.0.0.1\" /></appSettings></configuration>");
            var node = doc.CreateElement("add");
            node.SetAttribute("key", "UploadInterval");

            // Called twice with the same node. The second call finds UploadInterval already
            // present and adds nothing, so two existing entries plus one give 3.
            ConfigUpdate.CompareAppSettingsNodes(doc, node, doc.SelectNodes("configuration/appSettings/add"));
            ConfigUpdate.CompareAppSettingsNodes(doc, node, doc.SelectNodes("configuration/appSettings/add"));

            Assert.Equal(3, doc.SelectNodes("configuration/appSettings/add").Count);
        }

        [Fact]
        public void VersionChecks_CompareByVersionParts_AndPatchesNeedTheSameBaseline()
        {
            // Per these asserts, parts compare as numbers, so 1.10 is below 2.0 where string order
            // would say otherwise. A suffix after '-' on the current version does not block an
            // equal new version, and a lower new version is refused.
            Assert.True(CommHelper.CheckVersion("V1.10.0", "V2.0.0"));
            Assert.True(CommHelper.CheckVersion("V2.1.0-20261210", "V2.1.0"));
            Assert.False(CommHelper.CheckVersion("V2.1.0", "V2.0.9"));
            // A V2.1.0 patch applies to V2.1.3, which shares the 2.1 baseline, but not to V2.2.0.
            Assert.True(CommHelper.CheckPatchVersion("V2.1.3", "V2.1.0_patch1"));
            Assert.False(CommHelper.CheckPatchVersion("V2.2.0", "V2.1.0_patch1"));
        }

        [Fact]
        public void ReadArgs_ReadsTheKeysTheBoxWrites_AndMissingArgsAreRefused()
        {
            var file = Path.Combine(m_root, "args.txt");
            Directory.CreateDirectory(m_root);
            // 与 UpdateServiceProxy 写的 args.txt 相同的键
            File.WriteAllText(file, "{\"AppDir\":\"/opt/LorlaDex/\",\"PackagePath\":\"\",\"DownloadUrl\":\"http://127.0.0.1:8090/package/V2.1.0.zip\"," +
                "\"IsSilent\":false,\"ProcessName\":\"LorlaDex.Infrastructures.View.Main\",\"ConnectString\":\"Data Source=127.0.0.1\"," +
                "\"ConfigFilePath\":\"/opt/LorlaDex/Main.exe.config\",\"IgnoreFiles\":[\"Main.exe.config\"],\"ProductModel\":\"jsmc1102\"," +
                "\"WebDir\":\"/opt/SmartWeb\",\"CurrentVersion\":\"V2.0.0\",\"UpdateType\":1,\"UserNo\":\"0001\",\"UserName\":\"管理员\",\"NewVersion\":\"V2.1.0\"}");

            // Reads the same JSON keys the box writes. Reading a missing file yields arguments
            // that StartUpdate rejects with InputArgErr, as the last assert checks.
            var args = Program.ReadArgs(file);

            Assert.Equal("/opt/LorlaDex/", args.AppDir);
            Assert.Equal("http://127.0.0.1:8090/package/V2.1.0.zip", args.DownloadUrl);
            Assert.Equal("/opt/LorlaDex/Main.exe.config", args.ConfigFilePath);
            Assert.Equal(new[] { "Main.exe.config" }, args.IgnoreFiles);
            Assert.Equal("jsmc1102", args.ProductModel);
            Assert.Equal("/opt/SmartWeb", args.WebDir);
            Assert.Equal("V2.0.0", args.CurrentVersion);
            Assert.Equal("V2.1.0", args.NewVersion);
            Assert.Equal("管理员", args.UserName);
            Assert.Equal(EnumErrorType.InputArgErr, UpdateJalviTix.StartUpdate(Program.ReadArgs(Path.Combine(m_root, "none.txt")), null));
        }
    }
}
