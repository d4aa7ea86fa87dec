using FenneTec.PRIREBEXHead;
using FenneTec.PRIREBEXNetParkBox;
using FenneTec.QuateRix;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.EnterOutManage.Screen;
using LorlaDex.Entities.EnterOutManage.Trustee;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.Utility;
using LorlaDex.Infrastructures.DB;
using LorlaDex.Infrastructures.Proxy.ExternInterface;
using LorlaDex.Infrastructures.Utility;
using LorlaDex.Tests.DB;
using LorlaDex.UseCases;
using LorlaDex.UseCases.EnterOutManage;
using LorlaDex.UseCases.EnterOutManage.IView;
using Moq;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;
using Autofac;

namespace LorlaDex.Tests.Centre
{
    /// <summary>
    /// 盒子在自己的应用程序域里照程序的启动运行（注册器、区域车位监控、托管信息、CommunicationManager），
    /// 设备 SDK 的单例因此不与别的测试共用；界面是记录调用的替身
    /// </summary>
    public class CentreBox : MarshalByRefObject
    {
        /// <summary>
        /// Static in the box's domain; ViewCalls copies it out as an array each time it is asked.
        /// </summary>
        private static readonly ConcurrentQueue<string> m_viewCalls = new ConcurrentQueue<string>();

        /// <summary>
        /// Fee views from the window mock, consumed by UseCouponAndConfirm.
        /// </summary>
        private static readonly BlockingCollection<AccountReveiveableViewInfo> m_waiting = new BlockingCollection<AccountReveiveableViewInfo>();

        public class BoxTypeFinder : ITypeFinder
        {
            public IEnumerable<Type> FindClassesOfType<T>()
            {
                // Returns only those types from this fixed list that are assignable to T. The
                // box's container is therefore built from exactly these types, not from a scan of
                // the directory as in LaneBox.
                return new[] { typeof(DBDependencyRegistrar), typeof(ParkingBIZProcessRegistrar), typeof(DependencyRegistrar), typeof(UseCasesDependencyRegistrar),
                    typeof(ViewRegistrar), typeof(ScreenDependencyRegistrar), typeof(CommunicationManager) }.Where(t => typeof(T).IsAssignableFrom(t));
            }
        }

        /// <summary> 主窗口的替身：记下中心连接、车位、托管的显示 </summary>
        public class ViewRegistrar : IDependencyRegistrar
        {
            public void Register(ContainerBuilder builder, ITypeFinder typeFinder)
            {
                // A single mock implements every window interface. Each display call the tests
                // check is recorded as text, such as "ShowParkingPlace <area> <remaining>".
                Mock<INotifyMsg> view = new Mock<INotifyMsg>();
                view.Setup(v => v.ShowAccountReceiveableInfo(It.IsAny<AccountReveiveableViewInfo>())).Callback<AccountReveiveableViewInfo>(m_waiting.Add);
                view.As<IShowServerStatus>().Setup(v => v.ShowServerStatus(It.IsAny<bool>())).Callback<bool>(s => m_viewCalls.Enqueue("ShowServerStatus " + s));
                view.As<IShowParkingPlaceView>().Setup(v => v.ShowParkingPlace(It.IsAny<AreaParkingPlaceStatisticsInfo>()))
                    .Callback<AreaParkingPlaceStatisticsInfo>(a => m_viewCalls.Enqueue("ShowParkingPlace " + a.AreaInfo.No + " " + a.RemainParkingPlace));
                view.As<IViewTrustee>().Setup(v => v.RequestTrusteeConfirm(It.IsAny<RequestTrusteeConfirmInfo>()))
                    .Callback<RequestTrusteeConfirmInfo>(i => m_viewCalls.Enqueue("RequestTrusteeConfirm " + i.OperNo));
                view.As<IViewCancelTrustee>().Setup(v => v.CancelTrusteeConfirm(It.IsAny<RequestTrusteeConfirmInfo>()))
                    .Callback<RequestTrusteeConfirmInfo>(i => m_viewCalls.Enqueue("CancelTrusteeConfirm " + i.OperNo));
                view.As<INotifyWhenTrustee>();
                view.As<INotifyMessage>();
                view.As<IChargeView>();
                view.As<IDeviceMonitorView>();
                view.As<IVideoView>();
                // Registered as every view interface, so whichever view a use case resolves, it
                // gets this same mock.
                builder.RegisterInstance(view.Object).Named<INotifyMsg>("lorladex").As<INotifyMsg>().As<INotifyWhenTrustee>().As<INotifyMessage>()
                    .As<IShowServerStatus>().As<IShowParkingPlaceView>().As<IDeviceMonitorView>().As<IVideoView>().As<IChargeView>()
                    .As<IViewTrustee>().As<IViewCancelTrustee>();
            }

            public int Order
            {
                get { return 3; }
            }
        }

        public void Start(string connectString, string boxIP)
        {
            EnvironmentInfo.ConnectString = connectString;
            EnvironmentInfo.IP = boxIP;
            // 照片地址的前缀（盒子设置 DownloadUrl，只拼进记录，不访问）
            EnvironmentInfo.DownloadUrl = "http://" + boxIP + ":8090/";
            ITypeFinder typeFinder = new BoxTypeFinder();
            // The container must exist before UCMonitorComm and UCTrustee are resolved. Trustee
            // state is loaded from the database before the startup tasks run.
            DependencyManage.Instance().Initialize(typeFinder);
            EnvironmentInfo.Dependency.ResolveType<UCMonitorComm>().Start();
            EnvironmentInfo.Dependency.ResolveType<UCTrustee>().GetTrusteeInfoFromDB();
            DependencyManage.Instance().RunStartupTasks(typeFinder);
        }

        public string[] ViewCalls()
        {
            return m_viewCalls.ToArray();
        }

        public string Setting(string key)
        {
            // Reads a setting inside the box's domain; the fixture uses it to get CenterIP and
            // CalFeeUrl.
            return EnvironmentInfo.Dependency.ResolveType<ISetting>().Get(key);
        }

        /// <summary> 控制机报来一辆车（8B0），交给注册的适配器 </summary>
        public int VehicleArrives(string plate, uint deviceId, int entryExitType = 0)
        {
            // The address is empty and the port is 0 because the request goes straight to
            // PRIREBEXNetParkBox.Dispatch. The tests pass entryExitType 0 for the entry lane and 1
            // for the exit lane.
            CRequest request = new CRequest(PRIREBEXCommonHead.Head(0x8B0), "", 0)
            {
                Context = new comBizNodeInfo { deviceId = deviceId, credentialNo = plate, vehicleInfo = new comVehicleInfo { plateNo = plate }, entryExitType = entryExitType }
            };
            // Returns the dispatch result; the tests expect 0 for an accepted arrival.
            return PRIREBEXNetParkBox.Dispatch(request).Result;
        }

        /// <summary> 中心发来的一条通知（ContextNew 为 JSON），交给注册的适配器 </summary>
        public int Notice(ushort cmd, string json)
        {
            // Same dispatch, but with the JSON carried in ContextNew instead of a Context object;
            // the tests expect -1 when a notice cannot be handled.
            return PRIREBEXNetParkBox.Dispatch(new CRequest(PRIREBEXCommonHead.Head(cmd), "", 0) { ContextNew = json }).Result;
        }

        /// <summary> 窗口的"申请托管"：经 UCTrustee 向中心申请 </summary>
        public int RequestTrustee()
        {
            // Requests trustee with the box's own ID as the trustee number.
            return EnvironmentInfo.Dependency.ResolveType<UCTrustee>().RequestTrustee(new TrusteeInfo { TrusteeNo = EnvironmentInfo.BoxID.ToString(), Reason = "测试" });
        }

        /// <summary> 一条事件经 UCEvent 存下 </summary>
        public bool SaveEvent(string credentialNo)
        {
            // The credential number also serves as the event ID.
            return EnvironmentInfo.Dependency.ResolveType<UCEvent>().Save(new EventInfo { EventID = credentialNo, CredentialNo = credentialNo, EventTime = DateTime.Now, EventContent = "测试事件" });
        }

        /// <summary> 收费员给待确认的出场用优惠券（查券 865、UseCoupon），再按收现金确认：返回用券前、后的应收 </summary>
        public decimal[] UseCouponAndConfirm(string plate, string couponNo)
        {
            AccountReveiveableViewInfo view;
            // Skips waiting views of other plates; it stops at this plate's view or after 10 s
            // without any view.
            while (m_waiting.TryTake(out view, TimeSpan.FromSeconds(10)) && view.Plate != plate) { }
            UCRequestOut ucOut = EnvironmentInfo.Dependency.ResolveType<UCRequestOut>();
            // after keeps the original view unless UseCoupon's callback hands over a new one, so
            // with no callback both returned values are equal.
            AccountReveiveableViewInfo after = view;
            // Looks up the coupon for this pending exit with GetTicketStatus, then applies it with
            // UseCoupon.
            ucOut.UseCoupon(ucOut.GetTicketStatus(view.TaskID, couponNo, ""), view.TaskID, couponNo, (v, clear) => after = v);
            // Confirms the exit with the first pay type that is not a cloud pay.
            ucOut.OK(view.TaskID, new PayMent { PayTime = DateTime.Now, PayType = ucOut.GetSupportPayTypes().Find(x => !x.IsCloudPay) });
            // Returns the amounts before and after the coupon, for example 18.00 and 13.00 for a
            // 5.00 coupon.
            return new[] { view.AccountReceivable, after.AccountReceivable };
        }

        public bool TrusteeStatus()
        {
            return EnvironmentInfo.Dependency.ResolveType<UCTrustee>().GetTrusteeInfo().TrusteeStatus;
        }
    }

    /// <summary>
    /// 替身控制机（127.0.0.2，入口 1193046）、盒子（127.0.0.5，先启动）、替身中心（库里的 CenterIP 与 CalFeeUrl，后启动）
    /// </summary>
    public sealed class CentreFixture : IDisposable
    {
        public const uint EntryId = 1193046;

        public const uint ExitId = 1193047;

        public readonly string ConnectString = BoxDatabase.Connect;

        /// <summary>
        /// Area number unique to this fixture, so its place count and device link do not collide
        /// with other rows.
        /// </summary>
        public readonly string Area = BoxDatabase.Unique("A");

        public readonly DateTime Started = DateTime.Now.AddSeconds(-1);

        public readonly CentreBox Box;

        /// <summary>
        /// Written before the box starts; the tests expect the file to be gone once its result has
        /// been reported.
        /// </summary>
        public readonly string UpdateResult = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "update", "result.txt");

        public readonly StandInProcess Controller;

        public readonly StandInProcess Centre;

        public readonly StandInProcess ExitController;

        private readonly AppDomain m_domain;

        public CentreFixture()
        {
            Sql(string.Format("REPLACE INTO dev_device (ID, Name, IP, Mac, DeviceType, EnterOutType, IsParkingControll) VALUES ({0}, '入口控制机', '127.0.0.2', '00:11:22:12:34:56', 32, {1}, 1), " +
                "({2}, '出口控制机', '127.0.0.3', '00:11:22:12:34:57', 32, {3}, 1)", EntryId, (int)EnumDeviceEntryType.Enter, ExitId, (int)EnumDeviceEntryType.出口机));
            // Entry lane mode 1 and exit lane mode 0, followed by the same std.xml standard that
            // LaneBox uses.
            Sql("REPLACE INTO dev_open_barrier_mode VALUES (" + EntryId + ", 54, 1), (" + ExitId + ", 54, 0); REPLACE INTO par_charging_standard VALUES ('1', 'std.xml')");
            Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CalcFreeXml"));
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CalcFreeXml", "std.xml"),
                "<ChargeStandard><Rule SealId=\"54\" FreeMinutes=\"15\" UnitMinutes=\"30\" UnitPrice=\"2.00\" DayCap=\"20.00\"/></ChargeStandard>");
            // Removes any stored trustee state so the box starts without one.
            Sql("DELETE FROM sys_key_value_setting WHERE KeyID='TrusteeInfo'");
            // The area starts with 0 free places and holds only the entry lane.
            Sql("INSERT INTO area_parking_place (AreaNo, RemainParkingPlace) VALUES ('" + Area + "', 0)");
            Sql("INSERT INTO area_device VALUES ('" + Area + "', " + EntryId + ")");
            // 上次升级的结果（升级程序写下的），盒子启动后报中心
            Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "update"));
            // The upgrade result whose tagVersion V1.0.1 the centre is later expected to receive.
            File.WriteAllText(UpdateResult, "{\"result\":0,\"cerVersion\":\"V1.0.0\",\"tagVersion\":\"V1.0.1\",\"endTime\":\"2026-01-01 08:00:00\",\"reason\":\"\"}");
            Controller = new StandInProcess("controller", "已启动");
            ExitController = new StandInProcess("controller 127.0.0.3 " + ExitId, "已启动");
            // A separate domain with the same base directory and config file, so the box loads the
            // same assemblies and settings but keeps its own statics.
            m_domain = AppDomain.CreateDomain("box", null, new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile
            });
            // A proxy to the CentreBox in the new domain; every later call on Box is marshalled
            // into that domain.
            Box = (CentreBox)m_domain.CreateInstanceAndUnwrap(typeof(CentreBox).Assembly.FullName, typeof(CentreBox).FullName);
            Box.Start(ConnectString, "127.0.0.5");
            // 中心未启动时盒子报调试模式结果失败，记入同步任务
            Assert.True(Until(() => Count("SELECT COUNT(1) FROM task_data WHERE BusinessType='721_UP' AND CreateTime>=@start") > 0));
            Centre = new StandInProcess("centre " + Box.Setting("CenterIP") + " " + Box.Setting("CalFeeUrl"), "已启动");
            // 盒子每 3 秒重连一次，连上后以 702 请求上线
            Centre.WaitFor("收到 702");
        }

        public void Sql(string sql)
        {
            MySqlHelper.ExecuteNonQuery(ConnectString, sql);
        }

        public long Count(string sql)
        {
            // @start is always bound to Started; queries that do not use it simply ignore the
            // parameter.
            return Convert.ToInt64(MySqlHelper.ExecuteScalar(ConnectString, sql, new MySqlParameter("@start", Started)));
        }

        /// <summary> 在中心输入一行，等盒子对它的应答 </summary>
        public string Type(string line)
        {
            // Counts the replies first, so the wait below can tell a reply to this line from
            // earlier ones; the newest reply line is returned.
            int answered = Regex.Matches(Centre.Output, "盒子应答").Count;
            Centre.Type(line);
            Assert.True(Until(() => Regex.Matches(Centre.Output, "盒子应答").Count > answered));
            return Centre.Output.Split('\n').Last(l => l.StartsWith("盒子应答"));
        }

        public static bool Until(Func<bool> condition, int seconds = 20)
        {
            // Checks every 100 ms for the given seconds (20 by default) and returns the
            // condition's final value.
            for (int i = 0; i < seconds * 10 && !condition(); i++) Thread.Sleep(100);
            return condition();
        }

        public void Dispose()
        {
            Centre.Dispose();
            Controller.Dispose();
            ExitController.Dispose();
            // Removes the area rows this fixture added; the device rows and std.xml stay.
            Sql("DELETE FROM area_device WHERE AreaNo='" + Area + "'");
            Sql("DELETE FROM area_parking_place WHERE AreaNo='" + Area + "'");
            try
            {
                // An unload that cannot complete is ignored, so disposal still finishes.
                AppDomain.Unload(m_domain);
            }
            catch (CannotUnloadAppDomainException)
            {
            }
        }
    }

    /// <summary>
    /// Runs serially with the other classes in the PRIREBEX collection.
    /// </summary>
    [Collection("PRIREBEX")]
    public class CentreTests : IClassFixture<CentreFixture>
    {
        private readonly CentreFixture m_env;

        public CentreTests(CentreFixture env)
        {
            m_env = env;
        }

        private bool ViewShows(string call)
        {
            // Polls the window calls recorded in the box's domain for up to 20 s.
            return CentreFixture.Until(() => m_env.Box.ViewCalls().Contains(call));
        }

        private long Logs(string plate, string text)
        {
            // Counts business-log rows for the plate whose content contains the given text.
            return m_env.Count("SELECT COUNT(1) FROM rec_park_bll_logs WHERE CredentialNo='" + plate + "' AND Content LIKE '%" + text + "%'");
        }

        [Fact]
        public void BoxStartedBeforeTheCentre_GoesOnlineWhenTheCentreComesUp()
        {
            // The box started first still reaches the centre, and the window was shown the server
            // as down at some point.
            Assert.True(m_env.Centre.WaitFor("收到 702"));
            Assert.True(ViewShows("ShowServerStatus False"));
        }

        [Fact]
        public void NoticesQueuedWhileTheCentreWasDown_AreSentWhenItIsBack()
        {
            // The 721 and 712 notices queued while the centre was down both arrive, and the
            // upgrade's tag version is sent. The result file is then deleted, and no queued task
            // from this run is left unprocessed.
            Assert.True(m_env.Centre.WaitFor("收到 721"));
            Assert.True(m_env.Centre.WaitFor("收到 712"));
            Assert.Contains("\"version\":\"V1.0.1\"", m_env.Centre.Output);
            Assert.False(File.Exists(m_env.UpdateResult));
            Assert.True(CentreFixture.Until(() => m_env.Count("SELECT COUNT(1) FROM task_data WHERE BusinessType IN ('721_UP', '712_UP') AND CreateTime>=@start AND Processed=0") == 0));
        }

        [Fact]
        public void SavedEvent_IsUploadedToTheCentre()
        {
            // Keeps the first seven characters of a unique value so the plate has a plate-like
            // length.
            string plate = BoxDatabase.Unique("京E").Substring(0, 7);
            Assert.True(m_env.Box.SaveEvent(plate));
            // The centre receives 8C9 with the plate in it.
            Assert.True(m_env.Centre.WaitFor("收到 8C9"));
            Assert.Contains(plate, m_env.Centre.Output);
        }

        [Fact]
        public void TrusteeBusiness_ReachesOnlyTheLaneItNames()
        {
            string entryPlate = BoxDatabase.Unique("京T").Substring(0, 7), exitPlate = BoxDatabase.Unique("京T").Substring(0, 7);
            // One command names the entry lane and the other names the exit lane.
            m_env.Type("OpenGateByPersonFromCenter " + CentreFixture.EntryId + " " + entryPlate);
            m_env.Type("CorrectPlate " + CentreFixture.ExitId + " " + exitPlate);
            // Each plate is logged exactly once by the use case for its own lane, and never by the
            // other lane's use case.
            Assert.True(CentreFixture.Until(() => Logs(entryPlate, "UCRequestEnter收到") == 1 && Logs(exitPlate, "UCRequestOut收到") == 1));
            Assert.Equal(0, Logs(entryPlate, "UCRequestOut收到"));
            Assert.Equal(0, Logs(exitPlate, "UCRequestEnter收到"));
        }

        [Fact]
        public void FreePlacesFromTheCentre_GoToTheEntryControllerAndTheWindow()
        {
            // The box answers Result 0, passes the count to the entry controller (the area's only
            // device), and shows it in the window.
            Assert.Contains("\"Result\":0", m_env.Type("places " + m_env.Area + " 37"));
            Assert.True(m_env.Controller.WaitFor("收到 833 {\"count\":37}"));
            Assert.True(ViewShows("ShowParkingPlace " + m_env.Area + " 37"));
        }

        [Fact]
        public void AppointedPlate_EntersAsTheVisitor_AnotherPlateAsUsual()
        {
            string visitor = BoxDatabase.Unique("京V").Substring(0, 7), other = BoxDatabase.Unique("京V").Substring(0, 7), no = BoxDatabase.Unique("YY");
            // The appointment covers one plate only; the arrivals of both plates are accepted with
            // 0.
            m_env.Type("appointment " + visitor + " " + no);
            Assert.Equal(0, m_env.Box.VehicleArrives(visitor, CentreFixture.EntryId));
            Assert.Equal(0, m_env.Box.VehicleArrives(other, CentreFixture.EntryId));
            // The visitor's appointment reaches status 1, while the other plate enters the usual
            // way and has no appointment row.
            Assert.True(CentreFixture.Until(() => m_env.Count("SELECT COUNT(1) FROM crd_visitor_appointment WHERE AppointmentNo='" + no + "' AND Status=1") == 1));
            Assert.True(CentreFixture.Until(() => Logs(other, "UCRequestEnter收到") == 1));
            Assert.Equal(0, m_env.Count("SELECT COUNT(1) FROM crd_visitor_appointment WHERE Plate='" + other + "'"));
        }

        [Fact]
        public void TrusteeConfirmedBySeat_ShowsInTheWindow_AndTheCancelEndsIt()
        {
            // The centre receives 77E. The seat's confirm and cancel each appear in the window and
            // switch TrusteeStatus on and then off.
            Assert.Equal(0, m_env.Box.RequestTrustee());
            Assert.True(m_env.Centre.WaitFor("收到 77E"));
            m_env.Type("trustee admin 管理员");
            Assert.True(ViewShows("RequestTrusteeConfirm admin"));
            Assert.True(m_env.Box.TrusteeStatus());
            m_env.Type("untrustee admin 管理员");
            Assert.True(ViewShows("CancelTrusteeConfirm admin"));
            Assert.False(m_env.Box.TrusteeStatus());
        }

        [Fact]
        public void CloudPaymentFromTheCentre_IsSavedAsACloudBill()
        {
            string plate = BoxDatabase.Unique("京P").Substring(0, 7);
            m_env.Type("pay " + plate + " 12.50");
            // The centre's pay line turns into exactly one cloud charge row with 12.50 paid.
            Assert.True(CentreFixture.Until(() => m_env.Count("SELECT COUNT(1) FROM rec_charge WHERE CredentialNo='" + plate + "' AND IsCloudPay=1 AND ActualPaid=12.50") == 1));
        }

        [Fact]
        public void CloudCouponAtTheCashier_LowersTheWaitingExitsBill()
        {
            string plate = Cashier.LaneBox.Plate("京D");
            m_env.Type("places " + m_env.Area + " 37");   // 入口所在区域有空位
            // The centre creates a 5.00 coupon for the plate; its number (D followed by digits) is
            // read from the centre's output line.
            m_env.Type("discount " + plate + " 5.00");
            string no = Regex.Match(m_env.Centre.Output, @"优惠券 (D\d+)：" + plate).Groups[1].Value;
            m_env.Box.VehicleArrives(plate, CentreFixture.EntryId);
            // Waits for the entry row before back-dating it.
            Assert.True(CentreFixture.Until(() => m_env.Count("SELECT COUNT(1) FROM rec_enter WHERE Plate='" + plate + "'") == 1));
            // The same back-dating as LaneBox.Back: 260 minutes, which std.xml prices at 18.00.
            m_env.Sql("UPDATE rec_enter SET Data=JSON_SET(Data, '$.EnterTime', DATE_FORMAT(EnterTime - INTERVAL 260 MINUTE, '%Y-%m-%dT%H:%i:%s')), " +
                "EnterTime=EnterTime - INTERVAL 260 MINUTE WHERE Plate='" + plate + "' AND WasGone=0");
            m_env.Box.VehicleArrives(plate, CentreFixture.ExitId, 1);
            // 18.00 is due before the coupon and 13.00 after. The centre printed 收到 865, and the
            // charge row keeps both amounts.
            Assert.Equal(new[] { 18.00M, 13.00M }, m_env.Box.UseCouponAndConfirm(plate, no));
            Assert.True(m_env.Centre.WaitFor("收到 865"));
            Assert.Equal(1, m_env.Count("SELECT COUNT(1) FROM rec_charge WHERE CredentialNo='" + plate + "' AND Fees=18.00 AND ActualPaid=13.00"));
        }

        [Fact]
        public void VipPassOfASpecialVehicleWithNoCredential_OpensTheGateWithinItsValidityOnly()
        {
            string plate = BoxDatabase.Unique("京W").Substring(0, 7);
            string expired = BoxDatabase.Unique("京W").Substring(0, 7);
            // One special vehicle is valid from yesterday to tomorrow; the other's validity ended
            // yesterday.
            m_env.Sql("INSERT INTO crd_special_vehicle (Plate, StartTime, EndTime) VALUES ('" + plate + "', NOW() - INTERVAL 1 DAY, NOW() + INTERVAL 1 DAY), " +
                "('" + expired + "', NOW() - INTERVAL 10 DAY, NOW() - INTERVAL 1 DAY)");
            // Only the vehicle still within its validity gets Result 0 and a rec_vip_pass row.
            Assert.Contains("\"Result\":0", m_env.Type("vip " + CentreFixture.EntryId + " " + plate));
            Assert.Equal(1, m_env.Count("SELECT COUNT(1) FROM rec_vip_pass WHERE Plate='" + plate + "'"));
            Assert.DoesNotContain("\"Result\":0", m_env.Type("vip " + CentreFixture.EntryId + " " + expired));
            Assert.Equal(0, m_env.Count("SELECT COUNT(1) FROM rec_vip_pass WHERE Plate='" + expired + "'"));
        }

        [Fact]
        public void Notice_TheUseCaseCannotTake_IsAnsweredAsFailure()
        {
            // A notice naming device 999 and a notice whose body is not JSON both come back as -1.
            Assert.Equal(-1, m_env.Box.Notice(0x8DD, "{\"DeviceId\":999,\"Plate\":\"京X00000\"}"));
            Assert.Equal(-1, m_env.Box.Notice(0x8D2, "不是 JSON"));
        }
    }
}
