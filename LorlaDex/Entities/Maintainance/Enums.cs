namespace LorlaDex.Entities.Maintainance
{
    public enum EnumDeviceEntryType
    {
        小入口 = 1,
        大入口 = 2,
        Enter,
        BothEnterOut,
        EnterOut,
        出口机,
        疏导通道,
        入口脉冲,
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

    public enum enumCompareFailMode
    {
        绿灯放行,
        套餐计费,
        FixedCharge,
    }

    public enum enumDeviceType
    {
        CAMERA,
        CAMERA_DEPEND2,
    }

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
