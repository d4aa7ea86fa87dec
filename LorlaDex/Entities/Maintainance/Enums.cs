/*
 * Device and set-meal enums. Lane types carry explicit values that double as the entry/exit record
 * type, and several names alias the same value. Enums without members still default to 0.
 */
namespace LorlaDex.Entities.Maintainance
{
    /// <summary>
    /// 车道（控制机）类型：其值即该车道的记录类型（8B0 适配器把它交给 VehiclePassInfo.EnterOutType）：大入 1、大出 2、小入 3、小出 4；
    /// 入口一类为奇数、出口一类为偶数（UCNotMotorVehicle 按 % 2 判断进出）。一台入口控制机配 1（Enter/入口机/大入口），一台出口控制机配 2（出口机）
    /// </summary>
    public enum EnumDeviceEntryType
    {
        小入口 = 3,
        大入口 = 1,
        Enter = 大入口,
        BothEnterOut = 7,
        EnterOut = 5,
        出口机 = 2,
        疏导通道 = 6,
        入口脉冲 = 9,
        入口机 = Enter,
    }

    public enum EnumOpenBarrierMode
    {
        Manual,
        确认开闸 = Manual,
    }

    public enum EnumPassBarrierOpen
    {
        Front,
        Back,
        FrontAndBackGate,
        NotOpenBarrier,
        收费不落闸,
        YiDongCheLiangFangXing,
        VIP通行,
    }

    public enum EnumSenseState
    {
        LowLevelSense,
        Trigger,
        /// <summary>
        /// 有车 aliases Trigger (1); LowLevelSense is 0, the default.
        /// </summary>
        有车 = Trigger,
    }

    public enum EnumSetMealType
    {
        NotPeriod,
        PeriodStyleCount,
        PeriodStyleTime,
        某月某天,
        某月某时,
        常时段,
        某月,
        WithoutPass,
        NumberMonth,
        Event,
        VisitorCar,
    }

    /// <summary> 比对失败的处理方式；0 为没有（出场记录不设它时不算比对失败） </summary>
    public enum enumCompareFailMode
    {
        /// <summary>
        /// Starting at 1 gives 套餐计费 the value 2 and FixedCharge 3, leaving 0 for no mode.
        /// </summary>
        绿灯放行 = 1,
        套餐计费,
        FixedCharge,
    }

    public enum enumDeviceType
    {
        CAMERA,
        CAMERA_DEPEND2,
    }

    /// <summary>
    /// With no members, 0 is the only value these types hold by default.
    /// </summary>
    public enum EnumClearDataType
    {

    }

    public enum EnumForbiddenReason
    {

    }

    public enum EnumServerType
    {

    }

    public enum EnumEnterOutMode
    {
        MultiLap,
        多位多车到期续费 = MultiLap,
    }

}
