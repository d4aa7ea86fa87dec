/*
 * Computes parking fees through an external calculator and stores bills. CreateBill and UpdateBill
 * both end in Calculate, which calls Fee once for the gross fee and again for a time-reduced fee.
 * It then subtracts the discounts and what earlier bills of the same entry already paid. Fee and
 * GetFreeMinutes share one static calculator under one lock, and both call Load first so the
 * calculator is reinitialized whenever the standard file changes. Saving a bill clears that
 * entry's temporary bill, and the Trace methods refresh Paid from rec_charge.
 */
using LorlaDex.Entities.CredentialManage;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.Utility;
using NewG3.Framework.Helper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ParkChargeStandardForCS;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace LorlaDex.Infrastructures.DB
{
    /// <summary>
    /// 账单：用计费组件（ParkChargeCalculator）按收费标准 XML 算费，账单存 rec_charge，算好未缴的存 rec_charge_temp。
    /// 收费标准取 par_charging_standard 的 ConfigFilePath，文件为程序目录 CalcFreeXml 下同名文件（UCChargingStandard 下载的）。
    /// 费用为负数时是错误码：-999 没有配置收费标准，-997 没有该套餐的收费标准，-995 收费组件初始化异常，-994 收费组件返回内存异常
    /// </summary>
    public class BillManage : AbsBillManage
    {
        /// <summary>
        /// Guards m_calculator and m_loadedXml across all instances and threads.
        /// </summary>
        private static readonly object m_lock = new object();
        private static ParkChargeCalculator m_calculator;
        /// <summary>
        /// Holds the loaded file's path followed by its last-write ticks; null means nothing valid
        /// is loaded.
        /// </summary>
        private static string m_loadedXml;

        public override Bill CreateBill(EnterInfo enterInfo, DateTime outTime, Discount[] discounts)
        {
            WithHoldInfo withHold = enterInfo.WithHold;
            // Without withhold info, the bill gets ReplaceDeduct 0 and the fixed limit and code
            // below. Without a credential, the plate is used as the credential number. The ID
            // prefix is BoxID as eight hex digits, so a BoxID of 26 gives "0000001A".
            Bill bill = new Bill
            {
                ID = StringHelper.GetUniqueId(EnvironmentInfo.BoxID.ToString("X8")),
                EnterInfo = enterInfo,
                CreateTime = DateTimeHelper.CurrentTime,
                BillType = EnumBillType.正常账单,
                ChargeType = EnumParkChargeType.正常收费,
                FeesTime = outTime,
                SetMeal = enterInfo.SetMeal,
                Discounts = (discounts ?? new Discount[0]).ToList(),
                CredentialNo = enterInfo.Credential != null ? enterInfo.Credential.No : enterInfo.Plate,
                CredentialType = enterInfo.Credential != null ? enterInfo.Credential.Type : EnumCredentialType.车牌,
                ChargeDeviceID = EnvironmentInfo.BoxID,
                ReplaceDeduct = withHold != null && withHold.IsSignatory == 1 ? 1 : 0,
                WithHoldLimit = withHold != null ? withHold.WithHoldLimit : 100,
                SignatoryCode = withHold != null ? withHold.SignatoryCode : 1007,
                AppUserId = withHold != null ? withHold.UserId : "",
                Remark = ""
            };
            return Calculate(bill);
        }

        /// <summary> 按账单的计费截止时间与优惠重新算费，返回新的账单 </summary>
        public override Bill UpdateBill(Bill bill)
        {
            // The JSON round trip creates a new Bill, so Calculate leaves the caller's object
            // unchanged.
            return Calculate(JsonConvert.DeserializeObject<Bill>(JsonConvert.SerializeObject(bill)));
        }

        private Bill Calculate(Bill bill)
        {
            // A bill without a set meal is charged with the temporary set meal.
            int sealId = bill.SetMeal != null ? bill.SetMeal.ID : SetMealManager.TempSetMealId;
            DateTime enterTime = bill.EnterInfo.EnterTime;
            string details;
            bill.Fees = Fee(sealId, enterTime, bill.FeesTime, out details);
            bill.ChargeDetails = details;
            if (bill.Fees < 0)
            {
                // A negative Fees is an error code. The amounts are zeroed, while Fees keeps the
                // code for the caller.
                bill.AccountReceivable = bill.AllPaid = bill.Benefit = bill.AllBenefit = 0;
                return bill;
            }
            // 时间减免：按减去的分钟重算，差额为优惠
            List<Discount> discounts = bill.Discounts ?? new List<Discount>();
            decimal minutes = discounts.Where(x => x.DiscountType == EnumDiscountType.时间减免).Sum(x => x.DiscountValue);
            DateTime reducedEnd = bill.FeesTime.AddMinutes(-(double)minutes);
            // Example: with Fees 20 and 60 minutes off, if the shorter stay costs 15 then reduced
            // is 15. With no time discount, reduced is Fees. A reduction that reaches back past
            // the entry time makes reduced 0.
            decimal reduced = minutes <= 0 ? bill.Fees : reducedEnd <= enterTime ? 0 : Fee(sealId, enterTime, reducedEnd, out details);
            // 金额减免：直接抵扣，不超过费用
            decimal money = discounts.Where(x => x.DiscountType == EnumDiscountType.金额减免).Sum(x => x.DiscountValue);
            // Continuing the example: the time benefit of 20-15=5 plus a money discount of 3 gives
            // 8. A money discount of 30 would be capped at the fee of 20. A negative reduced
            // value, which is an error code, is clamped to 0, so the time benefit becomes the
            // whole fee.
            bill.Benefit = bill.AllBenefit = Math.Min(bill.Fees, Math.Max(0, bill.Fees - Math.Max(0, reduced)) + money);
            // Sums only the other bills of the same entry, not this one.
            bill.Paid = PaidAmount(bill.EnterInfo.ID, bill.ID, false);
            bill.AllPaid = Math.Max(0, bill.Fees - bill.Benefit - bill.Derate);
            // Continuing with Derate 0, FreeMoney 0 and Paid 4: AllPaid is 12 and
            // AccountReceivable is 8. Neither can go below 0.
            bill.AccountReceivable = Math.Max(0, bill.AllPaid - bill.FreeMoney - bill.Paid);
            bill.AllFreeMoney = bill.FreeMoney;
            return bill;
        }

        /// <summary> 计费组件算出的费用（元），失败时为错误码 </summary>
        private static decimal Fee(int sealId, DateTime enterTime, DateTime outTime, out string details)
        {
            details = "";
            // A single lock covers both load and calculate, because the calculator is shared and
            // Load may reinitialize it.
            lock (m_lock)
            {
                decimal error = Load();
                if (error < 0)
                {
                    return error;
                }
                // Sends sealId and the two times as local "yyyy-MM-dd HH:mm:ss" text.
                string json = JsonConvert.SerializeObject(new
                {
                    sealId,
                    inTime = enterTime.ToString("yyyy-MM-dd HH:mm:ss"),
                    outTime = outTime.ToString("yyyy-MM-dd HH:mm:ss")
                });
                // details holds the calculator's raw reply, which is stored on the bill as
                // ChargeDetails.
                details = m_calculator.calculate(json, "");
                JObject result = JObject.Parse(details);
                // Only "0" yields a fee, parsed with invariant culture. Any code other than "102"
                // or "109", including a missing one, becomes -995.
                switch ((string)result["errorCode"])
                {
                    case "0": return decimal.Parse((string)result["fee"], CultureInfo.InvariantCulture);
                    case "102": return -997M;
                    case "109": return -994M;
                    default: return -995M;
                }
            }
        }

        /// <summary> 收费标准变了就重新初始化计费组件；返回 0 或错误码 </summary>
        private static decimal Load()
        {
            // Must be called while holding m_lock.
            ChargingStandardInfo standard = new ChargingStandardManager().Get();
            if (standard == null || string.IsNullOrEmpty(standard.ConfigFilePath))
            {
                return -999M;
            }
            // Only the text after the last '/' is used, so "x/y/std.xml" gives
            // CalcFreeXml\std.xml. A value with no '/' is used whole, since LastIndexOf returns
            // -1.
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CalcFreeXml", standard.ConfigFilePath.Substring(standard.ConfigFilePath.LastIndexOf('/') + 1));
            // The key changes whenever the file is rewritten, so a new standard downloaded under
            // the same name triggers init.
            string key = File.Exists(file) ? file + File.GetLastWriteTimeUtc(file).Ticks : null;
            if (key == null)
            {
                return -995M;
            }
            if (key != m_loadedXml)
            {
                // The calculator object is created once and reused; only init is repeated.
                if (m_calculator == null)
                {
                    m_calculator = new ParkChargeCalculator();
                }
                if (m_calculator.init(file) != 0)
                {
                    // Cleared so that the next call tries init again.
                    m_loadedXml = null;
                    return -995M;
                }
                m_loadedXml = key;
            }
            return 0;
        }

        /// <summary> 收费标准里该套餐的免费分钟 </summary>
        public override int GetFreeMinutes(int setMealId)
        {
            lock (m_lock)
            {
                if (Load() < 0)
                {
                    return 0;
                }
                // Takes the first rule whose sealId matches. A missing rule or a load error gives
                // 0 minutes.
                JToken rule = JObject.Parse(m_calculator.getChargeBaseInfo())["rules"].FirstOrDefault(x => (int)x["sealId"] == setMealId);
                return rule == null ? 0 : (int)rule["freeMinutes"];
            }
        }

        /// <summary> 该入场记录已缴的金额（不含 exceptId 这张账单），cloudOnly 时只算云支付 </summary>
        private static decimal PaidAmount(string enterId, string exceptId, bool cloudOnly)
        {
            // A null exceptId becomes "", because ID<>NULL matches no rows in SQL.
            object sum = DBManagerBase.Scalar("SELECT SUM(ActualPaid) FROM rec_charge WHERE EnterID=@enterId AND ID<>@exceptId" + (cloudOnly ? " AND IsCloudPay=1" : ""),
                new { enterId, exceptId = exceptId ?? "" });
            // A null sum counts as 0.
            return sum == null ? 0 : Convert.ToDecimal(sum);
        }

        private static int Save(Bill bill, bool synced)
        {
            PayMent pay = bill.Payment;
            // The bill is now being recorded, so the entry's pending temporary bill is removed
            // first.
            DBManagerBase.Execute("DELETE FROM rec_charge_temp WHERE EnterID=@enterId", new { enterId = bill.EnterInfo != null ? bill.EnterInfo.ID : null });
            // REPLACE INTO overwrites a row that conflicts on a unique key, so saving a bill that
            // is already stored updates it. The whole bill is also kept as JSON in Data, which
            // GetPaidBills reads back.
            return DBManagerBase.Execute("REPLACE INTO rec_charge (ID, EnterID, CredentialNo, CreateTime, Fees, ActualPaid, PayTypeID, IsCloudPay, Synced, Data) " +
                "VALUES (@ID, @EnterID, @CredentialNo, @CreateTime, @Fees, @ActualPaid, @PayTypeID, @IsCloudPay, @Synced, @Data)",
                new
                {
                    bill.ID,
                    EnterID = bill.EnterInfo != null ? bill.EnterInfo.ID : null,
                    bill.CredentialNo,
                    bill.CreateTime,
                    bill.Fees,
                    ActualPaid = pay != null ? pay.ActualPaid : 0,
                    PayTypeID = pay != null && pay.PayType != null ? pay.PayType.ID : 0,
                    IsCloudPay = pay != null && pay.PayType != null && pay.PayType.IsCloudPay,
                    Synced = synced,
                    Data = DBManagerBase.ToJson(bill)
                });
        }

        public override int Add(Bill bill)
        {
            // Add and SaveBill both store the bill as not yet synced; only Add returns the
            // affected row count.
            return Save(bill, false);
        }

        public override void SaveBill(Bill bill)
        {
            Save(bill, false);
        }

        public override bool SaveSyncChargeRecord(Bill bill)
        {
            // True when a row was written.
            return Save(bill, true) > 0;
        }

        /// <summary> 算好未缴的账单，每条入场记录留最新一张 </summary>
        public override void AddTempBill(Bill bill)
        {
            // Save deletes this row once the bill itself is stored.
            DBManagerBase.Execute("REPLACE INTO rec_charge_temp (EnterID, ID, AccountReceivable, CreateTime, Data) VALUES (@EnterID, @ID, @AccountReceivable, @CreateTime, @Data)",
                new { EnterID = bill.EnterInfo.ID, bill.ID, bill.AccountReceivable, bill.CreateTime, Data = DBManagerBase.ToJson(bill) });
        }

        public override List<string> GetChargeIdList(string enterId)
        {
            // Oldest first.
            return DBManagerBase.Query("SELECT ID FROM rec_charge WHERE EnterID=@enterId ORDER BY CreateTime", new { enterId }, r => r.GetString(0));
        }

        public override List<Bill> GetPaidBills(string enterId)
        {
            // Only bills that have an actual payment.
            return DBManagerBase.QueryData<Bill>("SELECT Data FROM rec_charge WHERE EnterID=@enterId AND ActualPaid>0 ORDER BY CreateTime", new { enterId });
        }

        /// <summary> 有云支付的账单且已缴多于账单所记时，更新账单的已缴与应收 </summary>
        public override bool TraceCloudBill(Bill bill)
        {
            // Requires some cloud payment on other bills, but TracePaid then counts every payment.
            if (PaidAmount(bill.EnterInfo.ID, bill.ID, true) <= 0)
            {
                return false;
            }
            return TracePaid(bill);
        }

        /// <summary> 本地（岗亭、缴费机）在账单之后又有缴费 </summary>
        public override bool TraceLocalBill(Bill bill)
        {
            return TracePaid(bill);
        }

        private static bool TracePaid(Bill bill)
        {
            decimal paid = PaidAmount(bill.EnterInfo.ID, bill.ID, false);
            // Returns false when nothing new was paid, leaving the bill unchanged.
            if (paid <= bill.Paid)
            {
                return false;
            }
            bill.Paid = paid;
            // Example: with AllPaid 12, FreeMoney 0, a recorded Paid of 4 and a new total of 10,
            // AccountReceivable becomes 2.
            bill.AccountReceivable = Math.Max(0, bill.AllPaid - bill.FreeMoney - paid);
            return true;
        }
    }
}
