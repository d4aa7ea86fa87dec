/*
 * Runs the database managers and use cases against the test catalog. Each test calls
 * BoxDatabase.Use through the constructor, creates its own rows with unique keys or fixed IDs that
 * are safe to overwrite, and reads them back through the resolved managers. The tests cover four
 * areas: enter and exit records, credentials with their owners and set meals, devices and
 * open-barrier modes, and bill calculation from a charge-standard file. A last test checks that
 * one unreadable queued task does not block the ones after it.
 */
using LorlaDex.Entities.CredentialManage;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.Maintainance;
using FenneTec.QuateRix;
using LorlaDex.Entities.Task;
using LorlaDex.Entities.Utility;
using LorlaDex.UseCases.EnterOutManage;
using LorlaDex.UseCases.Task;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace LorlaDex.Tests.DB
{
    /// <summary>
    /// The tests share the static EnvironmentInfo container and connection string. Being in one
    /// collection keeps xUnit from running them in parallel with the other tests in that
    /// collection.
    /// </summary>
    [Collection("Dependency")]
    public class DatabaseTests
    {
        /// <summary>
        /// A fixed entry time lets the later lookups and bills use exact offsets, such as +3h, -1h
        /// and +130 min.
        /// </summary>
        private static readonly DateTime m_enterTime = new DateTime(2024, 3, 1, 8, 0, 0);

        public DatabaseTests()
        {
            BoxDatabase.Use();
        }

        /// <summary>
        /// Every enter uses set meal 54, which the bill test also uses as the rule's SealId.
        /// </summary>
        private static EnterInfo NewEnter(string plate, EnumDeviceEntryType entryType = EnumDeviceEntryType.大入口)
        {
            return new EnterInfo
            {
                ID = BoxDatabase.Unique("IN"),
                Plate = plate,
                Credential = new CredentialInfo { No = plate, Type = EnumCredentialType.车牌, Plate = plate },
                EnterOutType = (int)entryType,
                EnterTime = m_enterTime,
                SetMeal = EnvironmentInfo.Dependency.ResolveType<ISetMealManager>().GetByIndex(54)
            };
        }

        [Fact]
        public void EnterRecord_IsFoundWhileInside_AndSetWasGoneEndsIt_AndTheExitIsSaved()
        {
            UCEnterOutRecord records = new UCEnterOutRecord();
            IEnterManager enters = EnvironmentInfo.Dependency.ResolveType<IEnterManager>();
            string plate = BoxDatabase.Unique("粤B");
            EnterInfo enter = NewEnter(plate);

            Assert.True(records.AddEnterRec(enter));
            Assert.False(records.AddEnterRec(NewEnter(plate)));   // 已在场的凭证不再入场
            Assert.True(enters.CheckEntered(EnumCredentialType.车牌, plate));
            // The lookup at three hours after entry finds the record. The lookups below show that
            // another entry type, or a time before entry, finds nothing.
            EnterInfo found = enters.Get(EnumCredentialType.车牌, plate, EnumDeviceEntryType.大入口, m_enterTime.AddHours(3));
            Assert.Equal(enter.ID, found.ID);
            Assert.Equal(m_enterTime, found.EnterTime);
            Assert.Equal(54, found.SetMeal.ID);
            Assert.Null(enters.Get(EnumCredentialType.车牌, plate, EnumDeviceEntryType.小入口, m_enterTime.AddHours(3)));
            Assert.Null(enters.Get(EnumCredentialType.车牌, plate, EnumDeviceEntryType.大入口, m_enterTime.AddHours(-1)));

            OutInfo exit = new OutInfo { ID = BoxDatabase.Unique("OUT"), EnterInfo = found, CredentialNO = plate, Plate = plate, OutTime = m_enterTime.AddMinutes(130) };
            Assert.True(records.AddOutRec(exit));
            // Marking the enter as gone is what ends the "inside" state checked below. Saving the
            // exit alone is not asserted to do so.
            Assert.True(records.SetWasGone(enter.ID));

            Assert.False(enters.CheckEntered(EnumCredentialType.车牌, plate));
            Assert.Null(enters.Get(EnumCredentialType.车牌, plate));
            IOutInfoManager outs = EnvironmentInfo.Dependency.ResolveType<IOutInfoManager>();
            Assert.True(outs.IsOut(enter.ID));
            Assert.Equal(exit.OutTime, outs.GetOutInfoByEnterId(enter.ID).OutTime);
        }

        [Fact]
        public void Credential_BringsItsOwnerWithTheVirtualSlotAndSetMeal()
        {
            string plate = BoxDatabase.Unique("粤C"), personNo = BoxDatabase.Unique("P");
            // ON DUPLICATE KEY keeps set meal 901 insertable on every run. The slot and the
            // credential take the person's auto-assigned ID by selecting on the unique person
            // number. SealTempId 54 is the value ConvertToTempSetMeal is expected to return below.
            BoxDatabase.Sql($"INSERT INTO crd_set_meal (ID, SetMealType, NickName, SealTempId, FullDate) VALUES (901, {(int)EnumSetMealType.某月某天}, '月租A', 54, 1) ON DUPLICATE KEY UPDATE FullDate=1;" +
                $"INSERT INTO crd_person (No, Name) VALUES ('{personNo}', '张三');" +
                $"INSERT INTO crd_virtual_slot (PersonID, SetMealID, StartDate, EndDate, VehicleCount) SELECT ID, 901, '2024-01-01', '2024-12-31', 2 FROM crd_person WHERE No='{personNo}';" +
                $"INSERT INTO crd_credential (No, Type, Plate, PersonID) SELECT '{plate}', {(int)EnumCredentialType.车牌}, '{plate}', ID FROM crd_person WHERE No='{personNo}';");

            CredentialInfo credential = EnvironmentInfo.Dependency.ResolveType<ICredentialManager>().GetCredential(EnumCredentialType.车牌, plate, 0);
            Assert.Equal("张三", credential.Owner.Name);
            // Assert.Single also proves the owner has exactly the one slot inserted above.
            VirtualSlotInfo slot = Assert.Single(credential.Owner.VirtualSlot);
            Assert.Equal(2, slot.VehicleCount);
            Assert.Equal(new DateTime(2024, 12, 31), slot.EndDate);
            Assert.Equal(EnumSetMealType.某月某天, slot.SetMeal.SetMealType);
            Assert.Equal(personNo, EnvironmentInfo.Dependency.ResolveType<IPersonManager>().GetByCredentialNO(plate).No);

            ISetMealManager setMeals = EnvironmentInfo.Dependency.ResolveType<ISetMealManager>();
            Assert.Contains(setMeals.GetAllMonthMealHaveFullDate(), x => x.ID == 901);
            Assert.Equal(54, setMeals.ConvertToTempSetMeal(slot.SetMeal).ID);
            Assert.Equal(EnumSetMealType.常时段, setMeals.GetByIndex(54).SetMealType);
        }

        [Fact]
        public void Devices_ControllersCarryTheirSubDevicesAndOpenModes()
        {
            // REPLACE INTO with fixed IDs overwrites earlier runs. Device 9102 has parent 9101 and
            // IsParkingControll 0, so it should show up only as the sub-device and never among the
            // controllers. The open-mode row is given by column position: device, set meal, mode.
            BoxDatabase.Sql("REPLACE INTO dev_device (ID, ParentDeviceID, Name, IP, DeviceType, EnterOutType, IsParkingControll) VALUES " +
                $"(9101, 0, '东门入口', '127.0.0.1', 0, {(int)EnumDeviceEntryType.大入口}, 1), (9102, 9101, '东门相机', '127.0.0.2', {(int)enumDeviceType.CAMERA}, 0, 0);" +
                $"REPLACE INTO dev_open_barrier_mode VALUES (9101, 54, {(int)EnumOpenBarrierMode.Manual});");

            ParkingController controller = EnvironmentInfo.Dependency.ResolveType<IDeviceInfoManager>().GetByDeviceId(9101);
            Assert.Equal("东门入口", controller.Name);
            Assert.Equal(EnumDeviceEntryType.大入口, controller.EnterOutType);
            Assert.Equal("127.0.0.2", Assert.Single(controller.SubDeviceInfos).IP);
            Assert.DoesNotContain(EnvironmentInfo.Dependency.ResolveType<IDeviceInfoManager>().GetAllParkingControllers(), x => x.ID == 9102);
            // GetAll returns a collection indexed by controller ID, so [9101] picks the controller
            // inserted above.
            OpenBarrierModeInfo mode = Assert.Single(EnvironmentInfo.Dependency.ResolveType<IParkingControllerParamManager>().GetAll()[9101].OpenModelSet);
            Assert.Equal(EnumOpenBarrierMode.Manual, mode.OpenBarrierMode);
        }

        [Fact]
        public void Bill_ChargesByTheStandardsRule_FreeInsideTheFreeMinutes_AndCountsWhatWasPaid()
        {
            // The rule file goes under the test's base directory in CalcFreeXml. The standard
            // saved next shares the file name dbtest.xml, and the bills below expect this rule's
            // values.
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CalcFreeXml");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "dbtest.xml"),
                "<ChargeStandard><Rule SealId=\"54\" FreeMinutes=\"15\" UnitMinutes=\"30\" UnitPrice=\"2.00\" DayCap=\"20.00\" /></ChargeStandard>");
            EnvironmentInfo.Dependency.ResolveType<IChargingStandardManager>().SaveChargingStandard(new ChargingStandardInfo { FeeNO = "1", ConfigFilePath = "http://127.0.0.1/fee/dbtest.xml" });
            AbsBillManage bills = EnvironmentInfo.Dependency.ResolveType<AbsBillManage>();
            EnterInfo enter = NewEnter(BoxDatabase.Unique("粤D"));

            // 2 小时 10 分：超过免费 15 分钟，按 30 分钟 2 元向上取整 5 个单位
            Bill bill = bills.CreateBill(enter, m_enterTime.AddMinutes(130), new Discount[0]);
            Assert.Equal(10.00M, bill.Fees);
            Assert.Equal(10.00M, bill.AccountReceivable);
            Assert.Equal(15, bills.GetFreeMinutes(54));
            // Exactly 15 minutes falls inside the 15 free minutes, so nothing is charged.
            Assert.Equal(0M, bills.CreateBill(enter, m_enterTime.AddMinutes(15), new Discount[0]).Fees);
            // Two whole days hit the 20.00 day cap twice. The remaining 130 minutes cost 5 units ×
            // 2.00 = 10.00.
            Assert.Equal(20.00M + 20.00M + 10.00M, bills.CreateBill(enter, m_enterTime.AddDays(2).AddMinutes(130), new Discount[0]).Fees);
            // 时间减免 40 分钟：按 90 分钟计 6 元，优惠 4 元
            Bill discounted = bills.CreateBill(enter, m_enterTime.AddMinutes(130), new[] { new Discount { DiscountType = EnumDiscountType.时间减免, DiscountValue = 40 } });
            Assert.Equal(4.00M, discounted.Benefit);
            Assert.Equal(6.00M, discounted.AccountReceivable);

            // 缴清后存下，再出场只收之后的差额
            bill.Payment = new PayMent { ActualPaid = 10.00M, PayTime = m_enterTime.AddMinutes(130), PayType = new PayTypeInfo { ID = 13 } };
            Assert.True(new UCEnterOutRecord().AddBill(bill));
            Assert.Equal(new[] { bill.ID }, bills.GetChargeIdList(enter.ID));
            Assert.Equal(10.00M, Assert.Single(new UCEnterOutRecord().GetChargeRecordByEnterID(enter.ID)).Fees);
            // At 190 minutes, 7 units of 30 cost 14.00. Minus the 10.00 already paid, 4.00 is left
            // due.
            Bill later = bills.CreateBill(enter, m_enterTime.AddMinutes(190), new Discount[0]);
            Assert.Equal(14.00M, later.Fees);
            Assert.Equal(10.00M, later.Paid);
            Assert.Equal(4.00M, later.AccountReceivable);

            // 没有该套餐的收费标准
            enter.SetMeal = new SetMealInfo { ID = 77 };
            // Set meal 77 has no rule in the file. The test expects -997 as the fee rather than a
            // charge.
            Assert.Equal(-997M, bills.CreateBill(enter, m_enterTime.AddMinutes(130), new Discount[0]).Fees);
        }

        /// <summary>
        /// Send always reports success, so ProcessOnce only depends on whether each stored task can
        /// be read.
        /// </summary>
        private class Resender : TaskThreadManager
        {
            public Resender(string suffix) : base(suffix)
            {
            }

            protected override bool Send(CRequest request, TaskData task)
            {
                return true;
            }
        }

        [Fact]
        public void ATaskThatCannotBeReadDoesNotStopTheLaterOnes()
        {
            // A unique suffix keeps tasks from other runs out of GetUnProcessedData.
            string suffix = "_" + BoxDatabase.Unique("T");
            ITaskDataManager tasks = EnvironmentInfo.Dependency.ResolveType<ITaskDataManager>();
            tasks.AddData("{not a request", "8C0" + suffix, "1", 0);
            tasks.AddData(JsonConvert.SerializeObject(new CRequest(), FenneTec.QuateRix.QuateRix.WireSettings), "8C0" + suffix, "2", 0);
            // Of the two tasks, the test expects a count of 1 from one pass and exactly one task
            // still unprocessed.
            Assert.Equal(1, new Resender(suffix).ProcessOnce());
            Assert.Single(tasks.GetUnProcessedData(suffix));
        }
    }
}
