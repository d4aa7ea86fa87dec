using Autofac;
using FenneTec.QuateRix;
using LorlaDex.Entities.CredentialManage;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Infrastructures.Proxy.ExternInterface;
using LorlaDex.Tests.Sdk;
using Moq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Xunit;
using ParkBox = FenneTec.PRIREBEXParkEntities.ParkBox;

namespace LorlaDex.Tests.Devices
{
    /// <summary>
    /// 盒子的控制机代理（容器里按代理的注册取得的 ParkingControllerProxy）对替身控制机（127.0.0.2）下命令：每类命令一次，设置后读回
    /// </summary>
    [Collection("PRIREBEX")]
    public class ControllerCommandsTests : IClassFixture<BoxAndController>
    {
        private readonly ParkingControllerProxy m_proxy;

        private readonly ParkingController m_controller = new ParkingController { ID = 1193046, IP = "127.0.0.2", Name = "入口控制机", Mac = "00:11:22:12:34:56", Type = "32" };

        public ControllerCommandsTests(BoxAndController env)
        {
            ContainerBuilder builder = new ContainerBuilder();
            // Autofac keeps the last registration, so the Moq object replaces any
            // IDeviceInfoManager from the registrar. The proxy then gets device data from the
            // mock's default returns instead of the database.
            new DependencyRegistrar().Register(builder, null);
            builder.RegisterInstance(new Mock<IDeviceInfoManager>().Object).As<IDeviceInfoManager>();
            m_proxy = builder.Build().Resolve<ParkingControllerProxy>();
        }

        [Fact]
        public void ASearchFindsTheControllerWithItsAddressAndNumber()
        {
            List<DeviceInfo> found = null;
            ManualResetEvent done = new ManualResetEvent(false);
            // The search answers through a callback. The event lets the test wait up to 5 seconds
            // for it, and if it does not fire in time the assert fails.
            m_proxy.SearchDevices(list => { found = list; done.Set(); });
            Assert.True(done.WaitOne(5000));
            DeviceInfo device = found.Single(d => d.IP == "127.0.0.2");
            Assert.Equal("00:11:22:12:34:56", device.Mac);
            Assert.Equal(0x12345600, (int)device.ID);
            Assert.Equal(0x12345600, m_proxy.GetControllerNo(device.Mac));
            // The dash-separated spelling of the same MAC is expected to give the same controller
            // number.
            Assert.Equal(0x12345600, m_proxy.GetControllerNo("00-11-22-12-34-56"));
        }

        [Fact]
        public void AnAddressChangeReachesOnlyTheControllerWithThatMac()
        {
            DeviceInfo device = new DeviceInfo { IP = "127.0.0.2", Mac = m_controller.Mac, Mask = "255.0.0.0", GateWay = "", Type = "32" };
            Assert.True(m_proxy.UpdateDeviceIP(device));
            // No controller has this MAC, so both the address change and the master-IP change are
            // expected to fail.
            device.Mac = "00:11:22:00:00:99";
            Assert.False(m_proxy.UpdateDeviceIP(device));
            Assert.False(m_proxy.UpdateDeviceMasterIP(device, "127.0.0.1"));
        }

        [Fact]
        public void TheTimeSetIsTheTimeRead()
        {
            Assert.Equal(0, m_proxy.SetTime(m_controller, new DateTime(2026, 1, 2, 3, 4, 5)));
            DateTime read = DateTime.MinValue;
            Assert.Equal(0, m_proxy.GetTime(m_controller, ref read));
            // The controller's clock keeps running between set and read, so the test allows up to
            // 10 seconds of drift.
            Assert.InRange(read, new DateTime(2026, 1, 2, 3, 4, 5), new DateTime(2026, 1, 2, 3, 4, 15));
        }

        [Fact]
        public void ParametersSetAreReadBack()
        {
            Assert.Equal(0, m_proxy.SetHttpServerParam(m_controller, new HTTPServerInfo { PhotoDir = "down/pic", UserName = "box" }));
            HTTPServerInfo http = null;
            Assert.Equal(0, m_proxy.GetHttpServerParam(m_controller, ref http));
            Assert.Equal("down/pic", http.PhotoDir);

            Assert.Equal(0, m_proxy.SetPassageRule(m_controller, new PassageRulesInfo { TempCarQuickExit = 7 }));
            PassageRulesInfo rules = null;
            Assert.Equal(0, m_proxy.GetPassageRule(m_controller, ref rules));
            Assert.Equal(7, rules.TempCarQuickExit);

            Assert.True(m_proxy.OpenGate(m_controller, EnumPassBarrierOpen.Front));
            // The gate parameters come back as JSON text. After a front open, they contain the
            // integer value of frontstart as "command".
            Assert.Contains("\"command\":" + (int)enmAction.frontstart, m_proxy.GetGateParam(m_controller.ID, m_controller));

            // Values go in through DeviceParams and come back through comDeviceParams, whose
            // fields have different, lower-case names.
            Assert.Equal(0, m_proxy.SetDeviceParam(m_controller, new DeviceParams { HTTPParam = new HTTPServerInfo { LogDir = "log7" }, LoadSpeakParam = new LoadSpeakerParam { TalkID1 = "3" } }));
            comDeviceParams deviceParams;
            Assert.Equal(0, m_proxy.GetDeviceParam(m_controller, out deviceParams));
            Assert.Equal("log7", deviceParams.httpParam.logDir);
        }

        [Fact]
        public void ChargeStandardsSetAreReadBack()
        {
            ParkBox.prkChargeStandardParam standard = new ParkBox.prkChargeStandardParam();
            // The standard is filled by key in its Values dictionary. "feeNO" reads back as FeeNO.
            standard.Values["feeNO"] = "F12";
            Assert.Equal(0, m_proxy.SetChargeStandard(m_controller, standard));
            ChargingStandardInfo info = null;
            Assert.Equal(0, m_proxy.GetChargingStandardInfo(m_controller, ref info));
            Assert.Equal("F12", info.FeeNO);

            Assert.Equal(0, m_proxy.SetChargeStandardSealTypeParam(m_controller, new List<ChargeStandardSealTypeParam> { new ChargeStandardSealTypeParam { SealID = 54 } }));
            List<ChargeStandardSealTypeParam> sealTypes = null;
            Assert.Equal(0, m_proxy.GetChargeStandardSealTypeParam(m_controller, ref sealTypes));
            Assert.Contains(sealTypes, s => s.SealID == 54);
        }

        [Fact]
        public void SettingsSentToAControllerThatDoesNotAnswerFail()
        {
            // Nothing is expected to answer at 127.0.0.9.
            ParkingController silent = new ParkingController { ID = 1193049, IP = "127.0.0.9", Name = "无应答控制机", Mac = "00:11:22:12:34:59", Type = "32" };
            Assert.Equal(1, m_proxy.SetChargeStandard(silent, new ParkBox.prkChargeStandardParam()));
            Assert.Equal(1, m_proxy.SetTicketParam(silent, new TicketParam { MasterTitle = "停车票" }));
            Assert.Equal(1, m_proxy.SetDeviceParam(silent, new DeviceParams { HTTPParam = new HTTPServerInfo(), LoadSpeakParam = new LoadSpeakerParam() }));
            Assert.Equal(1, m_proxy.SetDeviceListLoad(silent, new List<DeviceInfo> { new DeviceInfo { ID = 1, IP = "127.0.0.2", Name = "入口控制机" } }));
        }

        [Fact]
        public void ACredentialDownloadedIsFoundValidAndAnUnknownOneIsNot()
        {
            // A random plate means each run downloads a credential the controller has not stored
            // before. The slot covers all of 2026.
            CredentialInfo credential = new CredentialInfo
            {
                No = "粤B" + Guid.NewGuid().ToString("N").Substring(0, 5), Type = EnumCredentialType.车牌, State = EnumCredentialState.Valid,
                Owner = new PersonnelInfo { No = "P1", VirtualSlot = new List<VirtualSlotInfo> { new VirtualSlotInfo { StartDate = new DateTime(2026, 1, 1), EndDate = new DateTime(2026, 12, 31) } } }
            };
            // Results are Chinese status strings, so the test matches them by substring.
            Assert.Contains("下载成功", m_proxy.CredentialDownLoad(credential, m_controller, 0, true));
            Assert.Contains("状态为：正常，拥有权限", m_proxy.QueryCredential(credential, m_controller));

            // This plate was never downloaded, so the query reports it as not downloaded or
            // cancelled.
            credential.No = "粤B00000";
            Assert.Contains("未下载或已注销", m_proxy.QueryCredential(credential, m_controller));
        }

        [Fact]
        public void TheControllersHistoryAndStatusAreRead()
        {
            Assert.True(m_proxy.ReadDeviceHistory(m_controller, m_controller.ID).TotalCount > 0);
            DeviceStatusSnapInfo snap = m_proxy.ReadDeviceStatusSnapInfo(m_controller);
            Assert.Equal("127.0.0.2", snap.IP);
            Assert.True(snap.CpuInfo.Nucleus > 0);
        }
    }
}
