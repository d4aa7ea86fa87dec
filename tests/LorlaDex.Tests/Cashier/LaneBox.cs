using Autofac;
using FenneTec.PRIREBEXHead;
using FenneTec.PRIREBEXNetBase;
using FenneTec.QuateRix;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.Utility;
using LorlaDex.Infrastructures.Utility;
using LorlaDex.Tests.DB;
using LorlaDex.UseCases.EnterOutManage;
using LorlaDex.UseCases.EnterOutManage.IView;
using Moq;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;

namespace LorlaDex.Tests.Cashier
{
    /// <summary>
    /// 本进程按盒子的方式建容器（程序目录里 LorlaDex 各程序集的注册器，界面换成记录所示内容的替身），
    /// 库里登记一台入口控制机（车道类型 Enter）与一台出口控制机（出口机，确认开闸），两台替身控制机各在自己的地址上；
    /// 车辆事件交给按 "8B0" 注册的适配器，如同控制机发来
    /// </summary>
    public sealed class LaneBox : IDisposable
    {
        public const uint EntryID = 1212001;

        public const uint ExitID = 1212002;

        public const string EntryIP = "127.0.0.12";

        public const string ExitIP = "127.0.0.13";

        /// <summary> 用例要界面显示的（应收、待确认、图片墙） </summary>
        public readonly BlockingCollection<AccountReveiveableViewInfo> Views = new BlockingCollection<AccountReveiveableViewInfo>();

        public readonly StandInProcess Entry;

        public readonly StandInProcess Exit;

        public LaneBox()
        {
            EnvironmentInfo.ConnectString = BoxDatabase.Connect;
            // 图片地址同盒子的设置（LorlaDex.Infrastructures.View.Main.exe.config）
            EnvironmentInfo.DownloadUrl = "http://127.0.0.1:8090/";
            EnvironmentInfo.UploadUrl = "http://127.0.0.1:8091";
            // The entry lane gets mode 1 and the exit lane 确认开闸. The charging standard row names
            // std.xml, which is written next.
            BoxDatabase.Sql(string.Format("REPLACE INTO dev_device (ID, Name, IP, Mac, DeviceType, EnterOutType, IsParkingControll) VALUES " +
                "({0}, '入口控制机', '{1}', '', 32, {2}, 1), ({3}, '出口控制机', '{4}', '', 32, {5}, 1);" +
                "REPLACE INTO dev_open_barrier_mode VALUES ({0}, 54, 1), ({3}, 54, {6}); REPLACE INTO par_charging_standard VALUES ('1', 'std.xml');",
                EntryID, EntryIP, (int)EnumDeviceEntryType.Enter, ExitID, ExitIP, (int)EnumDeviceEntryType.出口机, (int)EnumOpenBarrierMode.确认开闸));
            string xml = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CalcFreeXml");
            Directory.CreateDirectory(xml);
            // The rule behind every fee in the tests: 15 free minutes, 30-minute units at 2.00,
            // and at most 20.00 a day. The tests expect 18.00 for 260 minutes and 8.00 for 100
            // minutes.
            File.WriteAllText(Path.Combine(xml, "std.xml"), "<ChargeStandard><Rule SealId=\"54\" FreeMinutes=\"15\" UnitMinutes=\"30\" UnitPrice=\"2.00\" DayCap=\"20.00\"/></ChargeStandard>");

            ContainerBuilder builder = new ContainerBuilder();
            ITypeFinder typeFinder = new AppDomainTypeFinder(AppDomain.CurrentDomain.BaseDirectory);
            // Skips registrars in the test assembly, so CentreBox's view registrar is not run
            // here; the rest run in ascending Order.
            foreach (IDependencyRegistrar registrar in typeFinder.FindClassesOfType<IDependencyRegistrar>().Where(t => t.Assembly != GetType().Assembly)
                .Select(t => (IDependencyRegistrar)Activator.CreateInstance(t)).OrderBy(r => r.Order))
            {
                registrar.Register(builder, typeFinder);
            }
            Mock<INotifyMsg> view = new Mock<INotifyMsg>();
            // Every fee view the use cases show is queued in Views for NextView.
            view.Setup(v => v.ShowAccountReceiveableInfo(It.IsAny<AccountReveiveableViewInfo>())).Callback<AccountReveiveableViewInfo>(Views.Add);
            // Registered after all the registrars, so Autofac resolves this mock both as the
            // default INotifyMsg and under the name "lorladex".
            builder.RegisterInstance(view.Object).Named<INotifyMsg>("lorladex").As<INotifyMsg>();
            // Each remaining view interface gets an empty mock whose calls do nothing.
            View<INotifyWhenTrustee>(builder); View<INotifyMessage>(builder); View<IShowServerStatus>(builder); View<IShowParkingPlaceView>(builder);
            View<IDeviceMonitorView>(builder); View<IVideoView>(builder); View<IChargeView>(builder); View<IViewTrustee>(builder); View<IViewCancelTrustee>(builder);
            // From here on, Resolve in the tests and the use cases read this container.
            EnvironmentInfo.Dependency = new ContainerManager(builder.Build());

            Entry = new StandInProcess("controller " + EntryIP + " " + EntryID, "已启动");
            Exit = new StandInProcess("controller " + ExitIP + " " + ExitID, "已启动");
        }

        private static void View<T>(ContainerBuilder builder) where T : class
        {
            builder.RegisterInstance(new Mock<T>().Object).As<T>();
        }

        public static string Plate(string prefix)
        {
            // The prefix is followed by five digits from 10000 to 99998, for example 京A40213. The
            // generator is seeded from a new GUID so that plates made in quick succession do not
            // share a seed.
            return prefix + new Random(Guid.NewGuid().GetHashCode()).Next(10000, 99999);
        }

        /// <summary> 控制机报车辆到达：交给按命令 8B0 注册的适配器 </summary>
        public void Pass(bool enter, string plate)
        {
            // The request carries the lane's IP. Its context holds the device ID, the plate as
            // both credential and vehicle plate, and entryExitType 0 for entry or 1 for exit.
            CRequest request = new CRequest(PRIREBEXCommonHead.Head(0x8B0), enter ? EntryIP : ExitIP, 8021)
            {
                Context = new comBizNodeInfo
                {
                    deviceId = enter ? EntryID : ExitID,
                    credentialNo = plate,
                    vehicleInfo = new comVehicleInfo { plateNo = plate },
                    entryExitType = enter ? 0 : 1
                }
            };
            // The adapter registered under the name "8B0" processes the request on the calling
            // thread.
            EnvironmentInfo.Dependency.ResolveType<PRIREBEXAdapterBase>("8B0").Process(request);
        }

        /// <summary> 在场记录前移若干分钟（列与 Data） </summary>
        public static void Back(string plate, int minutes)
        {
            // Shifts both the EnterTime column and the EnterTime inside the JSON Data by the same
            // minutes, and only on the plate's open entries, so the two copies agree.
            BoxDatabase.Sql(string.Format("UPDATE rec_enter SET Data=JSON_SET(Data, '$.EnterTime', DATE_FORMAT(EnterTime - INTERVAL {1} MINUTE, '%Y-%m-%dT%H:%i:%s')), " +
                "EnterTime=EnterTime - INTERVAL {1} MINUTE WHERE Plate='{0}' AND WasGone=0", plate, minutes));
        }

        public AccountReveiveableViewInfo NextView(string plate)
        {
            AccountReveiveableViewInfo view;
            // Takes views in arrival order and discards other plates' views; it returns null once
            // 10 s pass with no view at all.
            while (Views.TryTake(out view, TimeSpan.FromSeconds(10)))
            {
                if (view.Plate == plate) return view;
            }
            return null;
        }

        /// <summary> 替身输出里含 text 的行数 </summary>
        public static int Lines(StandInProcess controller, string text)
        {
            return controller.Output.Split('\n').Count(x => x.Contains(text));
        }

        /// <summary> 等替身再打印一行含 text 的 </summary>
        public static bool WaitForAnother(StandInProcess controller, string text, int before)
        {
            // Polls every 100 ms for about 10 s until the count rises above before.
            for (int i = 0; i < 100 && Lines(controller, text) <= before; i++) System.Threading.Thread.Sleep(100);
            return Lines(controller, text) > before;
        }

        public static object Scalar(string sql)
        {
            return MySql.Data.MySqlClient.MySqlHelper.ExecuteScalar(EnvironmentInfo.ConnectString, sql);
        }

        public void Dispose()
        {
            Entry.Dispose();
            Exit.Dispose();
        }
    }
}
