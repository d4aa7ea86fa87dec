using Autofac;
using LorlaDex.Entities.CredentialManage;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.EnterOutManage.Screen;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.Utility;
using LorlaDex.Infrastructures.DB;
using LorlaDex.Infrastructures.Utility;
using LorlaDex.Tests.DB;
using LorlaDex.UseCases.EnterOutManage;
using LorlaDex.UseCases.Maintainance;
using Moq;
using System;
using Xunit;

namespace LorlaDex.Tests.Screen
{
    /// <summary>
    /// 盒子这一边：设置 Led_控制机ID 里的屏由启动任务按插件编号建好并打开，车道的语音屏显同时显示在屏上，退出时关闭
    /// </summary>
    [Collection("Dependency")]
    public class ScreenBoxTests
    {
        private const uint LaneId = 4660001;

        /// <summary> 颜色科技网络控制卡（编号 10）：入口提示的临时车三行在 y=0，入口车满的包时车三行在 y=16 </summary>
        private const string Screens = "[{\"Order\":10,\"Params\":{\"COMIP\":\"127.0.0.8\",\"Width\":128},\"RowParams\":["
            + "{\"ShowType\":1,\"SpecifiedCardType\":1,\"AreaWidth\":128,\"AreaY\":0},{\"ShowType\":1,\"SpecifiedCardType\":1,\"AreaWidth\":128,\"AreaY\":0},"
            + "{\"ShowType\":1,\"SpecifiedCardType\":1,\"AreaWidth\":128,\"AreaY\":0},{\"ShowType\":3,\"SpecifiedCardType\":2,\"AreaWidth\":128,\"AreaY\":16},"
            + "{\"ShowType\":3,\"SpecifiedCardType\":2,\"AreaWidth\":128,\"AreaY\":16},{\"ShowType\":3,\"SpecifiedCardType\":2,\"AreaWidth\":128,\"AreaY\":16}]}]";

        [Fact]
        public void LaneScreensOpenAtStartShowTheLaneLinesByShowTypeAndVehicleKindAndCloseAtExit()
        {
            using (LedStandIn device = new LedStandIn("127.0.0.8"))
            {
                BoxDatabase.Use();
                // REPLACE keeps the setup repeatable if an earlier run left rows behind. The
                // setting key is Led_ followed by the lane id.
                BoxDatabase.Sql(string.Format("REPLACE INTO dev_device (ID, Name, IP, DeviceType, EnterOutType, IsParkingControll) VALUES ({0}, '屏测试入口', '127.0.0.9', 32, 1, 1);"
                    + "REPLACE INTO sys_key_value_setting (KeyType, KeyID, ValueText) VALUES ('0', 'Led_{0}', '{1}')", LaneId, Screens));
                try
                {
                    ContainerBuilder builder = new ContainerBuilder();
                    new DBDependencyRegistrar().Register(builder, null);
                    // Screen plugin types are discovered from the assemblies in the test output
                    // folder.
                    new ScreenDependencyRegistrar().Register(builder, new AppDomainTypeFinder(AppDomain.CurrentDomain.BaseDirectory));
                    // A bare mock replaces the controller proxy, so no parking controller is
                    // contacted.
                    builder.RegisterInstance(new Mock<IParkingControllerProxy>().Object);
                    builder.RegisterType<UCDisplayAndSoundData>();
                    builder.RegisterType<UCDisplayAndSound>();
                    // A static container: ScreenStartupTask and every ResolveType call below read
                    // it, so it must be assigned first.
                    EnvironmentInfo.Dependency = new ContainerManager(builder.Build());
                    new ScreenStartupTask().Execute();

                    ParkingController lane = EnvironmentInfo.Dependency.ResolveType<IDeviceInfoManager>().GetByDeviceId(LaneId);
                    UCDisplayAndSound sound = EnvironmentInfo.Dependency.ResolveType<UCDisplayAndSound>();
                    // The welcome call must light the rows at y=0. The test waits for row 2 there,
                    // then checks the geometry of row 1 and that the combined text arrived intact.
                    sound.SoundWelcomeIn(new EnterInfo { ParkingController = lane, Plate = "京A12345", SetMeal = new SetMealInfo { SetMealType = EnumSetMealType.常时段 } });
                    Assert.True(device.Process.WaitFor("1180Net 行2 x=0 y=0"), device.Process.Output);
                    Assert.Contains("1180Net 行1 x=0 y=0 宽=128 高=16", device.Process.Output);
                    Assert.Contains("长度对：京A12345欢迎光临", device.Process.Output);

                    // NoVacancy with a 某月 set meal must select the rows at y=16 instead.
                    sound.SoundSimpleIn(EnumSound.NoVacancy, new VehiclePassInfo
                    {
                        Controller = lane, Vehicle = new Vehicle { Plate = "京B54321" }, EventTime = DateTime.Now, SetMealInfo = new SetMealInfo { SetMealType = EnumSetMealType.某月 }
                    });
                    Assert.True(device.Process.WaitFor("1180Net 行1 x=0 y=16"), device.Process.Output);

                    EnvironmentInfo.Dependency.ResolveType<LedScreenManager>().Close();
                    // Waits up to 5 seconds for the output to end with the closing bytes of a
                    // frame before it takes the last line.
                    for (int i = 0; i < 50 && !device.Process.Output.TrimEnd().EndsWith("E8 04]"); i++) System.Threading.Thread.Sleep(100);
                    string[] lines = device.Process.Output.TrimEnd().Split('\n');
                    Assert.StartsWith("1180Net 清屏", lines[lines.Length - 1]);
                }
                finally
                {
                    BoxDatabase.Sql(string.Format("DELETE FROM dev_device WHERE ID={0}; DELETE FROM sys_key_value_setting WHERE KeyID='Led_{0}'", LaneId));
                }
            }
        }
    }
}
