/*
 * Enumerations for entry/exit handling: validation reasons and results, events, sounds, gate
 * state, charge types and match modes. Members are numbered from 0 in declaration order unless set
 * explicitly. The trailing Chinese or second names in several enums are aliases that share an
 * earlier value, so any stored or sent value depends on member order.
 */
namespace LorlaDex.Entities.EnterOutManage
{
    public enum EnumSystemEventType
    {
        未知,
    }

    public enum DataSource
    {
        Normal,
    }

    public enum SearchParkBillLogs
    {
        Enter,
        Out,
    }

    public enum EnumBillType
    {
        正常账单,
    }

    /// <summary>
    /// Inserting a member before the aliases shifts every later value by one. A member appended
    /// after the last alias continues from that alias. After 即将过期 = MonthCardDueAgain (34), a new
    /// member would get 35, which is already PeriodDudAgain's value.
    /// </summary>
    public enum EnumCheckValidationReason
    {
        未登记,
        黑名单,
        灰名单,
        无权限,
        不在有效时段,
        通道禁止通行,
        允许放行,
        临停,
        已过期,
        黑灰名单月租未过期,
        OnlyUnCalc,
        NotNeedBind,
        CredentialNumberNotExist,
        ALotOnWorkplace,
        OutOrEnterMultiTime,
        RegionParkingPlaceFull,
        AreaSetMealCredentialNumberTimesFull,
        AreaPlaceTimeFull,
        IsPlateLock,
        ParkingSlotFull,
        ParkingSlotFullAllowApplySlot,
        NotIncludedInThePark,
        NoneTime,
        Fare,
        MonthCardExpired,
        NumberMonthExceededLimit,
        AreaSetMealCredentialNumberNotControlSlot,
        AccuracyTimeFull,
        NotFoundTimeSetMealBindingParkingController,
        AccuracyTimeNotFound,
        StoredValueCardLack,
        CardBalance,
        NotOpenControllerTimeFull,
        PeriodNotEnd,
        MonthCardDueAgain,
        PeriodDudAgain,
        MonthCardExpiredAgain,
        AdvancePayParkVipSub,
        TimesCardParkingSlotFullNotUsing,
        OtherCredentialInput,
        VipPaidRepeatedly,
        PeriodCarCanNotEnterOut,
        CarConstraintVip,
        InductiveChargingRequesting,
        ALotOnNonworkplace,
        VehicleNumberMatch,
        NotFindCredentialNo,
        /// <summary>
        /// These aliases equal 12, 24, 36 and 34, the values of CredentialNumberNotExist,
        /// MonthCardExpired, MonthCardExpiredAgain and MonthCardDueAgain.
        /// </summary>
        凭证状态异常 = CredentialNumberNotExist,
        过期 = MonthCardExpired,
        已到期 = MonthCardExpiredAgain,
        即将过期 = MonthCardDueAgain,
    }

    /// <summary>
    /// Fail is 0 and therefore the value of an unset result. The aliases 有效, 拒绝 and 无效 map onto 4,
    /// 2 and 3.
    /// </summary>
    public enum EnumCheckValidationResult
    {
        Fail,
        NotPass,
        Uncorrect,
        MatchedIgnoreOpenGate,
        Matched,
        有效 = Matched,
        拒绝 = Uncorrect,
        无效 = MatchedIgnoreOpenGate,
    }

    /// <summary> 优惠类型，值同中心的优惠券类型（0 抵扣金额，1 抵扣时间） </summary>
    public enum EnumDiscountType
    {
        /// <summary>
        /// The values come only from declaration order, so this pair must keep its order.
        /// </summary>
        金额减免,
        时间减免,
    }

    public enum EnumEnterOutType
    {
        Vip通行,
    }

    public enum EnumEventLevel
    {
        Warning,
    }

    public enum EnumEventType
    {
        CancelCharginAbnormal,
        TheOverrunPreWarn,
        RepeatInManual,
        CarTimeOutPreWarn,
        LeaveCaseOneUnlockOut,
        ReverseEnter,
        ReverseLeave,
        EnterPortPreWarn,
        ManualPermit,
        默认,
        月租凭证车牌超长期过期预警,
        Lock428CarIn,
        CredentialTooLong,
        CredentialWillExpired,
        CredentialExpired,
        /// <summary>
        /// These three aliases share values with the expiry-warning members declared just above
        /// them.
        /// </summary>
        月租凭证车牌即将到期预警 = CredentialWillExpired,
        月租凭证车牌已到期预警 = CredentialExpired,
        月租凭证车牌超期预警 = CredentialTooLong,
    }

    public enum EnumInPortStatus
    {
        ApplyOverTime,
        ApplySuccess,
        Paied,
        UnApplied,
        Fail,
        Success,
    }

    public enum EnumMsgType
    {
        Info,
        LightOn,
        LightOff,
        Normal,
        ExceptionMsg,
        AlarmMsg,
        PopupMsg,
        错误 = ExceptionMsg,
        警告 = AlarmMsg,
    }

    /// <summary>
    /// 关闭 is 0, the default, and is what the pass adapter sets before any gate decision. 不开闸 is the
    /// same value, and 打开 and 开闸 both equal OpenGateOk (2).
    /// </summary>
    public enum EnumOpenGateStatus
    {
        关闭,
        NoWayNoPaymentOpenGate,
        OpenGateOk,
        打开 = OpenGateOk,
        开闸 = OpenGateOk,
        不开闸 = 关闭,
    }

    public enum EnumParkChargeType
    {
        正常收费,
        无费用,
        全部减免,
        全部优惠,
        全部免费,
        固定价格,
    }

    /// <summary>
    /// Zero is AllowLeaveCaseOne, which is what default(EnumParkEventType) yields. The pass adapter
    /// uses that default for exit events, so moving another member to the front changes what exits
    /// carry.
    /// </summary>
    public enum EnumParkEventType
    {
        AllowLeaveCaseOne,
        PreWarinEventOne,
        NotPayOrValidationPassFailure,
        OneSequenceOne,
        OneSequenceTwo,
        PreWarnEnterEventOne,
        EnterOutManaulOpen,
        SucceedCancleCharging,
        三联按钮开闸,
        大入出放行,
        除外放行,
        访客登记放行,
        脱机提取上位机入场数据,
        全开放行,
        手动点选匹配,
        临时车计费匹配到月租车出入场记录,
        月租车未登记,
        车位共享进场,
        手动受控,
        固定价格放行,
        月租车过期,
        黑灰名单月租车出场,
        车位共享出场,
        车位共享超时出场,
        离场有费道闸提示信息开关,
        月租车违规停留,
        预约车访客登记放行,
        按取消,
        passByOpenGate,
        VIP,
        Visitor,
        ColudVip,
        ShareEnter,
        Enter,
        OfflineEnter,
        CarLock,
        LockCarIn,
        CarConstraintVip,
        Period,
        Entried,
        EnterReversalControl,
        PeriodInvalid,
        RemoteEnterOut,
        ChangePlate,
        访客请求,
        黑名单放行,
    }

    public enum EnumRequestAuthenticationResult
    {
        Pass,
    }

    public enum EnumSound
    {
        /// <summary>
        /// None is 0, so an unset sound field reads as None.
        /// </summary>
        None,
        出场选择进场,
        无有效的入场记录溢出放行,
        缓存提取放行,
        锁车,
        无感验签失败请扫码缴费,
        无感验签失败请缴费,
        请补交费用,
        请缴费,
        凭证已挂失,
        凭证已注销,
        黑名单车辆,
        无权限通行,
        缓存提取临时车提示,
        月租车逢出免费,
        月租车已过期,
        即将到期,
        收费标准异常,
        UnRegisterCard,
        CarVip,
        CredentialNotFound,
        CardLost,
        CannotOutCredential,
        NotUseCredential,
        UnLock,
        NoVacancy,
        SlotFullApplySlot,
        NotUseEnter,
        MonthCardWarning7,
        MonthCardWarning8,
        AdvancePayParkVipSub,
        WelcomeToRefuseCar,
        CredentialReversal,
        RepeatedPayment,
        Period007,
        PrePayEnter,
        AskOpenGate,
        EntryBeforeShareTime,
        入场免费车,
        出场免费车,
    }

    public enum MonitorPassMode
    {
        NonMotorVehiclePass,
    }

    public enum ProcessImgStatus
    {
        Fail,
        Processing,
    }

    /// <summary>
    /// FullMatch is 0 and NoMatching is 3.
    /// </summary>
    public enum enumMatchMode
    {
        FullMatch,
        ThreeMatch,
        TwoMatch,
        NoMatching,
    }

    public enum enumOffLineFlag
    {
        /// <summary>
        /// Only 1 is named here, so 0, the default, has no member.
        /// </summary>
        OffLine = 1,
    }

    public enum enumPlaceShareEvent
    {
        /// <summary>
        /// 无 is 0, the default. The place-share check sets Normal or EnterUnShareEvent on entry.
        /// </summary>
        无,
        PlaceShareTimeout,
        Normal,
        NoConsumption,
        EnterUnShareEvent,
    }

    public enum enumProcessImgCode
    {
        服务器接收数据并保存成功,
        服务器正在处理图片,
    }

    public enum enumRecordType
    {
        EnterRecord,
    }

}
