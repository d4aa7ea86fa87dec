/*
 * Stores the parking workflow's buffers and records in SQL tables, with one manager class per
 * table, and every class inherits Execute, Query, Scalar, QueryData and the column readers from
 * DBManagerBase. Queued tables carry a Processed or Status flag. Producers insert rows with the
 * flag clear, consumers read the unflagged rows oldest first and then set the flag, and cleanup
 * methods delete flagged or aged rows. Several tables keep a whole object as JSON in a Data column
 * and read it back through QueryData. REPLACE INTO overwrites any existing row with the same key
 * instead of adding a second one.
 */
using LorlaDex.Entities.CredentialManage;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.Task;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorlaDex.Infrastructures.DB
{
    /// <summary>
    /// 待同步的报文（task_data）
    /// </summary>
    public class TaskDataManager : DBManagerBase, ITaskDataManager
    {
        public int AddData(string req, string businessType, string id, int dataType)
        {
            // Queues a message for upload, with CreateTime stamped by the database clock. The
            // businessType suffix decides which consumer later picks the message up through
            // GetUnProcessedData; SyncProxy.UploadEvent, for example, stores "Event_UP".
            return Execute("INSERT INTO task_data (Req, BusinessType, DataID, DataType, CreateTime) VALUES (@req, @businessType, @id, @dataType, NOW())",
                new { req, businessType, id, dataType });
        }

        public int ReadRecordCountNoUpload()
        {
            // The backslash escapes the underscore, which LIKE would otherwise treat as a
            // one-character wildcard. Only types that literally end in "_UP" are counted:
            // "Event_UP" matches, but a type ending in "XUP" does not.
            return Convert.ToInt32(Scalar("SELECT COUNT(1) FROM task_data WHERE Processed=0 AND BusinessType LIKE '%\\_UP'"));
        }

        public List<TaskData> GetUnProcessedData(string suffix)
        {
            // Applies the same escaping to the caller's suffix, so "_UP" becomes the pattern
            // "%\_UP". Ordering by ID returns rows in the order they were queued. A null suffix
            // throws before the query runs.
            return Query("SELECT * FROM task_data WHERE Processed=0 AND BusinessType LIKE @pattern ORDER BY ID", new { pattern = "%" + suffix.Replace("_", "\\_") },
                r => new TaskData { ID = Int(r, "ID"), Req = Str(r, "Req"), BusinessType = Str(r, "BusinessType"), DataID = Str(r, "DataID"), DataType = Int(r, "DataType") });
        }

        public bool SetProcessed(int id)
        {
            // Returns false when no row has that ID.
            return Execute("UPDATE task_data SET Processed=1 WHERE ID=@id", new { id }) > 0;
        }
    }

    /// <summary>
    /// 入场请求缓冲（rec_request）：处理完置 Processed=1
    /// </summary>
    public class RequestManager : DBManagerBase, IRequestManager
    {
        /// <summary>
        /// Row mapper used by every read of rec_request. DeviceId is read as an int and cast to
        /// uint, so the column has to hold non-negative values to come back unchanged.
        /// </summary>
        private static RecordBuffer Map(System.Data.IDataRecord r)
        {
            return new RecordBuffer { RecordId = Str(r, "RecordId"), DeviceId = (uint)Int(r, "DeviceId"), Plate = Str(r, "Plate"), Json = Str(r, "Json") };
        }

        public bool SaveRecordJson(RecordBuffer recordBuffer)
        {
            // When this row replaces one with the same key, Processed goes back to 0 and
            // CreateTime to now. The request is then handled again and moves to the back of the
            // CreateTime order.
            return Execute("REPLACE INTO rec_request (RecordId, DeviceId, Plate, Processed, CreateTime, Json) VALUES (@RecordId, @DeviceId, @Plate, 0, NOW(), @Json)",
                recordBuffer) > 0;
        }

        public RecordBuffer GetUnProcessRecord()
        {
            // Returns only the oldest pending request. FirstOrDefault gives the default value when
            // nothing is pending.
            return Query("SELECT * FROM rec_request WHERE Processed=0 ORDER BY CreateTime LIMIT 1", null, Map).FirstOrDefault();
        }

        public List<RecordBuffer> InitUnProcessQueue()
        {
            // Returns the whole unprocessed backlog, oldest first, in a single read.
            return Query("SELECT * FROM rec_request WHERE Processed=0 ORDER BY CreateTime", null, Map);
        }

        /// <summary> 该控制机未处理的无牌车请求 </summary>
        public RecordBuffer GetHaveNoPlateRecord(uint deviceId)
        {
            // DESC picks the newest matching request for the device. A plate that is null, empty
            // or the literal 未识别 counts as no plate. The deviceId overload of
            // ProcessEndingUpdateFlag repeats these three tests, so the two must change together.
            return Query("SELECT * FROM rec_request WHERE Processed=0 AND DeviceId=@deviceId AND (Plate IS NULL OR Plate='' OR Plate='未识别') ORDER BY CreateTime DESC LIMIT 1",
                new { deviceId }, Map).FirstOrDefault();
        }

        public void ProcessEndingUpdateFlag(bool processed, string recordId)
        {
            // Flags only the row with this RecordId; the bool is bound as the Processed value.
            Execute("UPDATE rec_request SET Processed=@processed WHERE RecordId=@recordId", new { processed, recordId });
        }

        public void ProcessEndingUpdateFlag(bool processed, uint deviceId)
        {
            // Flags every no-plate request of the device at once, not only the one
            // GetHaveNoPlateRecord returned.
            Execute("UPDATE rec_request SET Processed=@processed WHERE DeviceId=@deviceId AND (Plate IS NULL OR Plate='' OR Plate='未识别')", new { processed, deviceId });
        }

        /// <summary> 清掉已处理的请求 </summary>
        public void DeleteRecord()
        {
            // Removes only the rows flagged through ProcessEndingUpdateFlag(true, ...);
            // unprocessed requests stay.
            Execute("DELETE FROM rec_request WHERE Processed=1");
        }
    }

    /// <summary>
    /// 出场请求缓冲（rec_request_out）
    /// </summary>
    public class RequestOutManager : DBManagerBase, IRequestOutManager
    {
        public bool SaveOutRecordJson(ulong recordId, string json)
        {
            // Follows the same REPLACE pattern as rec_request, but the row holds only the raw JSON
            // under a numeric record id.
            return Execute("REPLACE INTO rec_request_out (RecordId, Processed, CreateTime, Json) VALUES (@recordId, 0, NOW(), @json)", new { recordId, json }) > 0;
        }

        public void ProcessEndingUpdateFlag(bool processed, ulong recordId)
        {
            Execute("UPDATE rec_request_out SET Processed=@processed WHERE RecordId=@recordId", new { processed, recordId });
        }

        public List<string> GetListUnProcessRecord()
        {
            // Returns only the JSON texts, oldest first, without their record ids, so callers must
            // find the id inside the JSON to flag a row.
            return Query("SELECT Json FROM rec_request_out WHERE Processed=0 ORDER BY CreateTime", null, r => Str(r, "Json"));
        }
    }

    /// <summary>
    /// 业务日志（rec_park_bll_logs），LogType 1 入场、2 出场
    /// </summary>
    public class ParkBllLogsManager : DBManagerBase, IParkBllLogsManager
    {
        public void AddLog(string credentialNo, string content, int logType)
        {
            // LogTime comes from the database clock, which DeleteLog and GetLogs both compare
            // against.
            Execute("INSERT INTO rec_park_bll_logs (CredentialNo, Content, LogType, LogTime) VALUES (@credentialNo, @content, @logType, NOW())",
                new { credentialNo, content, logType });
        }

        /// <summary> 清掉 7 天以前的日志 </summary>
        public void DeleteLog()
        {
            // The cutoff is relative to the database clock at call time: a call at 10:00 keeps
            // logs from 10:00 seven days earlier onward.
            Execute("DELETE FROM rec_park_bll_logs WHERE LogTime < NOW() - INTERVAL 7 DAY");
        }

        /// <summary> 该车牌某天的入场或出场日志，每条一行 </summary>
        public string GetLogs(string plate, DateTime date, SearchParkBillLogs type)
        {
            // Drops the time part of date and queries the half-open range from that midnight to
            // the next, so a log at exactly midnight belongs to the later day. Any type other than
            // Enter maps to LogType 2, and the plate is matched against CredentialNo.
            List<string> lines = Query("SELECT LogTime, Content FROM rec_park_bll_logs WHERE CredentialNo=@plate AND LogType=@logType AND LogTime>=@date AND LogTime<@next ORDER BY ID",
                new { plate, logType = type == SearchParkBillLogs.Enter ? 1 : 2, date = date.Date, next = date.Date.AddDays(1) },
                r => Time(r, "LogTime").ToString("yyyy-MM-dd HH:mm:ss") + " " + Str(r, "Content"));
            // Each line is the log time as yyyy-MM-dd HH:mm:ss, a space, then the content. No
            // matching rows gives an empty string.
            return string.Join(Environment.NewLine, lines);
        }
    }

    /// <summary>
    /// 事件（rec_event），事件文字取自 par_event_text，没有时用枚举名
    /// </summary>
    public class EventManager : DBManagerBase, IEventManager
    {
        public bool Save(EventInfo eventInfo)
        {
            // The key fields get their own columns for querying, and the whole object is also kept
            // as JSON in Data.
            return Execute("INSERT INTO rec_event (EventType, DeviceID, CredentialNo, EventTime, Data) VALUES (@EventType, @DeviceID, @CredentialNo, @EventTime, @Data)",
                new { eventInfo.EventType, eventInfo.DeviceID, eventInfo.CredentialNo, eventInfo.EventTime, Data = ToJson(eventInfo) }) > 0;
        }

        public string GetEnumText(EnumParkEventType eventType)
        {
            // When par_event_text has no row for the enum name, the null result falls back to the
            // enum member's own name.
            return (string)Scalar("SELECT EventText FROM par_event_text WHERE EventName=@name", new { name = eventType.ToString() }) ?? eventType.ToString();
        }
    }

    /// <summary>
    /// Unlike EventManager, stamps the event time from the database clock rather than from info,
    /// and keeps no JSON copy.
    /// </summary>
    public class SystemEventManager : DBManagerBase, ISystemEvent
    {
        public bool Save(SystemEventInfo info)
        {
            return Execute("INSERT INTO rec_system_event (EventType, DeviceID, CredentialNo, EventTime) VALUES (@EventType, @DeviceID, @CredentialNo, NOW())",
                new { info.EventType, info.DeviceID, info.CredentialNo }) > 0;
        }
    }

    /// <summary>
    /// 待打水印的图片（rec_picture_process）
    /// </summary>
    public class PictureProcessManager : DBManagerBase, IPictureProcessManager
    {
        /// <summary>
        /// The where argument is spliced into the SQL text, so only the fixed clauses in this class
        /// should pass through it; values go through args. An empty where returns every row.
        /// </summary>
        private static List<ProcessImage> Get(string where, object args)
        {
            return Query("SELECT * FROM rec_picture_process " + where + " ORDER BY ID", args, r => new ProcessImage
            {
                RecordId = Str(r, "RecordId"),
                PicPath = Str(r, "PicPath"),
                WaterString = Str(r, "WaterString"),
                Status = Int(r, "Status"),
                TryTimes = Int(r, "TryTimes")
            });
        }

        /// <summary> 记下图片（同一记录同一路径只记一次），返回该记录的全部图片 </summary>
        public List<ProcessImage> Add(ProcessImage img)
        {
            // Insert-if-absent: SELECT … FROM DUAL WHERE NOT EXISTS adds a row only for a new
            // RecordId and PicPath pair. A repeat call therefore leaves the existing row's Status
            // and TryTimes untouched.
            Execute("INSERT INTO rec_picture_process (RecordId, PicPath, WaterString, Status, TryTimes) SELECT @RecordId, @PicPath, @WaterString, @Status, @TryTimes FROM DUAL " +
                "WHERE NOT EXISTS (SELECT 1 FROM rec_picture_process WHERE RecordId=@RecordId AND PicPath=@PicPath)", img);
            // Returns every image of the record, including ones added by earlier calls.
            return Get("WHERE RecordId=@RecordId", img);
        }

        public List<ProcessImage> GetUnProcessImg(string recordId, int status)
        {
            return Get("WHERE RecordId=@recordId AND Status=@status", new { recordId, status });
        }

        public List<ProcessImage> GetAllUnPrintImg()
        {
            // Returns every row regardless of Status, in ID order.
            return Get("", null);
        }

        /// <summary> 更新该记录中路径以 fileName 结尾的图片 </summary>
        public void Update(int tryTimes, int status, string recordId, string fileName)
        {
            // Matches on a suffix: fileName "a.jpg" becomes "%a.jpg", so a bare file name finds a
            // stored full path. Every image of the record whose path ends the same way is updated.
            Execute("UPDATE rec_picture_process SET TryTimes=@tryTimes, Status=@status WHERE RecordId=@recordId AND PicPath LIKE @path",
                new { tryTimes, status, recordId, path = "%" + fileName });
        }

        public void Delete(ProcessImage img)
        {
            Execute("DELETE FROM rec_picture_process WHERE RecordId=@RecordId AND PicPath=@PicPath", img);
        }

        public void DeleteTryTimesOver10()
        {
            // Drops rows with TryTimes of 11 or more; a row at 10 is kept.
            Execute("DELETE FROM rec_picture_process WHERE TryTimes>10");
        }
    }

    public class NotMotorVehicleManager : DBManagerBase, INotMotorVehicle
    {
        public int Save(NotMotorVehiclePassInfo info)
        {
            // A missing ID gets a new GUID in 32-digit hex form ("N"), so REPLACE then always
            // inserts. A missing controller saves DeviceID 0, and a missing operator saves null.
            return Execute("REPLACE INTO rec_not_motor_vehicle (ID, DeviceID, PassTime, PicPath, OperatorNO, DataSource) VALUES (@ID, @DeviceID, @PassTime, @PicPath, @OperatorNO, @DataSource)",
                new
                {
                    ID = info.ID ?? Guid.NewGuid().ToString("N"),
                    DeviceID = info.ParkingController != null ? info.ParkingController.ID : 0,
                    info.PassTime,
                    info.PicPath,
                    OperatorNO = info.Operator != null ? info.Operator.OperatorNO : null,
                    info.DataSource
                });
        }
    }

    public class VipPassManager : DBManagerBase, IVipPassManager
    {
        public int Save(VIPPassInfo info)
        {
            // Plate prefers info.Plate and falls back to the vehicle's plate. ID, DeviceID and
            // OperatorNO use the same defaults as NotMotorVehicleManager.Save.
            return Execute("REPLACE INTO rec_vip_pass (ID, Plate, DeviceID, EnterOutType, EventTime, PicturePath, Remark, OperatorNO) VALUES (@ID, @Plate, @DeviceID, @EnterOutType, @EventTime, @PicturePath, @Remark, @OperatorNO)",
                new
                {
                    ID = info.ID ?? Guid.NewGuid().ToString("N"),
                    Plate = info.Plate ?? (info.Vehicle != null ? info.Vehicle.Plate : null),
                    DeviceID = info.ParkingController != null ? info.ParkingController.ID : 0,
                    info.EnterOutType,
                    info.EventTime,
                    info.PicturePath,
                    info.Remark,
                    OperatorNO = info.Operator != null ? info.Operator.OperatorNO : null
                });
        }
    }

    /// <summary>
    /// 满位申请入场（rec_in_port）：每个凭证在每个控制机一条
    /// </summary>
    public class InPortInfoManager : DBManagerBase, IInPortInfoManager
    {
        public void Add(InPortInfo info)
        {
            // A second application for the same credential, type and controller overwrites the
            // earlier status and time.
            Execute("REPLACE INTO rec_in_port (CredentialNo, CredentialType, DeviceId, Status, EventTime) VALUES (@CredentialNo, @CredentialType, @DeviceId, @Status, @EventTime)", info);
        }

        public void Update(InPortInfo info)
        {
            // Changes nothing when Add has not yet created the row for these three keys.
            Execute("UPDATE rec_in_port SET Status=@Status, EventTime=@EventTime WHERE CredentialNo=@CredentialNo AND CredentialType=@CredentialType AND DeviceId=@DeviceId", info);
        }

        /// <summary> 读出库里的状态与时间填回 info </summary>
        public void GetInPortInfo(InPortInfo info)
        {
            // The mapper writes into the passed-in info instead of building new objects, and the
            // returned list is discarded. When no row matches, info keeps its previous Status and
            // EventTime.
            Query("SELECT Status, EventTime FROM rec_in_port WHERE CredentialNo=@CredentialNo AND CredentialType=@CredentialType AND DeviceId=@DeviceId", info, r =>
            {
                info.Status = (EnumInPortStatus)Int(r, "Status");
                info.EventTime = Time(r, "EventTime");
                return info;
            });
        }
    }

    /// <summary>
    /// 车位共享订单（rec_place_share）
    /// </summary>
    public class PlaceShareManager : DBManagerBase, IPlaceShareManager
    {
        public bool AddPlaceShare(PlaceShareInfo info)
        {
            // ShareOrderID has its own column for lookups, while the full object is stored as JSON
            // in Data.
            return Execute("INSERT INTO rec_place_share (ShareOrderID, Data) VALUES (@ShareOrderID, @Data)", new { info.ShareOrderID, Data = ToJson(info) }) > 0;
        }

        public bool UpdatePlaceShare(PlaceShareInfo info)
        {
            return Execute("UPDATE rec_place_share SET Data=@Data WHERE ShareOrderID=@ShareOrderID", new { info.ShareOrderID, Data = ToJson(info) }) > 0;
        }

        public List<PlaceShareInfo> GetAllPlaceShareInfo()
        {
            return QueryData<PlaceShareInfo>("SELECT Data FROM rec_place_share");
        }

        public PlaceShareInfo GetByShareOrderID(string shareOrderId)
        {
            return QueryData<PlaceShareInfo>("SELECT Data FROM rec_place_share WHERE ShareOrderID=@shareOrderId", new { shareOrderId }).FirstOrDefault();
        }

        /// <summary> 入场早于共享开始时，免费计时从共享开始算 </summary>
        public void IsEnterBeforStartTime(EnterInfo enterInfo)
        {
            // Reloads the order from the table rather than using the copy on enterInfo. Nothing
            // happens when enterInfo has no order or the stored order is missing.
            PlaceShareInfo order = enterInfo.PlaceShareInfo == null ? null : GetByShareOrderID(enterInfo.PlaceShareInfo.ShareOrderID);
            if (order != null)
            {
                // Takes the later of entry time and share start. Entering at 08:00 for a share
                // starting at 09:00 gives 09:00; entering at 10:00 gives 10:00.
                order.CalcFreeStartTime = enterInfo.EnterTime < order.StartTime ? order.StartTime : enterInfo.EnterTime;
                // Saves the order first, then points enterInfo at the reloaded object, so the
                // table and the caller hold the same start time.
                UpdatePlaceShare(order);
                enterInfo.PlaceShareInfo = order;
            }
        }
    }

    /// <summary>
    /// 车位预约（rec_slot_book），Status 0 未用、1 已用
    /// </summary>
    public class SlotBookManager : DBManagerBase, ISlotBookManager
    {
        private static SlotBook Map(System.Data.IDataRecord r)
        {
            return new SlotBook { ID = Int(r, "ID"), Plate = Str(r, "Plate"), Status = Int(r, "Status") };
        }

        public bool Add(SlotBook slotBook)
        {
            return Execute("INSERT INTO rec_slot_book (Plate, Status) VALUES (@Plate, @Status)", slotBook) > 0;
        }

        public List<SlotBook> GetSlotBook()
        {
            return Query("SELECT * FROM rec_slot_book ORDER BY ID", null, Map);
        }

        public SlotBook JudgeIsSlotBookCar(string plate)
        {
            // Returns the newest unused booking for the plate, or the default when there is none.
            // Older unused bookings are not returned.
            return Query("SELECT * FROM rec_slot_book WHERE Plate=@plate AND Status=0 ORDER BY ID DESC LIMIT 1", new { plate }, Map).FirstOrDefault();
        }

        public bool UpdateStatus(SlotBook slotBook)
        {
            return Execute("UPDATE rec_slot_book SET Status=@Status WHERE ID=@ID", slotBook) > 0;
        }
    }

    /// <summary>
    /// 云端优惠券（rec_cloud_discount）
    /// </summary>
    public class DiscountManager : DBManagerBase, IDiscountManager
    {
        public int AddCloudDiscount(CloudDiscount cloudDiscount)
        {
            // The coupon is stored only as JSON, so SQL cannot filter on its fields.
            return Execute("INSERT INTO rec_cloud_discount (Data) VALUES (@Data)", new { Data = ToJson(cloudDiscount) });
        }
    }
}
