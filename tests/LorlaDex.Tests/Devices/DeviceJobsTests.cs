/*
 * Runs device-side jobs of the box end to end against the test database. A shared fixture builds
 * the dependency container and starts a local helper process for uploads (port 8091) and downloads
 * (port 8090), and each test reads its results back from the helper's folder or from the database.
 * BoxWithUploadServer sets the global connection string, container and upload address before any
 * test resolves a use case. Tests that insert device and video-source rows remove them in finally
 * blocks. EnvironmentInfo holds global state, so the class joins the "Dependency" collection, and
 * xUnit does not run it in parallel with other classes in that collection.
 */
using Autofac;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.OperatorManage;
using LorlaDex.Entities.Utility;
using LorlaDex.Infrastructures.DB;
using LorlaDex.Infrastructures.Proxy.ExternInterface;
using LorlaDex.Infrastructures.Utility;
using LorlaDex.Tests.DB;
using LorlaDex.UseCases;
using LorlaDex.UseCases.EnterOutManage;
using LorlaDex.UseCases.Maintainance;
using Microsoft.CSharp;
using Moq;
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.IO.Compression;
using System.Threading;
using Xunit;

namespace LorlaDex.Tests.Devices
{
    /// <summary>
    /// 盒子的容器（数据库、代理、用例；界面为替身）与上传/下载服务器替身（127.0.0.1:8091 上传，:8090 下载）
    /// </summary>
    public sealed class BoxWithUploadServer : IDisposable
    {
        /// <summary>
        /// A fresh folder under the temp path for each fixture instance. The helper process stores
        /// uploaded files here and serves downloads from here, so tests find uploaded files in it
        /// and place files to be downloaded in it.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "upload-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Started by the constructor and disposed together with the fixture.
        /// </summary>
        public readonly StandInProcess Upload;

        /// <summary>
        /// A shared mock that is registered in the container. Tests add their own Setup calls to
        /// it, and those setups then apply to the code resolved from the container.
        /// </summary>
        public readonly Mock<IVideoView> VideoView = new Mock<IVideoView>();

        public BoxWithUploadServer()
        {
            // EnvironmentInfo is static, so this connection string and the container built below
            // stay in place for every test that shares them.
            EnvironmentInfo.ConnectString = BoxDatabase.Connect;
            ContainerBuilder builder = new ContainerBuilder();
            new DBDependencyRegistrar().Register(builder, null);
            new DependencyRegistrar().Register(builder, null);
            new UseCasesDependencyRegistrar().Register(builder, null);
            // Both views are registered as mock instances, so use cases that need a view can be
            // resolved without a user interface.
            builder.RegisterInstance(VideoView.Object).As<IVideoView>();
            builder.RegisterInstance(new Mock<IDeviceMonitorView>().Object).As<IDeviceMonitorView>();
            // Replaces the global container; everything resolved through
            // EnvironmentInfo.Dependency in these tests comes from this build.
            EnvironmentInfo.Dependency = new ContainerManager(builder.Build());
            // The upload address the box code uses, matching the upload port given to the helper
            // process below.
            EnvironmentInfo.UploadUrl = "http://127.0.0.1:8091";
            // The command line names the storage folder in quotes, since a temp path may contain
            // spaces, followed by the upload and download addresses.
            Upload = new StandInProcess("upload \"" + Folder + "\" http://127.0.0.1:8091 http://127.0.0.1:8090/", "upload: 存到");
        }

        public void Dispose()
        {
            Upload.Dispose();
        }
    }

    [Collection("Dependency")]
    public class DeviceJobsTests : IClassFixture<BoxWithUploadServer>
    {
        private readonly BoxWithUploadServer m_env;

        public DeviceJobsTests(BoxWithUploadServer env)
        {
            m_env = env;
        }

        [Fact]
        public void ASavedCameraLogsInAndPlaysInThePaneTheViewHandsOver()
        {
            string record = Path.Combine(m_env.Folder, "camera.log");
            // The code under test writes a record of its camera calls to the file named by
            // ELDETIA_NET_LOG. The asserts below read that record.
            Environment.SetEnvironmentVariable("ELDETIA_NET_LOG", record);
            EnvironmentInfo.CameraUser = "admin";
            EnvironmentInfo.CameraPassword = "12345";
            BoxDatabase.Sql("REPLACE INTO dev_device (ID, Name, IP, Mac, DeviceType, EnterOutType, IsParkingControll) VALUES (7340032, '视频控制机', '127.0.0.77', '00:11:22:70:00:00', 32, 2, 1);" +
                "DELETE FROM dev_video_source; INSERT INTO dev_video_source (CamreaIp, Name, IPAddress, DisplayIndex, MasterID, Channel) VALUES ('127.0.0.78', '入口相机', '127.0.0.77', 2, 7340032, 0);");
            // When the view receives a source, it assigns a window handle of 4240 plus the pane
            // index. For pane 2 that gives 4242, the wnd value asserted below.
            m_env.VideoView.Setup(v => v.SetSource(It.IsAny<VideoSource>(), It.IsAny<ParkingController>()))
                .Callback<VideoSource, ParkingController>((s, pc) => s.DisplayHandler = new IntPtr(4240 + s.DisplayIndex));

            try
            {
                EnvironmentInfo.Dependency.ResolveType<IHDMIScreen>().Connect();
            }
            finally
            {
                // Removes the rows even when Connect throws, so later tests start without this
                // controller.
                BoxDatabase.Sql("DELETE FROM dev_video_source; DELETE FROM dev_device WHERE ID = 7340032;");
            }

            string calls = File.ReadAllText(record);
            Assert.Contains("login 127.0.0.77 10502 admin", calls);
            Assert.Matches(@"play id=\d+ channel=0 wnd=4242", calls);
        }

        [Fact]
        public void TheWatermarkIsPostedAndThePictureIsKeptByTheUploadServer()
        {
            // A unique id keeps this test's picture records apart from those of other runs.
            string recordId = BoxDatabase.Unique("W");
            // The picture is kept under the same relative path inside the fixture folder, which is
            // what the next assert checks.
            CommHelper.ProcessPicture("water=京A12345 入口", "down/pic/20261211/1/7/7_101010.jpg", recordId, false, false);

            Assert.True(File.Exists(Path.Combine(m_env.Folder, "down", "pic", "20261211", "1", "7", "7_101010.jpg")));
            // An empty list of Fail records for this id shows that processing reported no failure.
            Assert.Empty(EnvironmentInfo.Dependency.ResolveType<IPictureProcessManager>().GetUnProcessImg(recordId, (int)ProcessImgStatus.Fail));

            // 任意信息作水印的重载同样印上水印
            Assert.Equal("down/pic/20261211/1/7/7_202020.jpg", CommHelper.ProcessPicture("京A12345 出口", "down/pic/20261211/1/7/7_202020.jpg"));
            // The file is polled for up to 10 seconds, which lets the upload finish after the call
            // has returned.
            Assert.True(SpinWait.SpinUntil(() => File.Exists(Path.Combine(m_env.Folder, "down", "pic", "20261211", "1", "7", "7_202020.jpg")), 10000));
        }

        /// <summary> 界面的上下文：投递的回调当场执行 </summary>
        private sealed class InlineContext : SynchronizationContext
        {
            /// <summary>
            /// Runs the callback synchronously on the calling thread, so work the code under test
            /// posts to the view is done before its call returns.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state)
            {
                d(state);
            }
        }

        [Fact]
        public void CamerasSyncedUnderAControllerTakeOnlyFreePanesAndAReplacedCameraCanBeSwitched()
        {
            // Every GetUIContext call returns the inline context, so view updates run immediately.
            m_env.VideoView.Setup(v => v.GetUIContext()).Returns(new InlineContext());
            // Controller 7340039 owns five video sources on panes 1 to 5. Controller 7340040 owns
            // two cameras (7340041 and 7340042) that have no video-source rows yet.
            BoxDatabase.Sql("REPLACE INTO dev_device (ID, ParentDeviceID, Name, IP, Mac, DeviceType, EnterOutType, IsParkingControll) VALUES " +
                "(7340039, 0, '视频控制机', '127.0.0.70', '', 32, 2, 1), (7340040, 0, '同步控制机', '127.0.0.80', '', 32, 2, 1), " +
                "(7340041, 7340040, '相机一', '127.0.0.81', '', 0, 0, 0), (7340042, 7340040, '相机二', '127.0.0.82', '', 0, 0, 0);" +
                "DELETE FROM dev_video_source; INSERT INTO dev_video_source (CamreaIp, Name, IPAddress, DisplayIndex, MasterID, Channel) VALUES " +
                "('127.0.0.71', '一', '127.0.0.70', 1, 7340039, 0), ('127.0.0.72', '二', '127.0.0.70', 2, 7340039, 0), ('127.0.0.73', '三', '127.0.0.70', 3, 7340039, 0), " +
                "('127.0.0.74', '四', '127.0.0.70', 4, 7340039, 0), ('127.0.0.75', '五', '127.0.0.70', 5, 7340039, 0);");
            IDeviceInfoManager devices = EnvironmentInfo.Dependency.ResolveType<IDeviceInfoManager>();
            IHDMIScreen monitor = EnvironmentInfo.Dependency.ResolveType<IHDMIScreen>();
            try
            {
                monitor.Connect();
                // 五个视频源、控制机下两台新相机：只有第六个窗口空着
                EnvironmentInfo.Dependency.ResolveType<UCMonitor>().SyncStartVideoMonitor(devices.GetByDeviceId(7340040));
                Assert.Equal("7340040 6", Convert.ToString(Cashier.LaneBox.Scalar("SELECT GROUP_CONCAT(CONCAT(MasterID, ' ', DisplayIndex)) FROM dev_video_source WHERE CamreaIp LIKE '127.0.0.8_'")));

                // 关掉一个视频源后重启，相机一换成新相机，再切换新相机的显示
                BoxDatabase.Sql("DELETE FROM dev_video_source WHERE CamreaIp='127.0.0.75'; UPDATE dev_device SET IP='127.0.0.83' WHERE ID=7340041");
                monitor.Connect();
                DeviceInfo camera = devices.GetAll().Find(d => d.ID == 7340041);
                EnvironmentInfo.Dependency.ResolveType<UCMonitor>().SyncStartVideoMonitor(camera);
                EnvironmentInfo.Dependency.ResolveType<UCMonitor>().SwitchVideoSource(camera, 6, new IntPtr(4299));
                Assert.Equal("127.0.0.83 6", Convert.ToString(Cashier.LaneBox.Scalar("SELECT GROUP_CONCAT(CONCAT(CamreaIp, ' ', DisplayIndex)) FROM dev_video_source WHERE CamreaIp LIKE '127.0.0.8_'")));
            }
            finally
            {
                // Removes all four devices (IDs 7340039 to 7340042) and every video source, even
                // when an assert above fails.
                BoxDatabase.Sql("DELETE FROM dev_video_source; DELETE FROM dev_device WHERE ID BETWEEN 7340039 AND 7340042;");
            }
        }

        [Fact]
        public void YesterdaysLogIsUploadedOnceUnderTheNameTheLoggerWrites()
        {
            DateTime yesterday = DateTime.Now.AddDays(-1);
            // Writing through the logger gives EnvironmentInfo.Log.LogFile a current file for the
            // name comparison below.
            EnvironmentInfo.Log.WriteInfoLog("今天的日志");
            // The path for yesterday comes from the logger itself, so the test writes exactly the
            // file the uploader looks up.
            File.WriteAllText(EnvironmentInfo.Log.LogFileOf(yesterday), "昨天的日志");
            ISetting setting = EnvironmentInfo.Dependency.ResolveType<ISetting>();
            // An empty last-upload date means no earlier upload is on record.
            setting.Set("LastUploadLogDate", "");

            EnvironmentInfo.Dependency.ResolveType<UCUploadLogs>().UploadYesterday();

            string name = Path.GetFileName(EnvironmentInfo.Log.LogFileOf(yesterday));
            // Today's and yesterday's names must agree from the ninth character on. Yesterday's
            // name therefore follows the logger's own pattern and differs at most in its first
            // eight characters.
            Assert.Equal(Path.GetFileName(EnvironmentInfo.Log.LogFile).Substring(8), name.Substring(8));
            // The helper keeps the file under log, then the box id, then its name, with its
            // content unchanged.
            Assert.Equal("昨天的日志", File.ReadAllText(Path.Combine(m_env.Folder, "log", EnvironmentInfo.BoxID.ToString(), name)));
            // The stored date becomes yesterday in yyyyMMdd form.
            Assert.Equal(yesterday.ToString("yyyyMMdd"), setting.Get("LastUploadLogDate"));
        }

        [Fact]
        public void AChargeStandardIsDownloadedAndSavedAndABadAddressFails()
        {
            IChargingStandardManager manager = EnvironmentInfo.Dependency.ResolveType<IChargingStandardManager>();
            // Kept so the finally block can put the stored standard back.
            ChargingStandardInfo before = manager.Get();
            string xml = "<ChargeStandard><Rule SealId=\"54\" FreeMinutes=\"15\" UnitMinutes=\"30\" UnitPrice=\"2.00\" DayCap=\"20.00\"/></ChargeStandard>";
            string name = BoxDatabase.Unique("std") + ".xml";
            // Written into the fixture folder, so the helper's download port serves it under the
            // same name.
            File.WriteAllText(Path.Combine(m_env.Folder, name), xml);
            UCChargingStandard standards = EnvironmentInfo.Dependency.ResolveType<UCChargingStandard>();
            try
            {
                Assert.True(standards.AddChargingStandardInfo(new ChargingStandardInfo { FeeNO = "F1", ConfigFilePath = "http://127.0.0.1:8090/" + name }));
                // The downloaded file is saved under CalcFreeXml beside the test binaries, with
                // its name and content unchanged.
                Assert.Equal(xml, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CalcFreeXml", name)));

                // A name the helper cannot serve makes AddChargingStandardInfo return false, and
                // the stored standard stays F1.
                Assert.False(standards.AddChargingStandardInfo(new ChargingStandardInfo { FeeNO = "F2", ConfigFilePath = "http://127.0.0.1:8090/none-" + name }));
                Assert.Equal("F1", manager.Get().FeeNO);
            }
            finally
            {
                // Restores the earlier standard, or deletes the one this test added when there was
                // none before.
                if (before != null) manager.SaveChargingStandard(before); else manager.DeleteChargingStandard(manager.Get());
            }
        }

        [Fact]
        public void AnUpgradeWritesItsArgumentsAndStartsTheUpdaterFromThePackage()
        {
            // 安装包：顶层目录下 programfiles/update 里的升级程序（这里是一个记下自己被启动的小程序）
            string package = Path.Combine(m_env.Folder, "pkg", "V9.0.0", "programfiles", "update");
            // V9.0.0 is the zip's top level, because CreateFromDirectory below zips the contents
            // of pkg without the pkg folder itself.
            Directory.CreateDirectory(package);
            string started = Path.Combine(m_env.Folder, "updater-started.txt");
            // Compiles a small updater that copies args.txt from its own folder into the started
            // file. Its output therefore shows which arguments were written beside the updater
            // before it ran.
            CompilerResults compiled = new CSharpCodeProvider().CompileAssemblyFromSource(
                new CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.Combine(package, "BraroLix.Tools.Updater.exe") },
                "class P { static void Main() { System.IO.File.WriteAllText(@\"" + started + "\", System.IO.File.ReadAllText(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, \"args.txt\"))); } }");
            Assert.Empty(compiled.Errors);
            string zip = Path.Combine(m_env.Folder, "V9.0.0.zip");
            ZipFile.CreateFromDirectory(Path.Combine(m_env.Folder, "pkg"), zip);
            Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "update"));
            // A second helper process serves the zip on port 8092 at the package path passed to
            // StartUpdate. The using block disposes it after the asserts.
            using (StandInProcess server = new StandInProcess("update \"" + zip + "\" http://127.0.0.1:8092/package/V9.0.0.zip", "update: serving"))
            {
                IUpdateServiceProxy proxy = EnvironmentInfo.Dependency.ResolveType<IUpdateServiceProxy>();
                // A true result does not wait for the updater to run. The loop below polls for up
                // to 20 seconds (200 × 100 ms).
                Assert.True(proxy.StartUpdate("V9.0.0", "http://127.0.0.1:8092/package/V9.0.0.zip", new OperatorInfo { OperatorNO = "0007", OperatorName = "张三" }));

                for (int i = 0; i < 200 && !File.Exists(started); i++) Thread.Sleep(100);
                string args = File.ReadAllText(started);
                // The arguments are JSON that carries the operator number and the new version.
                Assert.Contains("\"UserNo\":\"0007\"", args);
                Assert.Contains("\"NewVersion\":\"V9.0.0\"", args);
            }
        }

        [Fact]
        public void APackageWithAPasswordIsExtractedWithIt()
        {
            string source = Path.Combine(m_env.Folder, "locked");
            Directory.CreateDirectory(source);
            File.WriteAllText(Path.Combine(source, "readme.txt"), "V9.0.2");
            string zip = Path.Combine(m_env.Folder, "locked.zip");
            // With Password set, FastZip writes password-protected entries. Recursion is on, and a
            // null filter takes every file.
            new ICSharpCode.SharpZipLib.Zip.FastZip { Password = "pw9" }.CreateZip(zip, source, true, null);
            string target = Path.Combine(m_env.Folder, "unlocked");
            // Extracting with the same password restores readme.txt with its content.
            Assert.True(UpdateHelper.ExtractZip(zip, target, "pw9"));
            Assert.Equal("V9.0.2", File.ReadAllText(Path.Combine(target, "readme.txt")));
        }

        [Fact]
        public void AnUpgradeWhosePackageCannotBeDownloadedWritesAFailedResult()
        {
            string result = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "update", "result.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(result));
            // Deleting the file first keeps a result left by an earlier run from satisfying the
            // wait.
            File.Delete(result);
            try
            {
                IUpdateServiceProxy proxy = EnvironmentInfo.Dependency.ResolveType<IUpdateServiceProxy>();
                // StartUpdate returns true even for a package address that does not exist; the
                // failure is reported later through result.txt.
                Assert.True(proxy.StartUpdate("V9.0.1", "http://127.0.0.1:8092/package/none.zip", new OperatorInfo { OperatorNO = "0007", OperatorName = "张三" }));
                // Polls for up to 10 seconds (100 × 100 ms).
                for (int i = 0; i < 100 && !File.Exists(result); i++) Thread.Sleep(100);
                Assert.Contains("\"result\":1", File.ReadAllText(result));
            }
            finally
            {
                File.Delete(result);
            }
        }
    }
}
