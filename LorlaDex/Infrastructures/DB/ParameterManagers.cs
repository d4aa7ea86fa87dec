/*
 * Database managers for parking parameters: key/value settings, devices, barrier modes, passage
 * rules, payment types, charging standards, display and sound texts, video sources, intercom IDs
 * and area parking places. Most methods run one query and map each row through the base helpers.
 * Several rebuild object graphs in memory: each controller collects the devices whose parent ID
 * points to it, and area records attach their devices by matching area_device IDs against the full
 * device list. Some saves replace a whole table by deleting first and then inserting.
 * AreaParkingPlaceManager also keeps a callback that it invokes after a successful update of
 * remaining places.
 */
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.EnterOutManage.VideoTalk;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.Utility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorlaDex.Infrastructures.DB
{
    /// <summary>
    /// 键值设置（sys_key_value_setting，按 KeyID 取值）
    /// </summary>
    public class SettingManager : DBManagerBase, ISetting
    {
        /// <summary> 未设置的键为空串 </summary>
        public string Get(string key)
        {
            // Scalar gives null for a missing key or a NULL value, and Convert.ToString of a null
            // object gives an empty string, so callers get "" rather than null.
            return Convert.ToString(Scalar("SELECT ValueText FROM sys_key_value_setting WHERE KeyID=@key LIMIT 1", new { key }));
        }

        public void Set(string key, string value)
        {
            // Updates first, and inserts a new row only when no row was affected; the key is also
            // used as the row's name.
            if (Execute("UPDATE sys_key_value_setting SET ValueText=@value WHERE KeyID=@key", new { key, value }) == 0)
            {
                Execute("INSERT INTO sys_key_value_setting (KeyType, KeyID, KeyName, ValueText, Remark) VALUES ('0', @key, @key, @value, '')", new { key, value });
            }
        }
    }

    /// <summary>
    /// 设备（dev_device）：控制机带其子设备
    /// </summary>
    public class DeviceInfoManager : DBManagerBase, IDeviceInfoManager
    {
        public List<DeviceInfo> GetAll()
        {
            List<DeviceInfo> all = Query("SELECT * FROM dev_device ORDER BY ID", null, r =>
            {
                // Rows flagged IsParkingControll become a ParkingController with an empty child
                // list; all others become a plain DeviceInfo.
                DeviceInfo d = Int(r, "IsParkingControll") == 1 ? new ParkingController { SubDeviceInfos = new List<DeviceInfo>() } : new DeviceInfo();
                // IDs are read as int and cast to uint.
                d.ID = (uint)Int(r, "ID");
                d.ParentDeviceID = (uint)Int(r, "ParentDeviceID");
                d.Name = Str(r, "Name");
                d.IP = Str(r, "IP");
                d.Mac = Str(r, "Mac");
                d.enumDeviceType = (enumDeviceType)Int(r, "DeviceType");
                d.EnterOutType = (EnumDeviceEntryType)Int(r, "EnterOutType");
                // The flag is set from the type just created, so it agrees with the column.
                d.IsParkingControll = d is ParkingController;
                return d;
            });
            foreach (ParkingController pc in all.OfType<ParkingController>())
            {
                // Children are devices whose ParentDeviceID equals the controller's ID, excluding
                // the controller itself. For example, controller 3 with rows 7 and 8 having parent
                // 3 gets [7, 8] in ID order. Children also remain in the returned flat list.
                pc.SubDeviceInfos.AddRange(all.Where(x => x.ParentDeviceID == pc.ID && x.ID != pc.ID));
            }
            return all;
        }

        public List<ParkingController> GetAllParkingControllers()
        {
            // Reloads every device on each call.
            return GetAll().OfType<ParkingController>().ToList();
        }

        public ParkingController GetByDeviceId(uint deviceId)
        {
            // Returns null when no controller has that ID, even if a non-controller device does.
            return GetAllParkingControllers().Find(x => x.ID == deviceId);
        }
    }

    /// <summary>
    /// 控制机参数：按套餐的开闸方式（dev_open_barrier_mode）
    /// </summary>
    public class ParkingControllerParamManager : DBManagerBase, IParkingControllerParamManager
    {
        public Dictionary<uint, ParkingControllerParam> GetAll()
        {
            Dictionary<uint, ParkingControllerParam> result = new Dictionary<uint, ParkingControllerParam>();
            // The mapper is used for its side effect of filling result, and the returned list of
            // IDs is discarded. Rows arrive sorted by DeviceID and then SealId, so each
            // controller's modes keep that order.
            Query("SELECT * FROM dev_open_barrier_mode ORDER BY DeviceID, SealId", null, r =>
            {
                uint id = (uint)Int(r, "DeviceID");
                if (!result.ContainsKey(id))
                {
                    result[id] = new ParkingControllerParam { OpenModelSet = new List<OpenBarrierModeInfo>() };
                }
                result[id].OpenModelSet.Add(new OpenBarrierModeInfo { SealId = Int(r, "SealId"), OpenBarrierMode = (EnumOpenBarrierMode)Int(r, "OpenBarrierMode") });
                return id;
            });
            return result;
        }
    }

    /// <summary>
    /// 通行规则（par_passage_rules 一行）与按套餐的过闸设置（par_passage_set）
    /// </summary>
    public class PassageRulesManager : DBManagerBase, IPassageRules
    {
        public PassageRulesInfo GetPassageRules()
        {
            // Only the first row by ID is used; an empty table yields a default PassageRulesInfo,
            // never null.
            return Query("SELECT * FROM par_passage_rules ORDER BY ID LIMIT 1", null, r => new PassageRulesInfo
            {
                MonthCredentialEnterOutMode = (EnumEnterOutMode)Int(r, "MonthCredentialEnterOutMode"),
                RecPrecision = Int(r, "RecPrecision"),
                CompareFailProcessMode = (enumCompareFailMode)Int(r, "CompareFailProcessMode"),
                CompareFailProcessCharge = Int(r, "CompareFailProcessCharge"),
                MonthCarStayViolatedTime = Int(r, "MonthCarStayViolatedTime"),
                TempCarQuickExit = Int(r, "TempCarQuickExit"),
                TempCarStayViolatedMoney = Int(r, "TempCarStayViolatedMoney")
            }).FirstOrDefault() ?? new PassageRulesInfo();
        }

        public List<PassageSet> GetPassageSet()
        {
            SetMealManager setMeals = new SetMealManager();
            // Runs one set meal query per passage row; an unknown set meal ID still yields a stub
            // carrying just that ID.
            return Query("SELECT * FROM par_passage_set", null, r => new PassageSet
            {
                SetMeal = setMeals.GetByIndex(Int(r, "SetMealID")) ?? new SetMealInfo { ID = Int(r, "SetMealID") },
                PassBarrierOpen = (EnumPassBarrierOpen)Int(r, "PassBarrierOpen")
            });
        }
    }

    public class PayTypeManager : DBManagerBase, IPayTypeManager
    {
        public List<PayTypeInfo> GetSupportPayTypes()
        {
            return Query("SELECT * FROM par_pay_type ORDER BY ID", null, r => new PayTypeInfo
            {
                ID = Int(r, "ID"),
                Name = Str(r, "Name"),
                Description = Str(r, "Description"),
                WitholdFlag = Int(r, "WitholdFlag") == 1,
                IsCloudPay = Int(r, "IsCloudPay") == 1
            });
        }
    }

    public class DiscountPolicyManager : DBManagerBase, IDiscountPolicyManager
    {
        public List<DiscountPolicy> GetAllPolicy()
        {
            // One DiscountPolicy per row, in ID order.
            return Query("SELECT ID FROM par_discount_policy ORDER BY ID", null, r => new DiscountPolicy());
        }
    }

    /// <summary> 优惠券：用例只注入，不调用成员 </summary>
    public class CouponManager : ICouponManager
    {
    }

    /// <summary>
    /// 车场信息（par_park_info）：缴费二维码地址，{0} 换成入场记录号
    /// </summary>
    public class ParkInfoManager : DBManagerBase, IParkInfoManager
    {
        public string GetQRCodeUrl(string enterId)
        {
            // Takes QRCodeUrl from the first park row; a missing row or a NULL value returns null.
            string url = (string)Scalar("SELECT QRCodeUrl FROM par_park_info ORDER BY ID LIMIT 1");
            // The URL is a format string: for example, "pay?id={0}" with enterId "E42" gives
            // "pay?id=E42". A brace that is not a valid placeholder makes string.Format throw.
            return url == null ? null : string.Format(url, enterId);
        }
    }

    /// <summary>
    /// 收费标准（par_charging_standard 一条生效）与各套餐的参数
    /// </summary>
    public class ChargingStandardManager : DBManagerBase, IChargingStandardManager
    {
        public ChargingStandardInfo Get()
        {
            // Takes any one row, since there is no ORDER BY; returns null when the table is empty.
            return Query("SELECT * FROM par_charging_standard LIMIT 1", null,
                r => new ChargingStandardInfo { FeeNO = Str(r, "FeeNO"), ConfigFilePath = Str(r, "ConfigFilePath") }).FirstOrDefault();
        }

        /// <summary> 新的收费标准替换旧的 </summary>
        public bool SaveChargingStandard(ChargingStandardInfo info)
        {
            // Clears all rows so that only the new standard remains; the delete has already run
            // even if the insert then fails.
            Execute("DELETE FROM par_charging_standard");
            // A null FeeNO is stored as an empty string.
            return Execute("INSERT INTO par_charging_standard (FeeNO, ConfigFilePath) VALUES (@FeeNO, @ConfigFilePath)",
                new { FeeNO = info.FeeNO ?? "", info.ConfigFilePath }) > 0;
        }

        public bool DeleteChargingStandard(ChargingStandardInfo info)
        {
            // Matches on either field, so it removes every row that shares the fee number or the
            // file path; a null field matches nothing.
            return Execute("DELETE FROM par_charging_standard WHERE FeeNO=@FeeNO OR ConfigFilePath=@ConfigFilePath", info) > 0;
        }

        public List<ChargeStandardSealTypeParam> GetParam()
        {
            return Query("SELECT SealID FROM par_charging_standard_param ORDER BY SealID", null, r => new ChargeStandardSealTypeParam { SealID = Int(r, "SealID") });
        }

        public bool SaveChargingStandardParam(ChargeStandardSealTypeParam param)
        {
            // REPLACE INTO replaces a row that clashes on a unique key instead of failing.
            return Execute("REPLACE INTO par_charging_standard_param (SealID) VALUES (@SealID)", param) > 0;
        }

        public bool DeleteChargingStandardParam(ChargeStandardSealTypeParam param)
        {
            return Execute("DELETE FROM par_charging_standard_param WHERE SealID=@SealID", param) > 0;
        }

        public bool SaveMonthCardChargingStandard(MonthDelayParam param)
        {
            // Each call inserts a new JSON row; nothing here removes earlier rows.
            return Execute("INSERT INTO par_month_delay_param (Data) VALUES (@Data)", new { Data = ToJson(param) }) > 0;
        }
    }

    /// <summary>
    /// 显示与语音（das_basic 按提示类型存 JSON，IsDefault 区分默认与自定义；das_extend_card、das_extend_holiday）
    /// </summary>
    public class DisplayAndSoundDataManager : DBManagerBase, IDisplayAndSoundDataManager
    {
        public List<DisplayAndSoundData> GetAllBasicData(bool isDefault)
        {
            // isDefault is bound as a bool: true reads the default set and false reads the custom
            // set.
            return QueryData<DisplayAndSoundData>("SELECT Data FROM das_basic WHERE IsDefault=@isDefault ORDER BY ChangingId", new { isDefault });
        }

        public int AddBasicData(DisplayAndSoundData data)
        {
            // Writes always store IsDefault 0, the custom set. The returned count comes from MySQL
            // REPLACE, which reports 2 when an existing row was replaced.
            return Execute("REPLACE INTO das_basic (ChangingId, IsDefault, Data) VALUES (@ChangingId, 0, @Data)", new { data.ChangingId, Data = ToJson(data) });
        }

        public List<OfflineDisplayAndSoundDataExtendCard> GetAllExtendCard()
        {
            return Query("SELECT * FROM das_extend_card ORDER BY SealId", null, r => new OfflineDisplayAndSoundDataExtendCard
            {
                SealId = Int(r, "SealId"),
                Title = Str(r, "Title"),
                SealNamePlay = Str(r, "SealNamePlay"),
                NeedCarNum = Int(r, "NeedCarNum") == 1,
                NeedHello = Int(r, "NeedHello") == 1
            });
        }

        public int AddExtendCard(OfflineDisplayAndSoundDataExtendCard card)
        {
            // Every public property of card is bound, and the bool flags are stored in the
            // NeedCarNum and NeedHello columns.
            return Execute("REPLACE INTO das_extend_card (SealId, Title, SealNamePlay, NeedCarNum, NeedHello) VALUES (@SealId, @Title, @SealNamePlay, @NeedCarNum, @NeedHello)", card);
        }

        public int DeleteExtendCard()
        {
            return Execute("DELETE FROM das_extend_card");
        }

        public List<OfflineDisplayAndSoundDataExtendHoliday> GetAllExtendHoliday()
        {
            return Query("SELECT * FROM das_extend_holiday ORDER BY ID", null, r => new OfflineDisplayAndSoundDataExtendHoliday
            {
                Hello = Str(r, "Hello"),
                StartDateDtm = Time(r, "StartDate"),
                EndDateDtm = Time(r, "EndDate")
            });
        }

        public int AddExtendHoliday(OfflineDisplayAndSoundDataExtendHoliday holiday)
        {
            // Parameters come from the holiday object's properties, so @StartDateDtm and
            // @EndDateDtm bind its DateTime members, while the columns are named StartDate and
            // EndDate.
            return Execute("INSERT INTO das_extend_holiday (Hello, StartDate, EndDate) VALUES (@Hello, @StartDateDtm, @EndDateDtm)", holiday);
        }

        public int DeleteExtendHoliday()
        {
            return Execute("DELETE FROM das_extend_holiday");
        }
    }

    /// <summary>
    /// 视频源（dev_video_source）：整表替换
    /// </summary>
    public class VideoSourceManager : DBManagerBase, IVideoSourceManager
    {
        public void AddVideoSource(List<VideoSource> videoSources)
        {
            // Whole-table replace: an empty list leaves the table empty.
            Execute("DELETE FROM dev_video_source");
            foreach (VideoSource vs in videoSources)
            {
                Execute("INSERT INTO dev_video_source (CamreaIp, Name, IPAddress, DisplayIndex, MasterID, Channel) VALUES (@CamreaIp, @Name, @IPAddress, @DisplayIndex, @MasterID, @Channel)",
                    new { vs.CamreaIp, vs.Name, vs.IPAddress, vs.DisplayIndex, vs.MasterID, vs.Channel });
            }
        }

        public List<VideoSource> GetVideoSource()
        {
            // Sorted by DisplayIndex; MasterID is read as int and cast to uint.
            return Query("SELECT * FROM dev_video_source ORDER BY DisplayIndex", null, r => new VideoSource
            {
                CamreaIp = Str(r, "CamreaIp"),
                Name = Str(r, "Name"),
                IPAddress = Str(r, "IPAddress"),
                DisplayIndex = Int(r, "DisplayIndex"),
                MasterID = (uint)Int(r, "MasterID"),
                Channel = Int(r, "Channel")
            });
        }
    }

    /// <summary>
    /// 对讲号（dev_video_talk，DeviceType 1 控制机、2 岗亭盒子、3 中心收费盒子、4 缴费机）；项目编号在设置 ProjectNO
    /// </summary>
    public class VideoTalkIdInfoManager : DBManagerBase, IVideoTalkIdInfoManager
    {
        private static List<SpeakIdParam> ByTypes(params int[] types)
        {
            // The types are joined into text such as "3,4" and matched with FIND_IN_SET, so one
            // parameter covers several device types.
            return Query("SELECT DeviceId FROM dev_video_talk WHERE FIND_IN_SET(DeviceType, @types)", new { types = string.Join(",", types) }, r => new SpeakIdParam { DeviceId = Str(r, "DeviceId") });
        }

        public List<SpeakIdParam> GetControllerSpeakIds()
        {
            return ByTypes(1);
        }

        public List<SpeakIdParam> GetParkBoxSpeakIds()
        {
            return ByTypes(2);
        }

        public List<SpeakIdParam> GetCenterChargeBoxAndPayCastMachine()
        {
            return ByTypes(3, 4);
        }

        public List<SpeakIdParam> GetDeviceSpeakIds(int deviceType)
        {
            return ByTypes(deviceType);
        }

        public string GetDeviceNameFromId(string deviceId)
        {
            // Returns null when no row has that device ID or the name is NULL.
            return (string)Scalar("SELECT DeviceName FROM dev_video_talk WHERE DeviceId=@deviceId", new { deviceId });
        }

        public string GetParkBoxProjectNO()
        {
            // Returns an empty string when the ProjectNO key is not set, following
            // SettingManager.Get.
            return new SettingManager().Get("ProjectNO");
        }

        public SpeakParam GetSpeakParam()
        {
            return new SettingManager().Get("SpeakParam") == null ? null : new SpeakParam();
        }
    }

    /// <summary>
    /// 区域车位（area_parking_place）与区域的设备（area_device）
    /// </summary>
    public class AreaParkingPlaceManager : DBManagerBase, IAreaParkingPlaceManager
    {
        /// <summary>
        /// A single slot set by SetParkingPlaceChangedCallback; a later call replaces the earlier
        /// callback, and null turns notification off.
        /// </summary>
        private Action<AreaParkingPlaceStatisticsInfo> m_changedCallback;

        /// <summary>
        /// The where text follows the table name, so it must start with WHERE or be empty. Every
        /// call loads the full device list once, then runs one area_device query per area row.
        /// </summary>
        private static List<AreaParkingPlaceInfo> Get(string where, object args)
        {
            List<DeviceInfo> devices = new DeviceInfoManager().GetAll();
            return Query("SELECT * FROM area_parking_place " + where + " ORDER BY AreaNo", args, r => new AreaParkingPlaceInfo
            {
                // Only the area number is filled on Area here.
                AreaInfo = new Area { No = Str(r, "AreaNo") },
                RemainParkingPlace = Int(r, "RemainParkingPlace"),
                UpdateTime = Time(r, "UpdateTime"),
                DownLoadTime = Time(r, "DownLoadTime"),
                NeedDownLoadImmediately = Int(r, "NeedDownLoadImmediately") == 1
            }).Select(x =>
            {
                List<uint> ids = DeviceIds(x.AreaInfo.No);
                // The area's devices are those whose ID appears in area_device for this area, in
                // device list order; IDs with no device row are skipped.
                x.AreaInfo.Devices = devices.Where(d => ids.Contains(d.ID)).ToList();
                return x;
            }).ToList();
        }

        private static List<uint> DeviceIds(string areaNo)
        {
            return Query("SELECT DeviceID FROM area_device WHERE AreaNo=@areaNo", new { areaNo }, r => (uint)Int(r, "DeviceID"));
        }

        public List<AreaParkingPlaceInfo> GetAllAreaParkingPlaceInfo()
        {
            return Get("", null);
        }

        public List<AreaParkingPlaceStatisticsInfo> GetAllStatistics()
        {
            return Get("", null).Select(x => new AreaParkingPlaceStatisticsInfo { AreaInfo = x.AreaInfo, RemainParkingPlace = x.RemainParkingPlace }).ToList();
        }

        public AreaParkingPlaceStatisticsInfo GetStatisticsByAreaNO(string areaNo)
        {
            // Returns null when no such area exists.
            return Get("WHERE AreaNo=@areaNo", new { areaNo }).Select(x => new AreaParkingPlaceStatisticsInfo { AreaInfo = x.AreaInfo, RemainParkingPlace = x.RemainParkingPlace }).FirstOrDefault();
        }

        public AreaParkingPlaceInfo GetAreaParkingPlaceByDeviceID(uint deviceId)
        {
            // If the device belongs to several areas, the first area by AreaNo is returned.
            return Get("WHERE AreaNo IN (SELECT AreaNo FROM area_device WHERE DeviceID=@deviceId)", new { deviceId }).FirstOrDefault();
        }

        public List<uint> GetDeviceIDByPlaceArea(string areaNo)
        {
            return DeviceIds(areaNo);
        }

        /// <summary> 调度区域里的控制机 </summary>
        public List<ParkingController> GetScheduleAreaDevice()
        {
            // Collects device IDs from every area flagged IsSchedule; of those, only parking
            // controllers pass the filter.
            List<uint> ids = Query("SELECT d.DeviceID FROM area_device d JOIN area_parking_place a ON a.AreaNo=d.AreaNo WHERE a.IsSchedule=1", null, r => (uint)Int(r, "DeviceID"));
            return new DeviceInfoManager().GetAllParkingControllers().Where(x => ids.Contains(x.ID)).ToList();
        }

        public bool CheckIsScheduleArea(string areaNo)
        {
            return Convert.ToInt32(Scalar("SELECT COUNT(1) FROM area_parking_place WHERE AreaNo=@areaNo AND IsSchedule=1", new { areaNo })) > 0;
        }

        public bool UpdateAreaParkingPlace(AreaParkingPlaceInfo info)
        {
            // UpdateTime comes from the server clock. Unlike UpdateParkingPlaceStatistics, this
            // method fires no callback.
            return Execute("UPDATE area_parking_place SET RemainParkingPlace=@RemainParkingPlace, UpdateTime=NOW(), DownLoadTime=@DownLoadTime, NeedDownLoadImmediately=@NeedDownLoadImmediately WHERE AreaNo=@AreaNo",
                new { info.RemainParkingPlace, info.DownLoadTime, info.NeedDownLoadImmediately, AreaNo = info.AreaInfo.No }) > 0;
        }

        /// <summary> 更新区域余位并通知界面 </summary>
        public bool UpdateParkingPlaceStatistics(AreaParkingPlaceStatisticsInfo info)
        {
            bool result = Execute("UPDATE area_parking_place SET RemainParkingPlace=@RemainParkingPlace, UpdateTime=NOW() WHERE AreaNo=@AreaNo",
                new { info.RemainParkingPlace, AreaNo = info.AreaInfo.No }) > 0;
            // The callback fires only when the update reported an affected row, and it runs
            // synchronously before this method returns.
            if (result && m_changedCallback != null)
            {
                m_changedCallback(info);
            }
            return result;
        }

        public void SetParkingPlaceChangedCallback(Action<AreaParkingPlaceStatisticsInfo> callback)
        {
            m_changedCallback = callback;
        }
    }
}
