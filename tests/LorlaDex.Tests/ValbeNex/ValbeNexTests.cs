using FenneTec.QuateRix;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ValbeNex.Entities.Common;
using ValbeNex.Entities.Core;
using ValbeNex.Entities.CMD;
using ValbeNex.Infrastructures.ClientProxy;
using ValbeNex.Pipe.WCFContract;
using ValbeNex.Pipe.WCFContract.Server;
using Xunit;

namespace LorlaDex.Tests.ValbeNex
{
    /// <summary>
    /// 代理的引擎：测试程序目录下的 ValbeNex.Host.exe 里的注册器建成的容器
    /// </summary>
    public static class Agent
    {
        /// <summary>
        /// Lazy's default mode builds the value once even under concurrent first access, so every
        /// caller in this domain shares one engine.
        /// </summary>
        private static readonly Lazy<EngineContext> m_engine = new Lazy<EngineContext>(
            () => EngineContext.Initialize(new AppDomainTypeFinder(AppDomain.CurrentDomain.BaseDirectory)));

        public static EngineContext Engine
        {
            get { return m_engine.Value; }
        }

        /// <summary> 网管下发一条命令，交给按名注册的适配器 </summary>
        public static FenneTec.QuateRix.QuateRix Down(string name, object content)
        {
            // Each command carries IP 127.0.0.1. The name must match an adapter registered in the
            // engine.
            return Engine.Resolve<PRIREBEXAdapterBase>(name).Process(new CRequest { Context = content, IP = "127.0.0.1" });
        }

        public static string Ini(string key)
        {
            // Takes the first line starting with "key=" in any section and returns the rest, so
            // "DISK_FULL=91" gives "91". Returns null when no line matches.
            string line = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "Settings.ini")).FirstOrDefault(l => l.StartsWith(key + "="));
            return line == null ? null : line.Substring(key.Length + 1);
        }
    }

    public class ValbeNexDownTests
    {
        [Fact]
        public void AThresholdFromWebMasterIsWrittenToTheIniAndAcknowledged()
        {
            // Resets the value to 0 first, so the later asserts show the command wrote 91 both to
            // the file and to the in-memory settings.
            EnvironmentInfo.iNIOperator.Update("Threshold", "DISK_FULL", "0");
            CResponse response = (CResponse)Agent.Down(CommCmd.Down.DownThresholdConfig, new comThresholdConfig { paramType = enmThresholdType.DISK_FULL, value = 91 });
            Assert.Equal(20299, response.Result);
            Assert.Equal("91", Agent.Ini("DISK_FULL"));
            Assert.Equal("91", EnvironmentInfo.iNIOperator.Settingini["DISK_FULL"]);
        }

        [Fact]
        public void ASnapshotReportsThisMachine()
        {
            CResponse response = (CResponse)Agent.Down(CommCmd.Down.DownEquipmentSnapshot, new comDeviceIdInfo { deviceId = 9 });
            Assert.Equal(20299, response.Result);
            // ContextNew is a JSON string, and its "context" property holds the snapshot of this
            // machine.
            JObject snap = (JObject)JObject.Parse((string)response.ContextNew)["context"];
            Assert.Equal(9, (int)snap["deviceId"]);
            Assert.Equal(Environment.ProcessorCount, (int)snap["cpuInfo"]["nucleus"]);
            Assert.True((int)snap["menInfo"]["total"] > 0);
            Assert.True((int)snap["fdiskInfo"][0]["total"] > 0);
        }

        [Fact]
        public void ARestartEndsTheBoxProcessByItsName()
        {
            string box = Path.Combine(Path.GetTempPath(), "LorlaDex.Infrastructures.View.Main");
            // Copies /bin/sleep under the box's process name so the restart command can find it by
            // name. It is started for 60 seconds and must end within 5.
            File.Copy("/bin/sleep", box, true);
            Process process = Process.Start(new ProcessStartInfo(box, "60") { UseShellExecute = false });
            Agent.Down(CommCmd.Down.DownLorlaDexRestart, new comRemoteOperate());
            Assert.True(process.WaitForExit(5000));
        }
    }

    /// <summary>
    /// 盒子经管道发来的消息，经代理到替身网管（独立进程，127.0.0.1:8026）。与 SDK 测试同属一个集合：SDK 是进程内单例
    /// </summary>
    [Collection("PRIREBEX")]
    public class ValbeNexUploadTests : IDisposable
    {
        /// <summary>
        /// The field initializer runs before the constructor, so the web master has printed its
        /// ready text, or timed out, before the engine is built.
        /// </summary>
        private readonly StandInProcess m_webMaster = new StandInProcess("webmaster", "网管已启动");

        public ValbeNexUploadTests()
        {
            Assert.NotNull(Agent.Engine);
            EnvironmentInfo.JalviTixIP = "127.0.0.1";
            Assert.NotNull(NetworkServiceProxy.Instance);
        }

        public void Dispose()
        {
            m_webMaster.Dispose();
        }

        [Fact]
        public void MessagesFromTheBoxReachWebMasterAndItsThresholdsAreApplied()
        {
            NetworkService pipe = new NetworkService();
            pipe.SendData(new RequestArg { CMD = "7D4", Content = "{\"plate\":\"京A12345\"}" });
            m_webMaster.WaitFor("收到 7D4");
            Assert.Contains("收到 7D4 \"{\\\"plate\\\":\\\"京A12345\\\"}\"", m_webMaster.Output);
            // The Head7D7 message with "{}" is expected to be dropped, while the one carrying
            // status is forwarded as 7D7.
            pipe.SendData(new RequestArg { CMD = "Head7D7", Content = "{}" });
            pipe.SendData(new RequestArg { CMD = "Head7D7", Content = "{\"status\":1}" });
            Assert.True(m_webMaster.WaitFor("收到 7D7 \"{\\\"status\\\":1}\""));
            Assert.DoesNotContain("收到 7D7 \"{}\"", m_webMaster.Output);

            // Resets LOG_FULL to 0 so that only the web master's threshold can make it 97.
            EnvironmentInfo.iNIOperator.Update("Threshold", "LOG_FULL", "0");
            m_webMaster.Type("threshold LOG_FULL 97");
            m_webMaster.Type("threshold LOG_WILL_FULL 60 7777");
            Assert.True(m_webMaster.WaitFor("持有阈值 LOG_WILL_FULL"));
            // The ini is read right after this send, so the thresholds must already be applied
            // when SendData returns.
            pipe.SendData(new RequestArg { CMD = "7D5", Content = "" });
            Assert.Equal("97", Agent.Ini("LOG_FULL"));
            Assert.NotEqual("60", Agent.Ini("LOG_WILL_FULL"));
        }
    }
}
