/*
 * Device and maintenance data: controller and device records, version and status snapshots, HTTP
 * and speaker settings, set meals, passage rules, and the manager interfaces that return them. On
 * a controller state change, StateManager calls Update on every registered observer from a copy of
 * its list. SetMealInfo sorts set-meal types into monthly and non-monthly. WeekInfo joins its
 * seven weekday flags into one string.
 */
using System;
using System.Collections.Generic;

namespace LorlaDex.Entities.Maintainance
{
    /// <summary>
    /// StateManager.OnStateChanged calls this once per change for each registered observer, outside
    /// its lock.
    /// </summary>
    public interface IObserver
    {
        /// <summary> 设备状态变化 </summary>
        void Update(ParkingController controller);
    }

    /// <summary>
    /// Hardware identity of one device, tied to the same uint DeviceId used across these records.
    /// </summary>
    public class CPUIDInfo
    {
        public string BluetoothAddress { get; set; }
        public string CpuId { get; set; }
        public uint DeviceId { get; set; }
        public string Mac { get; set; }
    }

    /// <summary>
    /// DeviceVersion nests further CustomerVersion entries, so versions can form a tree.
    /// ProgramVersions lists per-program builds.
    /// </summary>
    public class CustomerVersion
    {
        public DateTime CompileTime { get; set; }
        public string Customer { get; set; }
        public uint DeviceID { get; set; }
        public List<CustomerVersion> DeviceVersion { get; set; }
        public string HardwareVersion { get; set; }
        public string Model { get; set; }
        public string OrderID { get; set; }
        public List<ProgramVersion> ProgramVersions { get; set; }
        public string Version { get; set; }
    }

    public class DeviceHistoryInfo
    {
        public uint CurrentCount { get; set; }
        public uint currentPeriod { get; set; }
        public DateTime StartTime { get; set; }
        public uint TotalCount { get; set; }
        public uint TotalPeriod { get; set; }
        public uint TotalUpdateCount { get; set; }
        public DateTime UpdateTime { get; set; }
    }

    /// <summary>
    /// Base record for devices, which ParkingController and Sense extend. The pass adapter matches
    /// a controller by IP or ID and passes EnterOutType, cast to int, into the pass record.
    /// </summary>
    public class DeviceInfo
    {
        public enumDeviceType enumDeviceType { get; set; }
        public string GateWay { get; set; }
        public uint ID { get; set; }
        public string IP { get; set; }
        public bool IsParkingControll { get; set; }
        public string Mac { get; set; }
        public string Mask { get; set; }
        public string Name { get; set; }
        public uint ParentDeviceID { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// The numeric value becomes the record type; for example, 大入口 gives 1.
        /// </summary>
        public EnumDeviceEntryType EnterOutType { get; set; }
    }

    public class DeviceParam
    {
        public string ParamValue { get; set; }
    }

    public class DeviceParams
    {
        public HTTPServerInfo HTTPParam { get; set; }
        public LoadSpeakerParam LoadSpeakParam { get; set; }
    }

    public class DeviceStatusSnapInfo
    {
        public string Dir { get; set; }
        public List<StorageStatusSnapInfo> FdiskInfo { get; set; }
        public uint Flash { get; set; }
        public string IP { get; set; }
        public string Remark { get; set; }
        public string ServerName { get; set; }
        public EnumServerType ServerType { get; set; }
        public string SystemType { get; set; }
        public CpuStatusSnapInfo CpuInfo { get; set; }
        public RamStatusSnapInfo MenInfo { get; set; }
    }

    public class HTTPServerInfo
    {
        public string ADFileDir { get; set; }
        public string LogDir { get; set; }
        public string Password { get; set; }
        public string PhotoDir { get; set; }
        public string UpdateDir { get; set; }
        public string UserName { get; set; }
    }

    public interface IDeviceInfoManager
    {
        /// <summary>
        /// This list is what the pass adapter searches on each vehicle event.
        /// </summary>
        List<ParkingController> GetAllParkingControllers();
        List<DeviceInfo> GetAll();
        ParkingController GetByDeviceId(uint deviceId);
    }

    public interface IParkingControllerParamManager
    {
        /// <summary>
        /// Keyed by a uint, the same type as DeviceInfo.ID.
        /// </summary>
        Dictionary<uint, ParkingControllerParam> GetAll();
    }

    public interface IPassageRules
    {
        PassageRulesInfo GetPassageRules();
        List<PassageSet> GetPassageSet();
    }

    public interface ISetMealManager
    {
        List<SetMealInfo> GetAllMonthMealHaveFullDate();
        SetMealInfo ConvertToTempSetMeal(SetMealInfo setMealInfo);
        SetMealInfo GetByIndex(int value);
        List<SetMealInfo> GetAll();
    }

    public class MinutePeriod
    {
        public string End { get; set; }
        public string Start { get; set; }
    }

    public class NeedUpdateNotify
    {
        public uint DeviceID { get; set; }
        public string FilePath { get; set; }
    }

    /// <summary>
    /// Extends DeviceInfo with nameplate, software, registration and online state. SubDeviceInfos
    /// lists devices under this controller, and Mac2 holds extra MAC strings.
    /// </summary>
    public class ParkingController : DeviceInfo
    {
        public string Company { get; set; }
        public string CPUID { get; set; }
        public string HardwareVersion { get; set; }
        public string[] Mac2 { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string NamePlateDna { get; set; }
        public string ProductDate { get; set; }
        public int RegisterState { get; set; }
        public string SN { get; set; }
        public string SoftwareVersion { get; set; }
        public string Summary { get; set; }
        public int ActivateState { get; set; }
        public List<DeviceInfo> SubDeviceInfos { get; set; }
        public bool IsOnLine { get; set; }
        public bool IsApproved { get; set; }
    }

    public class ParkingControllerIntactParam
    {
        public string All { get; set; }
        public string Box { get; set; }
        public string Single { get; set; }
    }

    public class PassageRulesInfo
    {
        public int CompareFailProcessCharge { get; set; }
        /// <summary>
        /// An unset mode is 0, which enumCompareFailMode leaves unnamed.
        /// </summary>
        public enumCompareFailMode CompareFailProcessMode { get; set; }
        public EnumEnterOutMode MonthCredentialEnterOutMode { get; set; }
        public int RecPrecision { get; set; }
        public int MonthCarStayViolatedTime { get; set; }
        public int TempCarQuickExit { get; set; }
        public int TempCarStayViolatedMoney { get; set; }
    }

    public class PsamCardNoInfo
    {
        public string AuthCardNo { get; set; }
        public uint DeviceID { get; set; }
        public string MainCardNo { get; set; }
    }

    public class SetMealInfo
    {
        public int ID { get; set; }
        public EnumSetMealType SetMealType { get; set; }
        public string NickName { get; set; }
        public EffectiveTimeInfo EffectiveTime { get; set; }
        public int SealTempId { get; set; }
        public WeekInfo Week { get; set; }
        public string DefaultName { get; set; }

        /// <summary> 月租类套餐（按月、按期限），其余（常时段等）为临时类 </summary>
        public bool IsMonth()
        {
            // Returns true for six types: 某月, 某月某天, 某月某时, NumberMonth, PeriodStyleCount and
            // PeriodStyleTime. NotPeriod, 常时段, WithoutPass, Event, VisitorCar and any undefined
            // int fall to default and return false, so a VisitorCar meal counts as non-monthly.
            switch (SetMealType)
            {
                case EnumSetMealType.某月:
                case EnumSetMealType.某月某天:
                case EnumSetMealType.某月某时:
                case EnumSetMealType.NumberMonth:
                case EnumSetMealType.PeriodStyleCount:
                case EnumSetMealType.PeriodStyleTime:
                    return true;
                default:
                    return false;
            }
        }
    }

    /// <summary>
    /// Holds the observers of controller state changes; every access to the list locks on the list
    /// itself.
    /// </summary>
    public class StateManager
    {
        private readonly List<IObserver> m_observers = new List<IObserver>();

        public void AddObserver(IObserver observer)
        {
            lock (m_observers)
            {
                // Contains uses the observer's Equals, so adding the same instance twice registers
                // it only once.
                if (!m_observers.Contains(observer)) m_observers.Add(observer);
            }
        }

        /// <summary> 通知所有观察者设备状态变化 </summary>
        public void OnStateChanged(ParkingController controller)
        {
            List<IObserver> observers;
            // The list is copied under the lock and notified outside it. An observer may therefore
            // call AddObserver from Update without deadlock, and a new addition does not disturb
            // the loop in progress.
            lock (m_observers) observers = new List<IObserver>(m_observers);
            // Observers run in registration order on the caller's thread. An exception from one
            // stops the rest and propagates to the caller.
            observers.ForEach(o => o.Update(controller));
        }
    }

    /// <summary>
    /// Pairs a controller with a list of IP strings.
    /// </summary>
    public class SubDevicesIpPool
    {
        public ParkingController Controller { get; set; }
        public List<string> IPPool { get; set; }
    }

    public class TicketParam
    {
        public string ContactInfo { get; set; }
        public string MasterTitle { get; set; }
        public string ParkInfo { get; set; }
        public string SlaveTitle { get; set; }
        public string Url { get; set; }
        public string WelcomeInfo { get; set; }
    }

    public class UpdateEvent
    {
        public string CompileTime { get; set; }
        public string Customer { get; set; }
        public string OldVersion { get; set; }
        public string OrderId { get; set; }
        public string Reason { get; set; }
        public int Result { get; set; }
        public string Version { get; set; }
        public DateTime Eventtime { get; set; }
    }

    /// <summary>
    /// Day0 to Day6 run Sunday to Saturday; IsPeriod is not part of the string.
    /// </summary>
    public class WeekInfo
    {
        public bool Day0 { get; set; }
        public bool Day1 { get; set; }
        public bool Day2 { get; set; }
        public bool Day3 { get; set; }
        public bool Day4 { get; set; }
        public bool Day5 { get; set; }
        public bool Day6 { get; set; }
        public bool IsPeriod { get; set; }

        /// <summary> 周日到周六是否可用，如 "True;False;..."（下标同 DayOfWeek） </summary>
        public string GetWeekInfoString()
        {
            // bool.ToString gives "True" or "False", so a week with every day enabled yields seven
            // "True" values joined by six semicolons, with none trailing.
            return string.Join(";", new[] { Day0, Day1, Day2, Day3, Day4, Day5, Day6 });
        }
    }

    /// <summary>
    /// A sensor device whose SenseState defaults to LowLevelSense (0).
    /// </summary>
    public class Sense : DeviceInfo
    {
        public EnumSenseState SenseState { get; set; }
    }

    /// <summary>
    /// Pairs an opening mode with an int SealId; an unset mode is Manual (0).
    /// </summary>
    public class OpenBarrierModeInfo
    {
        public EnumOpenBarrierMode OpenBarrierMode { get; set; }
        public int SealId { get; set; }
    }

    /// <summary>
    /// Total and Use are uint counts whose unit the code leaves open.
    /// </summary>
    public class StorageStatusSnapInfo
    {
        public string Dir { get; set; }
        public uint Total { get; set; }
        public uint Use { get; set; }
    }

    public class RamStatusSnapInfo
    {
        public uint Total { get; set; }
        public uint Use { get; set; }
    }

    public class CpuStatusSnapInfo
    {
        public string Model { get; set; }
        /// <summary>
        /// Percent is kept as a string, not a number.
        /// </summary>
        public uint Nucleus { get; set; }
        public string Percent { get; set; }
    }

    public class ProgramVersion
    {
        public DateTime CompileTime { get; set; }
        public string ProgramName { get; set; }
        public string Version { get; set; }
    }

    /// <summary>
    /// Pairs a barrier-opening choice with a set meal.
    /// </summary>
    public class PassageSet
    {
        public EnumPassBarrierOpen PassBarrierOpen { get; set; }
        public SetMealInfo SetMeal { get; set; }
    }

    /// <summary>
    /// Holds two start/end period pairs, each with its own talk ID and port.
    /// </summary>
    public class LoadSpeakerParam
    {
        public string EndPeriod1 { get; set; }
        public string EndPeriod2 { get; set; }
        public string StartPeriod1 { get; set; }
        public string StartPeriod2 { get; set; }
        public string TalkID1 { get; set; }
        public string TalkID2 { get; set; }
        public int TalkPort1 { get; set; }
        public int TalkPort2 { get; set; }
    }

    public class EffectiveTimeInfo
    {
        public DateTime EndTimeDtm { get; set; }
        public DateTime StartTimeDtm { get; set; }
    }

    /// <summary>
    /// Holds one OpenBarrierModeInfo per list entry for a controller.
    /// </summary>
    public class ParkingControllerParam
    {
        public List<OpenBarrierModeInfo> OpenModelSet { get; set; }
    }
}
