/*
 * Checks the agent's handling of an upgrade command. The box directory is registered under HKLM,
 * and the command adapter is resolved in a separate application domain that uses
 * ValbeNex.Host.exe.config as its configuration. The agent is expected to read the box version
 * with its own database account and write update/args.txt in that directory. The test parses
 * args.txt, then unloads the domain and restores or removes the registry value it replaced.
 * Writing under HKLM needs administrative rights.
 */
using System;
using System.IO;
using FenneTec.QuateRix;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using ValbeNex.Entities.CMD;
using ValbeNex.Entities.Core;
using Xunit;

namespace LorlaDex.Tests.ValbeNex
{
    /// <summary>
    /// 网管下发升级（711_6）：代理以 ValbeNex.Host.exe.config 的 LorlaDexDb* 设置（README 准备的账号）读盒子库的版本，
    /// 在注册表登记的盒子目录下写 update/args.txt。在以代理配置为配置的应用程序域里运行（设置按 appSettings 读取）
    /// </summary>
    public class UpgradeCommandTests
    {
        private const string BoxKey = @"SOFTWARE\Wow6432Node\LorlaDex";

        [Fact]
        public void AnUpgradeReadsTheBoxVersionWithTheAgentsAccount_AndWritesTheUpdaterArgs()
        {
            var baseDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var box = Path.Combine(Path.GetTempPath(), "lorladex-upgrade-" + Guid.NewGuid().ToString("N"), "LorlaDex");
            Directory.CreateDirectory(Path.Combine(box, "update"));
            // The previous value is saved for the finally block. When it is null, the finally
            // deletes the whole key instead of restoring it.
            var old = Registry.LocalMachine.OpenSubKey(BoxKey)?.GetValue("path");
            SetBoxPath(box);
            // ConfigurationFile makes the agent's appSettings, including the LorlaDexDb* entries,
            // the configuration seen inside that domain.
            var domain = AppDomain.CreateDomain("ValbeNex", null, new AppDomainSetup { ApplicationBase = baseDir, ConfigurationFile = baseDir + "ValbeNex.Host.exe.config" });
            try
            {
                domain.DoCallBack(UpgradeInTheAgent);

                var args = JObject.Parse(File.ReadAllText(Path.Combine(box, "update", "args.txt")));
                // V1.0.0 comes from the box database read with the agent's account, and
                // ConnectString is expected to carry that account's user.
                Assert.Equal("V1.0.0", (string)args["CurrentVersion"]);
                Assert.Equal(box, (string)args["AppDir"]);
                Assert.Equal("http://127.0.0.1:8090/package/V2.2.0.zip", (string)args["DownloadUrl"]);
                Assert.Contains("User ID=test", (string)args["ConnectString"]);
            }
            finally
            {
                AppDomain.Unload(domain);
                if (old == null)
                    Registry.LocalMachine.DeleteSubKeyTree(BoxKey);
                else
                    SetBoxPath((string)old);
            }
        }

        /// <summary> 盒子目录登记进注册表并写到盘上（代理在另一个应用程序域里读它） </summary>
        private static void SetBoxPath(string path)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(BoxKey))
            {
                key.SetValue("path", path);
                // Flushes the value to the registry before the other domain reads it.
                key.Flush();
            }
        }

        private static void UpgradeInTheAgent()
        {
            var engine = EngineContext.Initialize(new AppDomainTypeFinder(AppDomain.CurrentDomain.BaseDirectory));
            // Resolves the adapter registered under the upgrade command's name. The filePath given
            // here is expected back as DownloadUrl in args.txt.
            engine.Resolve<PRIREBEXAdapterBase>(CommCmd.Down.DownLorlaDexUpdate)
                .Process(new CRequest { Context = new comNeedUpdateNotify { filePath = "http://127.0.0.1:8090/package/V2.2.0.zip" }, IP = "127.0.0.1" });
        }
    }
}
