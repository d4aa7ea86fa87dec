/*
 * MySQL-backed managers for set meals, persons, credentials, visitor appointments, plate locks,
 * special vehicles and operators, each mapping rows through the DBManagerBase helpers. Lookups
 * chain: a credential row loads its owner through PersonManager.Get, which loads the person's
 * virtual slots, and each slot loads its set meal through a shared SetMealManager, so one
 * credential read issues several queries. When no row matches, GetCredential and
 * GetVisitorCredentialInfo return an unsaved credential whose owner is the temporary person.
 * Visitor appointments keep the whole object as JSON in Data and are read back by deserializing
 * that column, while Status selects which rows count as active.
 */
using LorlaDex.Entities.CredentialManage;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.OperatorManage;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace LorlaDex.Infrastructures.DB
{
    /// <summary>
    /// 套餐（crd_set_meal）
    /// </summary>
    public class SetMealManager : DBManagerBase, ISetMealManager
    {
        /// <summary> 临时车套餐 </summary>
        public const int TempSetMealId = 54;

        /// <summary>
        /// Maps one crd_set_meal row. Through the base helpers, NULL text becomes null, NULL
        /// numbers become 0 and NULL times become DateTime.MinValue.
        /// </summary>
        private static SetMealInfo Map(IDataRecord r)
        {
            // Week holds one flag character per day, index 0 to 6, where '1' means active; a NULL
            // column means every day is on.
            string week = Str(r, "Week") ?? "1111111";
            return new SetMealInfo
            {
                ID = Int(r, "ID"),
                SetMealType = (EnumSetMealType)Int(r, "SetMealType"),
                NickName = Str(r, "NickName"),
                DefaultName = Str(r, "DefaultName"),
                SealTempId = Int(r, "SealTempId"),
                EffectiveTime = new EffectiveTimeInfo { StartTimeDtm = Time(r, "StartTime"), EndTimeDtm = Time(r, "EndTime") },
                Week = new WeekInfo
                {
                    Day0 = week[0] == '1', Day1 = week[1] == '1', Day2 = week[2] == '1', Day3 = week[3] == '1',
                    Day4 = week[4] == '1', Day5 = week[5] == '1', Day6 = week[6] == '1', IsPeriod = Int(r, "IsPeriod") == 1
                }
            };
        }

        public List<SetMealInfo> GetAll()
        {
            return Query("SELECT * FROM crd_set_meal ORDER BY ID", null, Map);
        }

        public SetMealInfo GetByIndex(int id)
        {
            // Returns null when no row has that ID.
            return Query("SELECT * FROM crd_set_meal WHERE ID=@id", new { id }, Map).FirstOrDefault();
        }

        /// <summary> 全天有效的月租套餐 </summary>
        public List<SetMealInfo> GetAllMonthMealHaveFullDate()
        {
            // FullDate is filtered in SQL, and the month check is applied in memory through
            // IsMonth on each mapped row.
            return Query("SELECT * FROM crd_set_meal WHERE FullDate=1 ORDER BY ID", null, Map).Where(x => x.IsMonth()).ToList();
        }

        /// <summary> 月租套餐超时按其对应的临时套餐计费 </summary>
        public SetMealInfo ConvertToTempSetMeal(SetMealInfo setMeal)
        {
            // A null set meal, or one whose SealTempId is 0 or negative, falls back to
            // TempSetMealId; for example, SealTempId 7 loads meal 7. The result is null when no
            // row has the chosen ID.
            return GetByIndex(setMeal != null && setMeal.SealTempId > 0 ? setMeal.SealTempId : TempSetMealId);
        }
    }

    /// <summary>
    /// 人员（crd_person）及其虚拟车位（crd_virtual_slot）
    /// </summary>
    public class PersonManager : DBManagerBase, IPersonManager
    {
        /// <summary>
        /// Shared static instance used to resolve each virtual slot's set meal.
        /// </summary>
        private static readonly SetMealManager m_setMeals = new SetMealManager();

        /// <summary>
        /// The where text is placed into the SQL and args supply its @-parameters; only the first
        /// matching person is taken. Returns null when none matches; otherwise it also fills
        /// VirtualSlot.
        /// </summary>
        internal static PersonnelInfo Get(string where, object args)
        {
            PersonnelInfo person = Query("SELECT * FROM crd_person WHERE " + where + " LIMIT 1", args, r => new PersonnelInfo
            {
                ID = Int(r, "ID"),
                No = Str(r, "No"),
                Name = Str(r, "Name"),
                IdentityNO = Str(r, "IdentityNO"),
                IdentityType = Int(r, "IdentityType"),
                Sex = Int(r, "Sex")
            }).FirstOrDefault();
            if (person != null)
            {
                // Passing the person itself as args binds @ID from its ID property. The default
                // slot comes first, then slots by ID, and each slot costs an extra set meal query.
                person.VirtualSlot = Query("SELECT * FROM crd_virtual_slot WHERE PersonID=@ID ORDER BY IsDefault DESC, ID", person, r => new VirtualSlotInfo
                {
                    SetMeal = m_setMeals.GetByIndex(Int(r, "SetMealID")),
                    StartDate = Time(r, "StartDate"),
                    EndDate = Time(r, "EndDate"),
                    StopUsing = Int(r, "StopUsing"),
                    StopServiceTime = Time(r, "StopServiceTime"),
                    VehicleCount = Int(r, "VehicleCount"),
                    IsDefault = Int(r, "IsDefault") == 1
                });
            }
            return person;
        }

        public PersonnelInfo GetByCredentialNO(string credentialNo)
        {
            // Resolves through the first credential with that number; returns null when there is
            // no such credential or person.
            return Get("ID=(SELECT PersonID FROM crd_credential WHERE No=@credentialNo LIMIT 1)", new { credentialNo });
        }

        public PersonnelInfo GetTempPersonnel()
        {
            // The person row flagged IsTemp, used as the owner of unregistered credentials; null
            // if no such row exists.
            return Get("IsTemp=1", null);
        }
    }

    /// <summary>
    /// 凭证（crd_credential）
    /// </summary>
    public class CredentialManager : DBManagerBase, ICredentialManager
    {
        /// <summary>
        /// Only PersonID is read into a stub owner at first. The owner is then replaced by a full
        /// person lookup for each credential, and becomes null if that person row is missing.
        /// </summary>
        private static List<CredentialInfo> Get(string where, object args)
        {
            List<CredentialInfo> list = Query("SELECT * FROM crd_credential c WHERE " + where, args, r => new CredentialInfo
            {
                No = Str(r, "No"),
                Type = (EnumCredentialType)Int(r, "Type"),
                State = (EnumCredentialState)Int(r, "State"),
                Plate = Str(r, "Plate"),
                Owner = new PersonnelInfo { ID = Int(r, "PersonID") }
            });
            // x.Owner supplies @ID to the person query.
            list.ForEach(x => x.Owner = PersonManager.Get("ID=@ID", x.Owner));
            return list;
        }

        /// <summary> flag 为 0 时不限状态，否则只取正常状态的凭证；没有登记的，以该号为凭证、临时车主为车主（同访客车） </summary>
        public CredentialInfo GetCredential(EnumCredentialType type, string no, int flag)
        {
            // The state parameter is always bound but only referenced when flag is nonzero. On a
            // miss, the returned credential is not saved, and its owner is the temporary person,
            // which itself may be null.
            return Get("No=@no AND Type=@type" + (flag == 0 ? "" : " AND State=@state"), new { no, type, state = EnumCredentialState.正常 }).FirstOrDefault()
                ?? new CredentialInfo { No = no, Type = type, State = EnumCredentialState.正常, Owner = new PersonManager().GetTempPersonnel() };
        }

        public CredentialInfo GetCredentialByPlate(string plate)
        {
            // The where text carries ORDER BY State, so among credentials with that plate the
            // lowest state value wins; returns null when none exist.
            return Get("Plate=@plate ORDER BY State LIMIT 1", new { plate }).FirstOrDefault();
        }

        /// <summary> 凭证号、车牌、人员编号或姓名含关键字的凭证 </summary>
        public List<CredentialInfo> GetCredentialByCriticalInfo(string text)
        {
            // The keyword is wrapped in % for a contains match, so an empty text becomes '%%',
            // which matches any non-NULL number or plate.
            return Get("c.No LIKE @key OR c.Plate LIKE @key OR c.PersonID IN (SELECT ID FROM crd_person WHERE No LIKE @key OR Name LIKE @key)",
                new { key = "%" + text + "%" });
        }

        /// <summary> 访客车的凭证：登记过的用登记的，否则以车牌为凭证、访客（或临时车主）为车主 </summary>
        public CredentialInfo GetVisitorCredentialInfo(VisitorInfo visitor)
        {
            // The credential number falls back to the plate when the visitor has none.
            string no = visitor.CredentialNo ?? visitor.Plate;
            // Looked up by number only, ignoring type and state; a miss builds an unsaved
            // credential from the visitor.
            CredentialInfo info = Get("No=@no", new { no }).FirstOrDefault();
            return info ?? new CredentialInfo
            {
                No = no,
                Plate = visitor.Plate,
                Type = visitor.CredentialType,
                State = EnumCredentialState.正常,
                Owner = visitor.Person ?? new PersonManager().GetTempPersonnel()
            };
        }
    }

    /// <summary>
    /// 访客预约（crd_visitor_appointment，Status 0 有效、1 已到访、2 已取消）与访客放行记录（crd_visitor_record）
    /// </summary>
    public class VisitorManager : DBManagerBase, IVisitorManager
    {
        /// <summary>
        /// Shared prefix: every appointment read takes only the JSON Data column and deserializes
        /// it.
        /// </summary>
        private const string Select = "SELECT Data FROM crd_visitor_appointment WHERE ";

        public bool AddAppointment(VisitorAppointmentInfo info)
        {
            // New appointments start with Status 0, and the whole object is stored as JSON beside
            // the AppointmentNo and Plate columns.
            return Execute("INSERT INTO crd_visitor_appointment (AppointmentNo, Plate, Status, Data) VALUES (@AppointmentNo, @Plate, 0, @Data)",
                new { info.AppointmentNo, info.Plate, Data = ToJson(info) }) > 0;
        }

        public bool CancelAppointment(string appointmentNo)
        {
            return Execute("UPDATE crd_visitor_appointment SET Status=2 WHERE AppointmentNo=@appointmentNo", new { appointmentNo }) > 0;
        }

        public List<VisitorAppointmentInfo> GetAllVisitorAppointmentInfo()
        {
            // Only Status 0 rows, in database order.
            return QueryData<VisitorAppointmentInfo>(Select + "Status=0");
        }

        public VisitorAppointmentInfo GetAppointmentByAppointmentNo(string appointmentNo)
        {
            // Returns the appointment regardless of its status.
            return QueryData<VisitorAppointmentInfo>(Select + "AppointmentNo=@appointmentNo", new { appointmentNo }).FirstOrDefault();
        }

        public VisitorAppointmentInfo GetAppointmentByCarNO(string plate)
        {
            return QueryData<VisitorAppointmentInfo>(Select + "Plate=@plate AND Status=0 LIMIT 1", new { plate }).FirstOrDefault();
        }

        public bool AddVisitorRecord(VisitorInfo info, string serialNo)
        {
            // Only a visitor that is an appointment carries an AppointmentNo; others store NULL.
            VisitorAppointmentInfo appointment = info as VisitorAppointmentInfo;
            // REPLACE INTO deletes and reinserts a row that clashes on a unique key instead of
            // failing.
            return Execute("REPLACE INTO crd_visitor_record (SerialNo, Plate, AppointmentNo, Data) VALUES (@serialNo, @Plate, @AppointmentNo, @Data)",
                new { serialNo, info.Plate, AppointmentNo = appointment != null ? appointment.AppointmentNo : null, Data = ToJson(info) }) > 0;
        }

        public bool UpdateAppointmentStatus(string appointmentNo, string plate, int status)
        {
            // Both the appointment number and the plate must match.
            return Execute("UPDATE crd_visitor_appointment SET Status=@status WHERE AppointmentNo=@appointmentNo AND Plate=@plate", new { appointmentNo, plate, status }) > 0;
        }

        /// <summary> 放行后取消开闸：记下取消，预约恢复有效 </summary>
        public bool VisitorPermitThroughCancelOpenGate(string appointmentNo, string plate, string serialNo)
        {
            // The outcome of the record update is ignored; the returned result reflects only the
            // reset of the appointment to Status 0.
            Execute("UPDATE crd_visitor_record SET CancelOpenGate=1 WHERE SerialNo=@serialNo", new { serialNo });
            return UpdateAppointmentStatus(appointmentNo, plate, 0);
        }
    }

    /// <summary>
    /// 锁车（crd_plate_lock），Status 1 锁定、0 已解锁
    /// </summary>
    public class PlateLockManager : DBManagerBase, IPlateLockManager
    {
        public bool JudgePlateLockCar(string plate, string enterId)
        {
            // Any row with Status 1 for the plate counts as locked.
            return Convert.ToInt32(Scalar("SELECT COUNT(1) FROM crd_plate_lock WHERE Plate=@plate AND Status=1", new { plate })) > 0;
        }

        public PlateLockInfo GetPlateLockInfo(PlateLockInfo info)
        {
            // info supplies @Plate. When there is no row, the input object itself is returned.
            // DeviceId is read as int and cast to uint.
            return Query("SELECT * FROM crd_plate_lock WHERE Plate=@Plate", info, r => new PlateLockInfo
            {
                Plate = Str(r, "Plate"),
                PersonNo = Str(r, "PersonNo"),
                Status = Int(r, "Status"),
                Message = Str(r, "Message"),
                DeviceId = (uint)Int(r, "DeviceId")
            }).FirstOrDefault() ?? info;
        }

        public bool UnPlateLock(PlateLockInfo info)
        {
            // Marks the lock as released and records the releasing device and message taken from
            // info.
            return Execute("UPDATE crd_plate_lock SET Status=0, DeviceId=@DeviceId, Message=@Message WHERE Plate=@Plate", info) > 0;
        }
    }

    /// <summary>
    /// Reads every crd_special_vehicle row with its validity window; no filtering by time happens
    /// here.
    /// </summary>
    public class SpecialVehicleManager : DBManagerBase, ISpecialVehicle
    {
        public List<SpecialVehicleInfo> GetAll()
        {
            return Query("SELECT * FROM crd_special_vehicle", null, r => new SpecialVehicleInfo
            {
                Plate = Str(r, "Plate"),
                OwnerName = Str(r, "OwnerName"),
                StartTime = Time(r, "StartTime"),
                EndTime = Time(r, "EndTime")
            });
        }
    }

    /// <summary>
    /// 操作员（opr_operator）；当前与托管前的操作员在内存里
    /// </summary>
    public class OperatorManager : DBManagerBase, IOperator
    {
        /// <summary>
        /// Held in memory only; nothing here writes it to the database, so it is shared only
        /// through the single registered instance.
        /// </summary>
        public OperatorInfo CurrentOperator { get; set; }

        public OperatorInfo TrusteeBeforeOperator { get; set; }

        /// <summary>
        /// Fills only the number and name, leaving the login times at their defaults; returns null
        /// when no operator has that number.
        /// </summary>
        public OperatorInfo GetOperatorByNO(string operatorNo)
        {
            return Query("SELECT * FROM opr_operator WHERE OperatorNO=@operatorNo", new { operatorNo },
                r => new OperatorInfo { OperatorNO = Str(r, "OperatorNO"), OperatorName = Str(r, "OperatorName") }).FirstOrDefault();
        }
    }

    /// <summary> 值班：用例只注入，不调用成员 </summary>
    public class OnDutyManager : IOnDutyManager
    {
    }
}
