/*
 * Stores vehicle entry and exit records in the tables rec_enter and rec_out. Each record is saved
 * as a JSON Data blob plus a few key columns (credential, person, plate, times, flags) that the
 * queries filter and sort on, and every read rebuilds objects from Data alone. An entry row counts
 * as present while WasGone is 0. SetWasGone flips it to 1, and the rec_out queries tell whether an
 * entry or a plate has already left. Edits to the object go through Update, which rewrites only
 * Data, while the SetWasGone calls change only columns.
 */
using LorlaDex.Entities.CredentialManage;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.Maintainance;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorlaDex.Infrastructures.DB
{
    /// <summary>
    /// 入场记录（rec_enter）：在场的记录 WasGone=0，出场后置 1
    /// </summary>
    public class EnterManager : DBManagerBase, IEnterManager
    {
        /// <summary>
        /// Every query built from this prefix reads only the Data column, so the result is whatever
        /// ToJson stored at the last save or Update.
        /// </summary>
        private const string Select = "SELECT Data FROM rec_enter WHERE ";

        /// <summary>
        /// Add and SaveSyncEnterRecord share Save and differ only in the Synced value; the sync
        /// variant reports success as a positive count from Execute.
        /// </summary>
        public int Add(EnterInfo enterInfo)
        {
            return Save(enterInfo, false);
        }

        public bool SaveSyncEnterRecord(EnterInfo enterInfo)
        {
            return Save(enterInfo, true) > 0;
        }

        private int Save(EnterInfo info, bool synced)
        {
            // REPLACE INTO overwrites a row that clashes on a primary or unique key instead of
            // failing, and WasGone is always written as 0, so saving a record again makes it
            // present even if it was marked gone. Without a credential, the plate becomes
            // CredentialNo with type 车牌, and PersonID is 0 when there is no owner.
            return Execute("REPLACE INTO rec_enter (ID, CredentialNo, CredentialType, PersonID, Plate, EnterOutType, EnterTime, WasGone, Synced, Data) " +
                "VALUES (@ID, @No, @Type, @PersonID, @Plate, @EnterOutType, @EnterTime, 0, @Synced, @Data)",
                new
                {
                    info.ID,
                    No = info.Credential != null ? info.Credential.No : info.Plate,
                    Type = info.Credential != null ? info.Credential.Type : EnumCredentialType.车牌,
                    PersonID = info.Credential != null && info.Credential.Owner != null ? info.Credential.Owner.ID : 0,
                    info.Plate,
                    info.EnterOutType,
                    info.EnterTime,
                    Synced = synced,
                    Data = ToJson(info)
                });
        }

        public bool CheckEntered(EnumCredentialType type, string credentialNo)
        {
            // Counts only present rows for this exact number and type; any match gives true.
            return Convert.ToInt32(Scalar("SELECT COUNT(1) FROM rec_enter WHERE WasGone=0 AND CredentialNo=@credentialNo AND CredentialType=@type",
                new { type, credentialNo })) > 0;
        }

        /// <summary> 该凭证在某入口类型、某时间之前最近一条在场记录 </summary>
        public EnterInfo Get(EnumCredentialType type, string credentialNo, EnumDeviceEntryType entryType, DateTime time)
        {
            // The DESC order with LIMIT 1 picks the latest match, and FirstOrDefault gives null
            // when no row qualifies.
            return QueryData<EnterInfo>(Select + "WasGone=0 AND CredentialNo=@credentialNo AND CredentialType=@type AND EnterOutType=@entryType AND EnterTime<=@time ORDER BY EnterTime DESC LIMIT 1",
                new { type, credentialNo, entryType, time }).FirstOrDefault();
        }

        /// <summary> 中心的记录同步在本地库，取法同 Get </summary>
        public EnterInfo GetCenterOrDb(EnumCredentialType type, string credentialNo, EnumDeviceEntryType entryType, DateTime time)
        {
            // Runs the same query as Get; no other source is read here.
            return Get(type, credentialNo, entryType, time);
        }

        public EnterInfo Get(string plate)
        {
            // Matches the Plate column exactly, not CredentialNo, so a record whose plate differs
            // from its credential number is found only by its plate.
            return QueryData<EnterInfo>(Select + "WasGone=0 AND Plate=@plate ORDER BY EnterTime DESC LIMIT 1", new { plate }).FirstOrDefault();
        }

        public EnterInfo Get(EnumCredentialType type, string no)
        {
            return QueryData<EnterInfo>(Select + "WasGone=0 AND CredentialNo=@no AND CredentialType=@type ORDER BY EnterTime DESC LIMIT 1", new { type, no }).FirstOrDefault();
        }

        public EnterInfo GetEnterInfoByRecID(string recordId)
        {
            // Looks up by ID whatever WasGone is, so departed records are found too; Update and
            // GetOnlineCalcStateByInID rely on this.
            return QueryData<EnterInfo>(Select + "ID=@recordId", new { recordId }).FirstOrDefault();
        }

        /// <summary> 车牌在候选列表中的在场记录；ioType 1 为大场，其余为小场 </summary>
        public List<EnterInfo> GetFuzzyRecord(List<string> plates, int ioType, DateTime outTime)
        {
            // Returns early, so an empty candidate list never triggers the table read below.
            if (plates == null || plates.Count == 0)
            {
                return new List<EnterInfo>();
            }
            // Loads all present records of the chosen entrance up to outTime, then runs the match
            // in memory because '_' patterns are checked by IsLike rather than by SQL; the DESC
            // order carries through to the result.
            List<EnterInfo> list = QueryData<EnterInfo>(Select + "WasGone=0 AND EnterOutType=@type AND EnterTime<=@outTime ORDER BY EnterTime DESC",
                new { type = ioType == 1 ? EnumDeviceEntryType.大入口 : EnumDeviceEntryType.小入口, outTime });
            // A record is kept if its plate or its credential number fits any candidate. For
            // example, candidate 粤B_2345 keeps a record with plate 粤B12345.
            return list.Where(x => plates.Any(p => IsLike(x.Plate, p) || (x.Credential != null && IsLike(x.Credential.No, p)))).ToList();
        }

        /// <summary> 车牌与模糊车牌相符：等长，"_" 处任意一个字符 </summary>
        private static bool IsLike(string plate, string fuzzy)
        {
            // Lengths must match first because Zip stops at the shorter string. A null plate gives
            // false, and fuzzy must not be null.
            return plate != null && plate.Length == fuzzy.Length && plate.Zip(fuzzy, (c, f) => f == '_' || f == c).All(x => x);
        }

        public List<EnterInfo> GetNoPlate()
        {
            // Catches no-plate records both by the literal number '未识别' and by either of the two
            // credential types.
            return QueryData<EnterInfo>(Select + "WasGone=0 AND (CredentialNo='未识别' OR CredentialType IN (@a, @b)) ORDER BY EnterTime DESC",
                new { a = EnumCredentialType.未识别, b = EnumCredentialType.NoPlateCar });
        }

        /// <summary> 车牌含 plate、入场时间不早于 enterTime 的在场记录（两者为空时不限） </summary>
        public List<EnterInfo> GetRecordByCarNoAndEnterTime(string plate, string enterTime)
        {
            DateTime time;
            // An empty, null or unparsable enterTime falls back to DateTime.MinValue, so the time
            // condition admits every record.
            if (!DateTime.TryParse(enterTime, out time))
            {
                time = DateTime.MinValue;
            }
            // The plate is wrapped in % for a substring match, so B123 becomes %B123% and matches
            // 粤B12345. A null plate becomes %%, which matches any non-null Plate, and a % or _
            // inside the plate acts as a wildcard.
            return QueryData<EnterInfo>(Select + "WasGone=0 AND Plate LIKE @plate AND EnterTime>=@time ORDER BY EnterTime DESC",
                new { plate = "%" + (plate ?? "") + "%", time });
        }

        /// <summary> 模糊查找（按记录里的车标、颜色；记录不记车型，breed 不作条件；入场时间为空时不限） </summary>
        public List<EnterInfo> FrontBackLastIllegibilitySearch(string plate, string logo, string breed, string color, string inTime)
        {
            // Logo and colour are compared exactly, in memory, after the database filter; an empty
            // value for either skips that test.
            return GetRecordByCarNoAndEnterTime(plate, inTime).Where(x =>
                (string.IsNullOrEmpty(logo) || x.Logo == logo) && (string.IsNullOrEmpty(color) || x.VehicleColor == color)).ToList();
        }

        public int SetWasGone(string enterId)
        {
            // GoneTime comes from the database clock here, while the other overload uses the
            // caller's outTime.
            return Execute("UPDATE rec_enter SET WasGone=1, GoneTime=NOW() WHERE ID=@enterId", new { enterId });
        }

        /// <summary> 作废该凭证在某入口类型、出场时间之前的在场记录 </summary>
        public int SetWasGone(string credentialNo, int entryType, DateTime outTime)
        {
            // Matches by CredentialNo alone, with no CredentialType condition, and closes every
            // present record at that entrance that entered by outTime; returns Execute's count.
            return Execute("UPDATE rec_enter SET WasGone=1, GoneTime=@outTime WHERE WasGone=0 AND CredentialNo=@credentialNo AND EnterOutType=@entryType AND EnterTime<=@outTime",
                new { credentialNo, entryType, outTime });
        }

        public bool UpdateOnlineCalc(OnlineCalcState state)
        {
            // Besides storing the state, this sets IsOnlineCalc to 1. It returns false when no
            // record has state.RecordId.
            return Update(state.RecordId, x => { x.OnlineCalcState = state; x.IsOnlineCalc = 1; });
        }

        public OnlineCalcState GetOnlineCalcStateByInID(string enterId)
        {
            EnterInfo info = GetEnterInfoByRecID(enterId);
            // Null both when the record is missing and when it holds no state.
            return info == null ? null : info.OnlineCalcState;
        }

        public bool UpdateWithHoldInfo(WithHoldInfo withHoldInfo)
        {
            return Update(withHoldInfo.RecordId, x => x.WithHold = withHoldInfo);
        }

        private bool Update(string enterId, Action<EnterInfo> change)
        {
            // A read-modify-write on the JSON: the object is loaded by ID, changed by the callback
            // and written back as Data. The key columns and WasGone are left untouched.
            EnterInfo info = GetEnterInfoByRecID(enterId);
            if (info == null)
            {
                return false;
            }
            change(info);
            return Execute("UPDATE rec_enter SET Data=@Data WHERE ID=@enterId", new { enterId, Data = ToJson(info) }) > 0;
        }

        /// <summary> 小场入场记录：该凭证在大场入场之后进小场的最近一条 </summary>
        public EnterInfo GetSmallInEnterInfo(EnumCredentialType type, string credentialNo, DateTime bigEnterTime)
        {
            // There is no WasGone condition, so a small-area entry that has already left is still
            // returned; EnterTime>=bigEnterTime excludes entries from before the current big-area
            // stay.
            return QueryData<EnterInfo>(Select + "CredentialNo=@credentialNo AND CredentialType=@type AND EnterOutType=@small AND EnterTime>=@bigEnterTime ORDER BY EnterTime DESC LIMIT 1",
                new { type, credentialNo, small = EnumDeviceEntryType.小入口, bigEnterTime }).FirstOrDefault();
        }

        /// <summary> 多位多车：同一人员的其他车辆中，在 enterTime 之前入场仍在场的数量 </summary>
        public int IsMonthOut(int personId, string credentialNo, DateTime enterTime)
        {
            // Returns a count, not a flag, and the EnterTime test is strict. Records saved without
            // an owner carry PersonID 0, so personId 0 counts every ownerless present record other
            // than this credential.
            return Convert.ToInt32(Scalar("SELECT COUNT(1) FROM rec_enter WHERE WasGone=0 AND PersonID=@personId AND CredentialNo<>@credentialNo AND EnterTime<@enterTime",
                new { personId, credentialNo, enterTime }));
        }
    }

    /// <summary>
    /// 出场记录（rec_out）
    /// </summary>
    public class OutInfoManager : DBManagerBase, IOutInfoManager
    {
        public int Add(OutInfo outInfo)
        {
            return Save(outInfo, false);
        }

        public bool SaveSyncOutRecord(OutInfo outInfo)
        {
            return Save(outInfo, true) > 0;
        }

        private int Save(OutInfo info, bool synced)
        {
            // Mirrors the entry Save: EnterID is null without a linked entry, CredentialNo falls
            // back to the plate, PersonID is 0 without an owner, and no credential type is stored.
            return Execute("REPLACE INTO rec_out (ID, EnterID, CredentialNo, PersonID, Plate, OutTime, Synced, Data) VALUES (@ID, @EnterID, @CredentialNO, @PersonID, @Plate, @OutTime, @Synced, @Data)",
                new
                {
                    info.ID,
                    EnterID = info.EnterInfo != null ? info.EnterInfo.ID : null,
                    CredentialNO = info.CredentialNO ?? info.Plate,
                    PersonID = info.Credential != null && info.Credential.Owner != null ? info.Credential.Owner.ID : 0,
                    info.Plate,
                    info.OutTime,
                    Synced = synced,
                    Data = ToJson(info)
                });
        }

        public OutInfo GetOutInfoByEnterId(string enterId)
        {
            // If several exits reference one entry, the latest OutTime wins.
            return QueryData<OutInfo>("SELECT Data FROM rec_out WHERE EnterID=@enterId ORDER BY OutTime DESC LIMIT 1", new { enterId }).FirstOrDefault();
        }

        /// <summary> 该人员在时间段内最近的一条出场记录 </summary>
        public OutInfo GetOutInfoByPersonId(int personId, DateTime start, DateTime end)
        {
            // Both time bounds are inclusive.
            return QueryData<OutInfo>("SELECT Data FROM rec_out WHERE PersonID=@personId AND OutTime>=@start AND OutTime<=@end ORDER BY OutTime DESC LIMIT 1",
                new { personId, start, end }).FirstOrDefault();
        }

        public bool IsOut(string enterId)
        {
            // Any exit row linked to the entry counts, whatever its time.
            return Convert.ToInt32(Scalar("SELECT COUNT(1) FROM rec_out WHERE EnterID=@enterId", new { enterId })) > 0;
        }

        /// <summary> 该入场记录已出场，或该车牌在入场时间之后有出场记录 </summary>
        public bool IsOutByPlate(string enterId, string plate, DateTime enterTime)
        {
            // True on either condition. For example, an entry at 10:00 for 粤B12345 counts as out
            // if any exit row with that plate or credential number has OutTime at or after 10:00,
            // even when that row is linked to another entry.
            return Convert.ToInt32(Scalar("SELECT COUNT(1) FROM rec_out WHERE EnterID=@enterId OR ((Plate=@plate OR CredentialNo=@plate) AND OutTime>=@enterTime)",
                new { enterId, plate, enterTime })) > 0;
        }
    }
}
