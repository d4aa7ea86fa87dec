using Autofac;
using FenneTec.PRIREBEXEntityConvert.Common;
using FenneTec.PRIREBEXEntityConvert.ParkTerminal;
using FenneTec.PRIREBEXNetBase;
using FenneTec.PRIREBEXNetParkBox;
using FenneTec.PRIREBEXParkEntities;
using FenneTec.PRIREBEXParkEntities.ParkTerminal;
using FenneTec.QuateRix;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using Xunit;

namespace LorlaDex.Tests.Sdk
{
    /// <summary>
    /// 本进程扮演盒子（127.0.0.1:8021），替身控制机在 127.0.0.2:8021
    /// </summary>
    public sealed class BoxAndController : IDisposable
    {
        public readonly ConcurrentQueue<string> Authorized = new ConcurrentQueue<string>();

        public readonly ConcurrentQueue<comBizNodeInfo> Vehicles = new ConcurrentQueue<comBizNodeInfo>();

        public readonly PRIREBEXNetParkBox Box = PRIREBEXNetParkBox.Instance();

        public readonly StandInProcess Controller;

        private class VehicleAdapter : PRIREBEXAdapterBase
        {
            private readonly BoxAndController m_owner;

            public VehicleAdapter(BoxAndController owner) { m_owner = owner; }

            public override QuateRix Process(QuateRix request)
            {
                // The context is cast to comBizNodeInfo without a check, so a different payload
                // under this name would throw here. The reply text includes the sender IP, and the
                // vehicle test waits for "收到 <ip>" in the controller's output.
                m_owner.Vehicles.Enqueue((comBizNodeInfo)request.Context);
                return new CResponse { Result = 0, ResultDescription = "收到 " + request.IP };
            }
        }

        public BoxAndController()
        {
            ContainerBuilder builder = new ContainerBuilder();
            // Registered under the name "8B0". The SDK looks adapters up by command name, so
            // vehicle messages from the controller reach this adapter only under that key.
            builder.RegisterInstance(new VehicleAdapter(this)).Named<PRIREBEXAdapterBase>("8B0");
            // Set before StartServer so the container is in place when the first controller
            // message arrives.
            PRIREBEXGlobalIOCSetting.Instance().Container = builder.Build();
            Box.InitTCPIP(false, 0x10, 0x20, "", true, null);
            PRIREBEXNetParkBox.SetAuthorizeCallback((ip, pass) => Authorized.Enqueue(ip + " " + pass));
            Box.setDeviceInfo(1, "127.0.0.1", "00:00:00:00:00:01");
            // StartServer is expected to return 1. Any other value fails the fixture and with it
            // every test in the class.
            Assert.Equal(1, Box.StartServer(8021, 204800));
            Controller = new StandInProcess("controller", "已启动");
        }

        public void Dispose()
        {
            Controller.Dispose();
            // Runs after the controller process is killed, so the box closes its side last.
            Box.DisConnected();
        }
    }

    [Collection("PRIREBEX")]
    public class PrirebexSdkTests : IClassFixture<BoxAndController>
    {
        private readonly BoxAndController m_env;

        public PrirebexSdkTests(BoxAndController env)
        {
            m_env = env;
        }

        [Fact]
        public void CommandsReachTheControllerAndWhatItWasSetComesBack()
        {
            CRequest open = cvtProtocol775.cvtToRequest(new comRemoteOperate { deviceId = 1193046, command = enmAction.groupstart }, "127.0.0.2");
            comResultItemStatus status = m_env.Box.SendToController(open).Context as comResultItemStatus;
            Assert.Equal(enmRESULT.SUCCESS, status.status);
            Assert.True(m_env.Controller.WaitFor("收到 775"));

            prkParamGroup single = new prkParamGroup();
            single.Values["laneNo"] = 3;
            CRequest set = cvtProtocol731.cvtToRequest(new pctControllerParam { syscfgSingle = single }, "127.0.0.2");
            Assert.IsType<comResultItemStatus>(m_env.Box.SendToController(set).Context);
            // Reads the parameters back through 730 to show that the 731 write was kept on the
            // controller side, with laneNo 3 in and 3 out.
            pctControllerParam read = cvtProtocol730.cvtFromResponse(m_env.Box.SendToController(cvtProtocol730.cvtToRequest("127.0.0.2")));
            Assert.Equal(3, (int)read.syscfgSingle.Values["laneNo"]);

            Assert.Null(m_env.Box.SendToController(cvtProtocol775.cvtToRequest(new comRemoteOperate(), "127.0.0.9")));
        }

        [Fact]
        public void AVehicleAtTheControllerReachesTheAdapterRegisteredUnderItsCommand()
        {
            m_env.Controller.Type("enter 京A12345");
            Assert.True(m_env.Controller.WaitFor("收到 127.0.0.2"));
            comBizNodeInfo vehicle;
            Assert.True(m_env.Vehicles.TryDequeue(out vehicle));
            Assert.Equal("京A12345", vehicle.credentialNo);
            Assert.Equal(0, vehicle.entryExitType);
        }

        [Fact]
        public void EveryControllerConnectionIsReportedNotAuthorised()
        {
            // The send opens a connection to the controller. The box is expected to report it
            // through the authorise callback with false and never with true.
            m_env.Box.SendToController(cvtProtocol723.cvtToRequest(new comDeviceIdInfo(), "127.0.0.2"));
            Assert.Contains("127.0.0.2 False", m_env.Authorized);
            Assert.DoesNotContain("127.0.0.2 True", m_env.Authorized);
        }
    }
}
