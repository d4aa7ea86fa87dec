/*
 * Drives UCDeviceStatus with a mocked device manager and a real StateManager. It checks that
 * controller state changes update the buffer the use case holds and notify the registered
 * observers, and that a centre connection clears the login flag and informs the view.
 */
using LorlaDex.Entities.Maintainance;
using LorlaDex.UseCases.Maintainance;
using Moq;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace LorlaDex.Tests.Domain
{
    public class DeviceStatusTests
    {
        [Fact]
        public void ControllerConnectionAndAuthorisationChangesReachTheBufferAndTheObservers()
        {
            Mock<IDeviceInfoManager> devices = new Mock<IDeviceInfoManager>();
            devices.Setup(d => d.GetAllParkingControllers()).Returns(new List<ParkingController>
            {
                new ParkingController { ID = 1, IP = "127.0.0.2", Name = "入口" },
                new ParkingController { ID = 2, IP = "127.0.0.3", Name = "出口" }
            });
            StateManager stateManager = new StateManager();
            List<string> seen = new List<string>();
            Mock<IObserver> observer = new Mock<IObserver>();
            // Each notification is recorded as IP, online flag and approval flag.
            observer.Setup(o => o.Update(It.IsAny<ParkingController>())).Callback<ParkingController>(c => seen.Add(c.IP + " " + c.IsOnLine + " " + c.IsApproved));
            stateManager.AddObserver(observer.Object);
            UCDeviceStatus status = new UCDeviceStatus(devices.Object, stateManager);

            status.SetControllerOnLine("127.0.0.2");
            status.SetControllerApproveState("127.0.0.2", false);
            status.SetControllerOffLine("127.0.0.3");
            status.SetControllerOnLine("127.0.0.9");

            // Four calls give three entries, because the unknown address is dropped. The approval
            // flag is already False on the first entry because it was never set.
            Assert.Equal(new[] { "127.0.0.2 True False", "127.0.0.2 True False", "127.0.0.3 False False" }, seen);
            ParkingController entry = status.GetBufferMemoryState().Single(c => c.ID == 1);
            Assert.True(entry.IsOnLine);
            status.SetControllerOffLine("127.0.0.2");
            Assert.False(status.GetBufferMemoryState().Single(c => c.ID == 1).IsOnLine);
            // The controller list is fetched once and then reused by every later call and buffer
            // read.
            devices.Verify(d => d.GetAllParkingControllers(), Times.Once());
        }

        [Fact]
        public void CentreComingOnlineClearsTheLoginFlagAndTellsTheView()
        {
            UCDeviceStatus status = new UCDeviceStatus(new Mock<IDeviceInfoManager>().Object, new StateManager());
            bool? shown = null;
            status.CenterConnectCallBack = s => shown = s;
            // SendLogin and ConnectCenter are static, so this state is shared with any other test
            // that uses them.
            UCDeviceStatus.SendLogin = true;

            status.SendDeviceStatus();

            Assert.True(UCDeviceStatus.ConnectCenter);
            Assert.False(UCDeviceStatus.SendLogin);
            // The view callback was called with false rather than being left at null.
            Assert.False(shown);
        }
    }
}
