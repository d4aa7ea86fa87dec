/*
 * Defines the credential, personnel, plate-lock, special-vehicle, VIP-pass, vehicle and visitor
 * records, plus the manager interfaces that look them up or change them. Only SpecialVehicleInfo
 * and Vehicle hold logic: a validity-window check against the local clock and a plate-colour test.
 * The pass adapter fills a Vehicle from each controller event.
 */
using FenneTec.QuateRix;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.OperatorManage;
using System;
using System.Collections.Generic;

namespace LorlaDex.Entities.CredentialManage
{
    /// <summary>
    /// Type and State use aliased enums, so 车牌 and Car, or 正常 and Valid, are the same stored value.
    /// </summary>
    public class CredentialInfo
    {
        public string No { get; set; }
        public PersonnelInfo Owner { get; set; }
        public string Plate { get; set; }
        public EnumCredentialState State { get; set; }
        public EnumCredentialType Type { get; set; }
    }

    public interface ICredentialManager
    {
        List<CredentialInfo> GetCredentialByCriticalInfo(string text);
        CredentialInfo GetCredentialByPlate(string text);
        CredentialInfo GetVisitorCredentialInfo(VisitorInfo visitorInfo);
        CredentialInfo GetCredential(EnumCredentialType type, string no, int flag);
    }

    public interface IPersonManager
    {
        PersonnelInfo GetTempPersonnel();
        PersonnelInfo GetByCredentialNO(string text);
    }

    public interface IPlateLockManager
    {
        bool UnPlateLock(PlateLockInfo plateLockInfo);
        bool JudgePlateLockCar(string text, string text2);
        PlateLockInfo GetPlateLockInfo(PlateLockInfo info);
    }

    public interface ISpecialVehicle
    {
        List<SpecialVehicleInfo> GetAll();
    }

    public interface IVipPassManager
    {
        int Save(VIPPassInfo vIPPassInfo);
    }

    public interface IVisitorManager
    {
        bool AddAppointment(VisitorAppointmentInfo visitorAppointmentInfo);
        bool AddVisitorRecord(VisitorInfo visitorInfo, string text);
        bool CancelAppointment(string text);
        List<VisitorAppointmentInfo> GetAllVisitorAppointmentInfo();
        VisitorAppointmentInfo GetAppointmentByAppointmentNo(string text);
        VisitorAppointmentInfo GetAppointmentByCarNO(string text);
        bool VisitorPermitThroughCancelOpenGate(string text, string text2, string text3);
        bool UpdateAppointmentStatus(string text, string text2, int value);
    }

    /// <summary>
    /// A person may hold several virtual slots, each with its own set meal, date range and vehicle
    /// count.
    /// </summary>
    public class PersonnelInfo
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string No { get; set; }
        public List<VirtualSlotInfo> VirtualSlot { get; set; }
        public string IdentityNO { get; set; }
        public int IdentityType { get; set; }
        public int Sex { get; set; }
    }

    /// <summary>
    /// DeviceId is a uint like DeviceInfo.ID, so it can be compared directly with controller IDs.
    /// </summary>
    public class PlateLockInfo
    {
        public string Message { get; set; }
        public int Status { get; set; }
        public uint DeviceId { get; set; }
        public string PersonNo { get; set; }
        public string Plate { get; set; }
    }

    public class SpecialVehicleInfo
    {
        public DateTime EndTime { get; set; }
        public string Plate { get; set; }
        public DateTime StartTime { get; set; }
        public string OwnerName { get; set; }

        /// <summary> 当前时间在有效期内 </summary>
        public bool CheckValidity()
        {
            // The clock is read once so both comparisons use the same instant.
            DateTime now = DateTime.Now;
            // Both ends are inclusive and compared to the tick. With StartTime 08:00 and EndTime
            // 18:00 on one day, 18:00:00 passes and 18:00:01 fails. An unset EndTime is
            // DateTime.MinValue, which makes every check fail.
            return now >= StartTime && now <= EndTime;
        }
    }

    /// <summary>
    /// Keeps both the plate string and the SpecialVehicleInfo it refers to. The controller is held
    /// as its base DeviceInfo type.
    /// </summary>
    public class VIPPassInfo
    {
        public EnumEnterOutType EnterOutType { get; set; }
        public string ID { get; set; }
        public DeviceInfo ParkingController { get; set; }
        public string PicturePath { get; set; }
        public string Remark { get; set; }
        public SpecialVehicleInfo Vehicle { get; set; }
        public string Plate { get; set; }
        public OperatorInfo Operator { get; set; }
        public DateTime EventTime { get; set; }
    }

    /// <summary>
    /// The pass adapter fills Plate and OriginalPlate with the same value, leaves Logo and
    /// VehicleColor empty, and sets PlateColor to 0 when the event carries no colour.
    /// </summary>
    public class Vehicle
    {
        public string Logo { get; set; }
        public string OriginalPlate { get; set; }
        public string Plate { get; set; }
        public int PlateColor { get; set; }
        public string VehicleColor { get; set; }

        /// <summary> 黄牌为大车 </summary>
        public bool IsBigCar()
        {
            // Compares the stored int with enmPlateColor's numbering, so PlateColor must hold that
            // enum's values, not EnumPlateColor's.
            return PlateColor == (int)enmPlateColor.YELLOW;
        }
    }

    /// <summary>
    /// Adds only the appointment number, so an appointment can be passed anywhere a VisitorInfo is
    /// taken, such as IVisitorManager.AddVisitorRecord.
    /// </summary>
    public class VisitorAppointmentInfo : VisitorInfo
    {
        public string AppointmentNo { get; set; }
    }

    /// <summary>
    /// Person, SetMeal and Week are references that stay null unless set. CredentialType uses the
    /// same aliased enum as CredentialInfo.
    /// </summary>
    public class VisitorInfo
    {
        public string CredentialNo { get; set; }
        public EnumCredentialType CredentialType { get; set; }
        public string OperatorNo { get; set; }
        public PersonnelInfo Person { get; set; }
        public SetMealInfo SetMeal { get; set; }
        public string SnapPath { get; set; }
        public string Plate { get; set; }
        public string VisitorName { get; set; }
        public string IdentityNO { get; set; }
        public int IdentityType { get; set; }
        public int Sex { get; set; }
        public string Telephone { get; set; }
        public WeekInfo Week { get; set; }
    }

    /// <summary>
    /// One entry of PersonnelInfo.VirtualSlot. StopUsing is an int rather than a bool.
    /// </summary>
    public class VirtualSlotInfo
    {
        public DateTime EndDate { get; set; }
        public bool IsDefault { get; set; }
        public SetMealInfo SetMeal { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime StopServiceTime { get; set; }
        public int StopUsing { get; set; }
        public int VehicleCount { get; set; }
    }
}
