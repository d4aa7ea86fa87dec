using LorlaDex.Entities.CredentialManage;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.OperatorManage;
using LorlaDex.Entities.Utility;
using LorlaDex.Tests.DB;
using LorlaDex.UseCases.EnterOutManage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Xunit;

namespace LorlaDex.Tests.Cashier
{
    /// <summary>
    /// 主窗口“收费与操作”页所做的调用：收费员确认/免费/取消、图片墙选入场记录、软件入场、非机动车放行、凭证查询、业务日志
    /// </summary>
    [Collection("Dependency")]
    public class CashierTests : IClassFixture<LaneBox>
    {
        /// <summary>
        /// Built once by xUnit for this class and disposed after its last test. Its constructor has
        /// already replaced EnvironmentInfo.Dependency before any test runs. The "Dependency"
        /// collection makes xUnit run this class serially with the other classes in that
        /// collection.
        /// </summary>
        private readonly LaneBox m_box;

        public CashierTests(LaneBox box)
        {
            m_box = box;
        }

        /// <summary>
        /// Resolves from the global container, so the objects are the ones LaneBox registered,
        /// including its mock views.
        /// </summary>
        private static T Resolve<T>()
        {
            return EnvironmentInfo.Dependency.ResolveType<T>();
        }

        private static PayMent Cash()
        {
            // Payment used by OK and Free: the first supported pay type that is not a cloud pay.
            // List.Find gives null if every type is a cloud pay.
            return new PayMent { PayTime = DateTime.Now, PayType = Resolve<UCRequestOut>().GetSupportPayTypes().Find(x => !x.IsCloudPay) };
        }

        private static string Sql(string format, params object[] args)
        {
            // Formats the query with string.Format and returns the first column of the first row
            // as text. A missing row or NULL becomes an empty string, so checks compare against
            // strings such as "0" and "1".
            return Convert.ToString(LaneBox.Scalar(string.Format(format, args)));
        }

        /// <summary> 入场、停 260 分钟、出场：出口确认开闸，界面得到应收 </summary>
        private AccountReveiveableViewInfo ParkAndLeave(string plate, int minutes)
        {
            // The entry pass creates the open rec_enter row that Back and the exit pass need.
            m_box.Pass(true, plate);
            // Back only moves rows with WasGone=0 that already exist, so it must run between the
            // two passes; the exit is then billed for the given minutes.
            LaneBox.Back(plate, minutes);
            m_box.Pass(false, plate);
            // Returns this plate's view and discards views of other plates; it gives null if no
            // view arrives within 10 s.
            return m_box.NextView(plate);
        }

        [Fact]
        public void CashierConfirmsAPaidExit()
        {
            string plate = LaneBox.Plate("京A");
            AccountReveiveableViewInfo view = ParkAndLeave(plate, 260);
            // Under the std.xml rule (30-minute units at 2.00, cap 20.00), 260 minutes is billed
            // 18.00, which is nine units. The stay is shown as 4小时20分.
            Assert.Equal(18.00M, view.AccountReceivable);
            Assert.Equal("4小时20分", view.StayTimes);
            // The entry row already exists with type 1 before anything is confirmed at the exit.
            Assert.Equal("1", Sql("SELECT EnterOutType FROM rec_enter WHERE Plate='{0}'", plate));

            int opened = LaneBox.Lines(m_box.Exit, "收到 775");
            Resolve<UCRequestOut>().OK(view.TaskID, Cash());

            // After confirmation, the charge shows the full 18.00 paid, there is exactly one exit
            // row, and the entry is closed.
            Assert.Equal("18.00", Sql("SELECT ActualPaid FROM rec_charge WHERE CredentialNo='{0}'", plate));
            Assert.Equal("1", Sql("SELECT COUNT(1) FROM rec_out WHERE Plate='{0}'", plate));
            Assert.Equal("1", Sql("SELECT WasGone FROM rec_enter WHERE Plate='{0}'", plate));
            Assert.True(LaneBox.WaitForAnother(m_box.Exit, "收到 775", opened));
            Assert.True(m_box.Exit.WaitFor(plate + "一路顺风"));
        }

        [Fact]
        public void FreeOpensWithoutPaymentAndCancelKeepsTheCarIn()
        {
            string free = LaneBox.Plate("京F");
            // Free confirms the 100-minute exit without payment and records a reason text.
            Resolve<UCRequestOut>().Free(ParkAndLeave(free, 100).TaskID, Cash(), "人工免费");
            // Fees keep the computed 8.00 (four 30-minute units) while ActualPaid is 0.00. CONCAT
            // returns both values in one scalar.
            Assert.Equal("8.00 0.00", Sql("SELECT CONCAT(Fees, ' ', ActualPaid) FROM rec_charge WHERE CredentialNo='{0}'", free));
            Assert.Equal("1", Sql("SELECT WasGone FROM rec_enter WHERE Plate='{0}'", free));

            string cancelled = LaneBox.Plate("京C");
            // Cancel drops the pending exit: no exit row is written and the entry stays open.
            Resolve<UCRequestOut>().Cancel(ParkAndLeave(cancelled, 100).TaskID);
            Assert.Equal("0", Sql("SELECT COUNT(1) FROM rec_out WHERE Plate='{0}'", cancelled));
            Assert.Equal("0", Sql("SELECT WasGone FROM rec_enter WHERE Plate='{0}'", cancelled));
            // Checks the output as it is right after Cancel, without waiting.
            Assert.False(m_box.Exit.Output.Contains(cancelled + "一路顺风"));
        }

        [Fact]
        public void AWaitingEntryIsLetInOrCancelled()
        {
            // Puts the entry lane into 确认开闸 mode for this test only. The finally block writes back
            // the value 1 that LaneBox used, because the fixture is shared by the other tests in
            // the class.
            BoxDatabase.Sql(string.Format("REPLACE INTO dev_open_barrier_mode VALUES ({0}, 54, {1})", LaneBox.EntryID, (int)EnumOpenBarrierMode.确认开闸));
            try
            {
                // Two separate random plates, one to let in and one to cancel.
                string plate = LaneBox.Plate("京E"), cancelled = LaneBox.Plate("京E");
                m_box.Pass(true, plate);
                AccountReveiveableViewInfo view = m_box.NextView(plate);
                // In this mode the entry pass produces a view flagged EnterFlag, and no rec_enter
                // row exists until the cashier decides.
                Assert.True(view.EnterFlag);
                Assert.Equal("0", Sql("SELECT COUNT(1) FROM rec_enter WHERE Plate='{0}'", plate));
                Resolve<UCRequestEnter>().OK(view.TaskID);
                Assert.Equal("1", Sql("SELECT COUNT(1) FROM rec_enter WHERE Plate='{0}'", plate));
                Assert.True(m_box.Entry.WaitFor(plate + "欢迎光临"));

                m_box.Pass(true, cancelled);
                // Cancel on the second waiting entry leaves it with no rec_enter row.
                Resolve<UCRequestEnter>().Cancel(m_box.NextView(cancelled).TaskID);
                Assert.Equal("0", Sql("SELECT COUNT(1) FROM rec_enter WHERE Plate='{0}'", cancelled));
            }
            finally
            {
                BoxDatabase.Sql(string.Format("REPLACE INTO dev_open_barrier_mode VALUES ({0}, 54, 1)", LaneBox.EntryID));
            }
        }

        [Fact]
        public void PictureWallChoiceFinishesAnExitWhosePlateMatchesNoEntry()
        {
            string entered = LaneBox.Plate("京Z");
            // The plate as read at the exit is the entered plate with its last digit changed to 0,
            // or to 1 if it already ends in 0. For example, 京Z12345 is read as 京Z12340, so it
            // differs in exactly one character and matches no entry exactly.
            string read = entered.Substring(0, entered.Length - 1) + (entered.EndsWith("0") ? "1" : "0");
            m_box.Pass(true, entered);
            m_box.Pass(false, read);
            AccountReveiveableViewInfo wall = m_box.NextView(read);
            // With no exact entry, the exit's view comes flagged as a fuzzy match.
            Assert.True(wall.IsFuzzyMatch);

            // 窗口的做法：由全匹配起逐级放宽，选中的记录交给这次出场
            UCPictureWall pictureWall = Resolve<UCPictureWall>();
            // The full-match search finds nothing for the misread plate, so the search has to be
            // widened.
            Assert.Empty(pictureWall.GetFuzzyRecord(read, 1, (int)enumMatchMode.FullMatch, wall.OutInfo.OutTime));
            // ThreeMatch may return other candidates as well; Single picks exactly the entered
            // plate and fails if it appears zero times or more than once.
            EnterInfo chosen = pictureWall.GetFuzzyRecord(read, 1, (int)enumMatchMode.ThreeMatch, wall.OutInfo.OutTime).Single(x => x.Plate == entered);
            // The chosen entry is attached to the pending exit info, which is stored back in
            // ChargeBacklog under the exit's ID before MatchSuccessfulOut is called with it.
            wall.OutInfo.EnterInfo = chosen;
            ChargeBacklog.Set(wall.OutInfo.ID, wall.OutInfo);
            Resolve<UCRequestOut>().MatchSuccessfulOut(wall.OutInfo);
            // MatchSuccessfulOut leads to a new view for the read plate, which is then confirmed
            // like any cash exit.
            Resolve<UCRequestOut>().OK(m_box.NextView(read).TaskID, Cash());

            // The exit row points to the chosen entry's ID, and that entry is closed.
            Assert.Equal(chosen.ID, Sql("SELECT EnterID FROM rec_out WHERE Plate='{0}'", read));
            Assert.Equal("1", Sql("SELECT WasGone FROM rec_enter WHERE ID='{0}'", chosen.ID));
        }

        [Fact]
        public void FuzzyRecordsDifferFromThePlateInAtMostPrecisionCharacters()
        {
            // digits drops the two-character prefix; for example, 京Y12345 gives 12345.
            string plate = LaneBox.Plate("京Y"), digits = plate.Substring(2);
            // Four plates at known distances from plate. For 京Y12345: one is 京X12345 (one
            // character differs), two is 京X12340 (two characters differ), and longer is 京Y123458
            // (one extra character).
            string one = "京X" + digits, two = "京X" + digits.Substring(0, 4) + (digits.EndsWith("0") ? "1" : "0"), longer = plate + "8";
            DateTime now = DateTime.Now;
            foreach (string p in new[] { plate, one, two, longer })
            {
                // All four are inserted as open entries five minutes before the time later passed
                // to the query.
                Resolve<IEnterManager>().Add(new EnterInfo { ID = Guid.NewGuid().ToString("N"), Plate = p, EnterOutType = (int)EnumDeviceEntryType.大入口, EnterTime = now.AddMinutes(-5) });
            }
            UCPictureWall pictureWall = Resolve<UCPictureWall>();
            // Only the four test plates are kept, because entries from other tests may also match.
            // The result is sorted so it can be compared with sorted expectations.
            Func<int, int, List<string>> found = (ioType, precision) => pictureWall.GetFuzzyRecord(plate, ioType, precision, now)
                .Select(x => x.Plate).Where(x => new[] { plate, one, two, longer }.Contains(x)).OrderBy(x => x).ToList();

            // The test expects precision to act as the number of characters allowed to differ: 0
            // returns only the plate itself, 1 adds one, and 2 adds two.
            Assert.Equal(new[] { plate }, found(1, 0));
            Assert.Equal(new[] { plate, one }.OrderBy(x => x), found(1, 1));
            Assert.Equal(new[] { plate, one, two }.OrderBy(x => x), found(1, 2));
            // A plate of a different length is not returned even at precision 3.
            Assert.DoesNotContain(longer, found(1, 3));
            // With io type 3 instead of 1, none of the four entries is returned.
            Assert.Empty(found(3, 2));
        }

        [Fact]
        public void OperatorTypesThePlateOfAnUnreadVehicleAndItIsLetIn()
        {
            string plate = LaneBox.Plate("京U");
            // Entry pass with an empty plate, as for a vehicle whose plate was not read.
            m_box.Pass(true, "");
            // The entry controller as the container holds it, needed for the hand-built pass info.
            ParkingController lane = Resolve<IDeviceInfoManager>().GetAllParkingControllers().Single(x => x.ID == LaneBox.EntryID);
            // There is no record for the typed plate before the operator enters it.
            Assert.Null(Resolve<UCRequestEnterBySoftware>().GetInfoByPlate(plate));
            // Hands the typed plate to UCRecogniseFail as the operator's entry request on that
            // lane, made as admin.
            Resolve<UCRecogniseFail>().VehicleRequestEnter(new VehiclePassInfo
            {
                CredentialType = EnumCredentialType.车牌, CredentialNo = plate, Controller = lane,
                Vehicle = new Vehicle { Plate = plate, OriginalPlate = plate, Logo = "", VehicleColor = "" },
                EventTime = DateTime.Now, EnterOutType = (int)lane.EnterOutType, OperatorNo = "admin"
            });

            // The resulting entry row has type 1 and is still open.
            Assert.Equal("1 0", Sql("SELECT CONCAT(EnterOutType, ' ', WasGone) FROM rec_enter WHERE Plate='{0}'", plate));
            Assert.True(m_box.Entry.WaitFor(plate + "欢迎光临"));
            // Log type 0 mentions the plate, while type 1 returns an empty string for it.
            Assert.Contains(plate, Resolve<UCParkBllLogs>().GetLogs(plate, DateTime.Today, 0));
            Assert.Equal("", Resolve<UCParkBllLogs>().GetLogs(plate, DateTime.Today, 1));
        }

        [Fact]
        public void PrivilegedCarWithoutAPackageAndAnOfflineVisitorExitWithoutAnEntryAreRecorded()
        {
            // Builds a pass for the lane with the given controller ID, with a fresh serial number;
            // callers then set the direction and the event type.
            Func<uint, string, VehiclePassInfo> pass = (id, plate) => new VehiclePassInfo
            {
                CredentialType = EnumCredentialType.车牌, CredentialNo = plate, SerialNo = Guid.NewGuid().ToString("N"),
                Controller = Resolve<IDeviceInfoManager>().GetAllParkingControllers().Single(x => x.ID == id),
                Vehicle = new Vehicle { Plate = plate, OriginalPlate = plate, Logo = "", VehicleColor = "" }, EventTime = DateTime.Now, OperatorNo = "admin"
            };
            string vip = LaneBox.Plate("京V");
            VehiclePassInfo enter = pass(LaneBox.EntryID, vip);
            enter.EnterOutType = 1;
            enter.ParkEventType = EnumParkEventType.CarConstraintVip;
            // An entry of type CarConstraintVip through UCRequestEnter records exactly one entry
            // row, although no package rows were created for the plate.
            Resolve<UCRequestEnter>().VehicleRequestEnter(enter);
            Assert.Equal("1", Sql("SELECT COUNT(1) FROM rec_enter WHERE Plate='{0}'", vip));

            string visitor = LaneBox.Plate("京R");
            VehiclePassInfo exit = pass(LaneBox.ExitID, visitor);
            exit.EnterOutType = 2;
            exit.OfflineFlag = 1;
            exit.ParkEventType = EnumParkEventType.访客登记放行;
            // An offline exit of type 访客登记放行 saved through OfflineRecordSave gets an exit row,
            // although the plate never entered.
            Resolve<UCRequestOut>().OfflineRecordSave(exit);
            Assert.Equal("1", Sql("SELECT COUNT(1) FROM rec_out WHERE Plate='{0}'", visitor));
        }

        [Fact]
        public void FacePayWithNoAnswerAsksForPaymentAgain()
        {
            string plate = LaneBox.Plate("京M");
            AccountReveiveableViewInfo view = ParkAndLeave(plate, 260);
            // Face pay for the pending exit, looked up in ChargeBacklog by its TaskID, with auth
            // code "1". The failure must appear in log type 1 as 当面付失败.
            Resolve<UCRequestOut>().FacePayProcess(ChargeBacklog.Get(view.TaskID), new FacePayRequest { CarNO = plate, AuthCode = "1" }, view.TaskID);
            Assert.Contains("当面付失败", Resolve<UCParkBllLogs>().GetLogs(plate, DateTime.Today, 1));
        }

        [Fact]
        public void NonMotorVehiclePassOpensTheGateAndIsRecorded()
        {
            ParkingController lane = Resolve<IDeviceInfoManager>().GetAllParkingControllers().Single(x => x.ID == LaneBox.ExitID);
            // Takes a baseline count instead of expecting an absolute number, because the table
            // keeps rows from earlier runs.
            string before = Sql("SELECT COUNT(1) FROM rec_not_motor_vehicle WHERE DeviceID={0}", LaneBox.ExitID);
            int opened = LaneBox.Lines(m_box.Exit, "收到 775");

            Assert.True(Resolve<UCNotMotorVehicle>().RequestPass(new NotMotorVehiclePassInfo { ParkingController = lane, PassTime = DateTime.Now, Operator = Resolve<IOperator>().CurrentOperator }));

            Assert.Equal(int.Parse(before) + 1, int.Parse(Sql("SELECT COUNT(1) FROM rec_not_motor_vehicle WHERE DeviceID={0}", LaneBox.ExitID)));
            Assert.True(LaneBox.WaitForAnother(m_box.Exit, "收到 775", opened));
        }

        [Fact]
        public void RemoteOpeningRecordsAnEntryAtTheEntryLaneAndAnExitAtTheExitLane()
        {
            // Both queries find the lane through the controller ID stored inside the JSON Data
            // column, not through a plain column.
            string enters = "SELECT COUNT(1) FROM rec_enter WHERE EnterOutType={0} AND JSON_EXTRACT(Data, '$.ParkingController.ID')={1}";
            string outs = "SELECT COUNT(1) FROM rec_out WHERE JSON_EXTRACT(Data, '$.ParkingController.ID')={0}";
            // Baselines taken before the remote openings, since both tables also hold other tests'
            // rows.
            int entered = int.Parse(Sql(enters, 1, LaneBox.EntryID)), left = int.Parse(Sql(outs, LaneBox.ExitID));
            UCRemoteOperate remote = Resolve<UCRemoteOperate>();

            // Opening each lane remotely as admin must succeed.
            Assert.True(remote.RemoteOperate(new RemoteControlInfo { DeviceID = LaneBox.EntryID, OperatorNO = "admin" }));
            Assert.True(remote.RemoteOperate(new RemoteControlInfo { DeviceID = LaneBox.ExitID, OperatorNO = "admin" }));

            // Each opening adds one row in its own direction: a type 1 entry at the entry lane and
            // an exit at the exit lane. No type 2 entry may exist at the exit lane at all.
            Assert.Equal(entered + 1, int.Parse(Sql(enters, 1, LaneBox.EntryID)));
            Assert.Equal(left + 1, int.Parse(Sql(outs, LaneBox.ExitID)));
            Assert.Equal("0", Sql(enters, 2, LaneBox.ExitID));
        }

        [Fact]
        public void CredentialQueryFindsTheCredentialAndItsEntry()
        {
            string plate = LaneBox.Plate("京Q");
            // Creates the owner (INSERT IGNORE keeps an existing one) and a plate credential
            // linked to that owner's ID, both keyed by the plate.
            BoxDatabase.Sql(string.Format("INSERT IGNORE INTO crd_person (No, Name) VALUES ('{0}', '车主{0}'); REPLACE INTO crd_credential (No, Type, State, Plate, PersonID) " +
                "SELECT '{0}', {1}, 0, '{0}', ID FROM crd_person WHERE No='{0}'", plate, (int)EnumCredentialType.车牌));
            string id = Guid.NewGuid().ToString("N");
            // An entry carrying that credential, for GetEnterInfo to find later.
            Resolve<IEnterManager>().Add(new EnterInfo { ID = id, Plate = plate, Credential = new CredentialInfo { No = plate, Type = EnumCredentialType.车牌 }, EnterOutType = 1, EnterTime = DateTime.Now });

            UCUserCredentialQuery query = Resolve<UCUserCredentialQuery>();
            // Searching by the digits alone (12345 for 京Q12345) must return exactly one
            // credential, with its owner filled in.
            CredentialInfo credential = query.GetCredentialByCriticalInfo(plate.Substring(2)).Single();
            Assert.Equal("车主" + plate, credential.Owner.Name);
            // The credential's type and number lead back to the entry added above.
            Assert.Equal(id, query.GetEnterInfo(credential.Type, credential.No).ID);
        }

        /// <summary> 记下投递次数的调用者上下文 </summary>
        private sealed class CountingContext : SynchronizationContext
        {
            /// <summary>
            /// Incremented with Interlocked, since Post may be called from worker threads.
            /// </summary>
            public int Posts;

            public override void Post(SendOrPostCallback d, object state)
            {
                Interlocked.Increment(ref Posts);
                // base.Post still queues the callback to the thread pool, so counting does not
                // change what gets delivered.
                base.Post(d, state);
            }
        }

        [Fact]
        public void ASecondCloudPayWaitWaitsForTheFirstCarAndReportsOnTheCallersContext()
        {
            // Two cars waiting for cloud payment with amounts still due; only the first car's
            // amount is later set to 0.
            AccountReveiveableViewInfo first = new AccountReveiveableViewInfo { Plate = LaneBox.Plate("京Y"), AccountReceivable = 5M },
                second = new AccountReveiveableViewInfo { Plate = LaneBox.Plate("京Y"), AccountReceivable = 6M };
            List<string> judged = new List<string>(), sensed = new List<string>();
            UCWaitingForCloudPay wait = new UCWaitingForCloudPay();
            // Both hooks record which car they were called for. FuncIsHaveACar always answers
            // true, and FuncJudgeCloudPay returns the view unchanged.
            wait.FuncIsHaveACar = (enterFlag, v) => { lock (sensed) sensed.Add(v.Plate); return true; };
            wait.FuncJudgeCloudPay = v => { lock (judged) judged.Add(v.Plate); return v; };
            // The global wait flag is switched on for this test and restored in finally.
            bool waitFlag = EnvironmentInfo.WaitCloudPayFlag;
            EnvironmentInfo.WaitCloudPayFlag = true;
            try
            {
                wait.InitWaitPayThread(first);
                wait.Start();
                // Waits up to 5 s for the first car to be judged at least once.
                Assert.True(SpinWait.SpinUntil(() => { lock (judged) return judged.Count > 0; }, 5000));
                int n;
                // Remembers how many calls each hook has had so far; the entries recorded next are
                // checked below.
                lock (judged) n = judged.Count;
                int s;
                lock (sensed) s = sensed.Count;

                // 第一辆车还在等：第二辆车的等待排队，第一辆付款后才开始
                CountingContext context = new CountingContext();
                // The second wait is set up and started with the counting context as the thread's
                // current one. The context is reset to null right after.
                SynchronizationContext.SetSynchronizationContext(context);
                wait.InitWaitPayThread(second);
                wait.Start();
                SynchronizationContext.SetSynchronizationContext(null);
                // The first car's due amount drops to zero, as if it had paid.
                first.AccountReceivable = 0M;

                // Once the second car has been judged, the first call recorded after the snapshot
                // must still be for the first car in both hooks. The second car therefore was not
                // judged ahead of the first.
                Assert.True(SpinWait.SpinUntil(() => { lock (judged) return judged.Contains(second.Plate); }, 5000));
                lock (judged) Assert.Equal(first.Plate, judged[n]);
                lock (sensed) Assert.Equal(first.Plate, sensed[s]);
                // The test expects the second wait to post back through the context it was started
                // under at least once within 3 s.
                Assert.True(SpinWait.SpinUntil(() => context.Posts > 0, 3000));
            }
            finally
            {
                // Restores the flag and cancels the wait whether or not the assertions passed.
                EnvironmentInfo.WaitCloudPayFlag = waitFlag;
                wait.Cancel();
            }
        }
    }
}
