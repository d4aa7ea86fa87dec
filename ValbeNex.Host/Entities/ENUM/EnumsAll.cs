namespace ValbeNex.Entities.ENUM
{
    /// <summary>
    /// Values follow declaration order, 0 to 5. EnmParkChargeType lists the same six cases under
    /// other names at the same positions. A cast between the two pairs NORMAL with NORMAL and
    /// HIGHFEE (3) with HAS_CHARGE_ENOUGH (3).
    /// </summary>
    public enum EnmCloudChargeType
    {
        NORMAL,//正常计费
        FREETIME,//免费时间
        FREE,//免费不收取费用
        HIGHFEE,//超出最高封顶金额
        DISCNTFREE,//折扣免费
        OTHER//其他
    }
    /// <summary>
    /// 收费类型
    /// </summary>
    public enum EnmParkChargeType
    {
        /// <summary>
        /// Keep this order in step with EnmCloudChargeType; inserting a member here alone breaks
        /// the positional match.
        /// </summary>
        NORMAL,//正常计费
        WHTHIN_FREE_TIME,//免费时间
        FREE,//免费不收取费用
        HAS_CHARGE_ENOUGH,//超出最高封顶金额
        DISCOUNT_FREE,//折扣免费
        OTHER//其他
    }
    /// <summary>
    /// No explicit values, so COMMON is 0 and OTHER is 8. Inserting a member mid-list shifts every
    /// later value wherever the number is stored or sent.
    /// </summary>
    public enum EnumAreaType
    {
        COMMON,
        /// <summary>
        /// BOROUGH is 1 here but 0 in EnumOrganizeType; the two enums share names, not values.
        /// </summary>
        BOROUGH,
        BUILD,
        UNIT,
        FLOOR,
        HOUSE,
        PARK,
        PARKPLACE,
        OTHER,
    }
    /// <summary>
    /// 订单状态
    /// </summary>
    public enum EnumBillStatus
    {
        /// <summary>
        /// 未支付
        /// </summary>
        NotPay = 0,
        /// <summary>
        /// 已支付
        /// </summary>
        HasPay = 1,
        /// <summary>
        /// 已取消
        /// </summary>
        Cancel = 2
    }
    /// <summary>
    /// Starts at 1, so default(EnumBlackWhiteGrey), which is 0, is not a named member.
    /// </summary>
    public enum EnumBlackWhiteGrey
    {
        Black = 1,
        Grey = 2,
        White = 3,
    }
    /// <summary>
    /// None is -1, so the default value 0 is Cancel. An unset field reads as Cancel, not None.
    /// </summary>
    public enum EnumBookCarPlaceNotifyStatus
    {
        /// <summary>
        /// 无效
        /// </summary>
        None =-1,
        /// <summary>
        /// 取消
        /// </summary>
        Cancel = 0,
        /// <summary>
        /// 通知
        /// </summary>
        Notify = 1,
        /// <summary>
        /// 延期
        /// </summary>
        Delay = 2,


    }
    /// <summary>
    /// 操作类型
    /// </summary>
    public enum EnumCardOperateType
    {
        /// <summary>
        /// 入库
        /// </summary>
        STORAGE,
        /// <summary>
        /// 初始化
        /// </summary>
        INIT,
        /// <summary>
        /// 发行
        /// </summary>
        ISSUE,
        /// <summary>
        /// 修改
        /// </summary>
        MODIFY,
        /// <summary>
        /// 充值
        /// </summary>
        RECHARGE,
        /// <summary>
        /// 退款
        /// </summary>
        REFUND,
        /// <summary>
        /// 延期
        /// </summary>
        POSTPONE,
        /// <summary>
        /// 挂失
        /// </summary>
        LOSS,
        /// <summary>
        /// 解挂
        /// </summary>
        UN_LOSS,
        /// <summary>
        /// 退卡
        /// </summary>
        BACKED,
        /// <summary>
        /// 补办
        /// </summary>
        MAKEUP,
        /// <summary>
        /// 替换
        /// </summary>
        REPLACE,
        /// <summary>
        /// 报废
        /// </summary>
        SCRAP,
        /// <summary>
        /// These three have no summary and continue the count: UN_POSTPONE is 13, SUSPEND 14, OTHER
        /// 15.
        /// </summary>
        UN_POSTPONE,
        SUSPEND,
        OTHER
    }
    /// <summary>
    /// Numbered from 1; 0 names no member.
    /// </summary>
    public enum EnumCertificateType
    {
        /// <summary>
        /// 车牌证书
        /// </summary>
        PLATE = 1,
        /// <summary>
        /// 入场记录记证书
        /// </summary>
        ENTER_RECORD = 2,
        /// <summary>
        /// 在线优惠券证书
        /// </summary>
        ONLINE_COUPON = 3,
        /// <summary>
        /// 优惠券二维码记证书
        /// </summary>
        OFFLINE_COUPON = 4
    }
    /// <summary>
    /// ZERO and ONE only spell the numbers; the trailing comments carry the meaning.
    /// </summary>
    public enum EnumCloudPayEnabled
    {
        ZERO = 0,//不支持云闪付
        ONE = 1,//支持云闪付

    }

    /// <summary>
    /// Numbered 1 to 11 without gaps, and 0 names no member. DoorControlBox (1) and DoorControl (5)
    /// share a trailing comment but are distinct values, as are ParkControlGate (2) and ParkControl
    /// (6).
    /// </summary>
    public enum EnumCustomeDeviceType
    {
        DoorControlBox = 1,//门禁控制器
        ParkControlGate = 2,//停车管理控制器
        SelfPay = 3,//自动缴费
        ParkGate = 4,//道闸
        DoorControl = 5,//门禁控制器
        ParkControl = 6,//停车管理控制器
        DoorBox = 7,//门禁盒子
        FeeTerminal = 8,//收费终端(收费盒子)
        ParkBox = 9,//停车盒子
        Camera = 10,//停车相机
        LEDScreen = 11//LED屏
    }

    /// <summary>
    /// Explicit values 0 to 4, so reordering the lines does not change what is stored.
    /// </summary>
    public enum EnumDiscountMode
    {
        /// <summary>
        /// 卡模式
        /// </summary>
        CARD = 0,
        /// <summary>
        /// 纸票模式
        /// </summary>
        TICKET = 1,
        /// <summary>
        /// 券模式
        /// </summary>
        CLOUD = 2,
        /// <summary>
        /// 商户模式
        /// </summary>
        MERCHANT = 3,//商户微信核销
        /// <summary>
        /// 手动填写优惠时间
        /// </summary>
        NOT_THE_SYS = 4//手动填写优惠时间
    }
    /// <summary>
    /// 折扣视图类型
    /// </summary>
    public enum EnumDiscountPolicyType
    {
        /// <summary>
        /// 抵用金额
        /// </summary>
        MINUS_MONEY = 0,
        /// <summary>
        /// 抵用小时
        /// </summary>
        MINUS_HOUR = 1,
        /// <summary>
        /// 全免
        /// </summary>
        ALL_FREE = 2,
        /// <summary>
        /// 折扣
        /// </summary>
        MIN_PERCENT = 3,
        /// <summary>
        /// 时段优惠
        /// </summary>
        BY_TIME = 4//时段优惠
    }
    /// <summary>
    /// 折扣状态,取值
    /// </summary>
    public enum EnumDiscountStatus
    {
        /// <summary>
        /// 未使用
        /// </summary>
        NotUse = 0,
        /// <summary>
        /// 已使用
        /// </summary>
        HasUse = 1,
        /// <summary>
        /// 已作废
        /// </summary>
        Cancellation = 2,
        /// <summary>
        /// 锁定
        /// </summary>
        Lock = 9
    }

    /// <summary>
    /// 折扣类型
    /// </summary>
    public enum EnumDiscountType
    {
        /// <summary>
        ///抵扣金额
        /// </summary>
        DerateMoney = 0,
        /// <summary>
        ///抵扣小时
        /// </summary>
        DerateHour = 1,
        /// <summary>
        ///全免
        /// </summary>
        Free = 2,
        /// <summary>
        /// 折扣
        /// </summary>
        Rebate = 3
    }
    /// <summary>
    /// Explicit values 0 to 4; reordering the lines keeps each number.
    /// </summary>
    public enum EnumDiscountWay
    {
        CLOUD = 0,
        COUPON = 1,
        DIRECT = 2,
        JSCOUPON = 3,
        OFFLINE_COUPON = 4
    }
    /// <summary>
    /// 所属类型枚举
    /// </summary>
    public enum EnumDoorCardType
    {
        USER = 0,
        MANAGER = 1
    }
    /// <summary>
    /// 开门记录类型（终端事件类型）
    /// </summary>
    public enum EnumDoorEventType
    {
        /// <summary>
        /// No explicit values: ALWAYSOPEN is 0 and each later member is one more than the one
        /// above. A member inserted anywhere but the end renumbers everything after it.
        /// </summary>
        ALWAYSOPEN,
        BRUSHCARD,
        SINGLEPASS,
        CARDFGPASS,
        CARDFINGER,
        CARDPASS,
        FINGERPASS,
        MANYCADGRP,
        INTEROPEN,
        CARDNOPASS,
        QOPEN,
        FINGER,
        BUTTONOPEN,
        APPOPAC,
        APPOPEN,
        SUPERPASS,
        BRRDCDOPD,
        COMMONPASS,
        SIPDOPFLR,
        BULLYPASS,
        UNLAWBRCD,
        UNLAWNFGRE,
        UNLAWFGRMT,
        UNLAWFGROT,
        ERRORPASS,
        UNLAWATRL,
        UNLAWATLC,
        EXCEPTREAD,
        UNLAWNTSCD,
        UNLAWNUCE,
        UNLAWCFERR,
        UNLAWFLFB,
        UNLAWFNPER,
        OPENMODER,
        UNLAWCDOT,
        ALARMCTRL,
        QDEFAIL,
        QTIMEERR,
        TIMESFULL,
        UNLAWFIBR,
        LAWLESSOP,
        UNLAWFAROC,
        QUSRERR,
        QIDXEXCE,
        QCHKFAIL,
        QPRMEXCE,
        QRCBLL,
        CARDANDIPT,
        UNLAWRFBMD,
        UNLAWNACTD,
        UNLAWRFMOD,
        UNLAWNPR,
        DOORZONER,
        UNLAWRRBC,
        UNLAWGPMTC,
        UNLAWCDLSS,
        UNLAWTMFRE,
        UNLAWNODR,
        LAWLESSRSH,
        BLEYW_OPEN,
        DYNAMIC_PASSWORD,
        OFTENCLOSE,
        MANYCARD,
        QOPAC,
        FIOPACC,
        BRCDOPACC,
        BLUETOOTHOPEN,
        BLUETOOTHOPAC,
        PDCDOPACC,
        INBRCARD,
        INCDFING,
        FORCEOPEN,
        INSIGPASS,
        ADMLOGIN,
        ADMLOGOUT,
        FAROFOPEN,
        FAROPEN,
        FARCANCEL,
        FARCLOSE,
        FAROFCLOSE,
        FBDHOLIDAY,
        LINKOPFLEE,
        OPENFLEE,
        FIRSTSTART,
        FIRSTREND,
        FIRSTBEGIN,
        FIRSTEND,
        FIRCANCEL,
        UNLAWTOFP,
        UNLAWTOFC,
        TMGRPOPBEG,
        TMGRPOPEND,
        TMGRPCSBEG,
        TMGRPCSEND,
        UNLAWOPFLE,
        CLOSEFLEE,
        NOCLOSEEND,
        OVERTIME,
        GAS,
        INFRARED,
        FIRE,
        HUMIDITY,
        TEMPERATUR,
        GLASSBREAK,
        SMOKE,
        DEFENDPRY,
        INDEFENDPR,
        TIMEZONER,
        UNLAWFGRNP,
        UNLAWTMFB,
        UNLAWOPOT,
        UNLAWNOPWD,
        UNLAWCARD,
        UNLAWIVFG,
        UNLAWDFGER,
        RDWILLFULL,
        RECORDFULL,
        UNLAWNMCD,
        OWNER_QR_OPEN,
        VISIT_QR_OPEN,
        BLEYW_CLOSE,
        /// <summary>
        /// OTHER is last, so its number rises whenever a member is added above it.
        /// </summary>
        OTHER
    }
    /// <summary>
    /// 设备操作枚举
    /// </summary>
    public enum EnumEquipmentOperateCode
    {
        /// <summary>
        /// The values are sparse, so 4, 5 and 7 to 9 name nothing. Enum.IsDefined is false for
        /// them, and casting such an int gives an unnamed value.
        /// </summary>
        OPEN=1,
        CLOSE = 2,
        RESTART = 3,
        CANCELWARN = 6,
        FEEBROADCAST = 10
    }
    /// <summary>
    /// 文件类型（收费型文件类别）
    /// </summary>
    public enum EnumFileType
    {
        /// <summary>
        /// Spaced in steps of 10, from imageFile 0 to logFile 50. A value in between, such as 15,
        /// is not a named member.
        /// </summary>
        imageFile = 0,
        trxFile = 10,
        blackFile = 20,
        feeFile = 30,
        infoFile = 40,
        logFile = 50
    }
    public enum EnumIDCardType
    {
        GENERIDENT,
        /// <summary>
        /// IDENTITY and STUDENT share one line but are separate members: IDENTITY is 1 and STUDENT
        /// is 2.
        /// </summary>
        IDENTITY,     STUDENT,
        JOB,
        DRIVER,
        OFFICER,
        RESPASS,
        PASSPORT,
        HOMERETPER,
        HKPASS,
        TAIWAN,
        OTHER,
        /// <summary>
        /// NONE comes after OTHER, so it is 12, not 0. An unset field reads as GENERIDENT.
        /// </summary>
        NONE
    }
    /// <summary>
    /// 图片类型枚举
    /// </summary>
    public enum EnumImageType
    {
        /// <summary>
        /// Explicit values 0 to 7. CLOUDSEAT_IMG_OTHER (7) is a separate member from
        /// NISSP_IMG_OTHER (6).
        /// </summary>
        NISSP_IMG_PERSON = 0,
        NISSP_IMG_PARK_OPERATOR = 1,
        NISSP_IMG_PARK_CAR = 2,
        NISSP_IMG_PARK_IN = 3,
        NISSP_IMG_PARK_OUT = 4,
        NISSP_IMG_DOOR_INOUT = 5,
        NISSP_IMG_OTHER = 6,
        CLOUDSEAT_IMG_OTHER = 7
    }
    /// <summary>
    /// JS支付错误代码
    /// </summary>
    public enum EnumJsPayRetCode
    {
        /// <summary>
        /// 成功
        /// </summary>
        OK = 0,
        /// <summary>
        /// 安全校验失败
        /// </summary>
        SafeInvalid = 1001,
        /// <summary>
        /// 车辆未到车场
        /// </summary>
        NotComeIn = 1002,
        /// <summary>
        /// 非法车场，云端无此车场或与发送的车场不匹配
        /// </summary>
        MerInvalid = 1003,
        /// <summary>
        /// 非临时卡
        /// </summary>
        NotTempCard = 1004,
        /// <summary>
        /// 没有配置收费标准
        /// </summary>
        NotChargeStandard = 1005,
        /// <summary>
        /// 超时过免费时间后，费用再封顶，<=0未超过免费时间，大于0为超出免费时间需要支付的费用
        /// </summary>
        OnFreeTimeOverCharge = 1006,
        /// <summary>
        /// 免在免费时间之内
        /// </summary>
        OnFreeTime = 1007,
        /// <summary>
        /// 折扣免在免费时间之内
        /// </summary>
        OnDiscountFreeTime = 1008,
        /// <summary>
        /// 折扣免全免
        /// </summary>
        OnDiscountFreeAll = 1009,
        /// <summary>
        /// 折扣混合使用
        /// </summary>
        OnDiscountFreeMix = 1010,
        /// <summary>
        /// 车辆已足额付费，不允许折扣
        /// </summary>
        HasChargeCanNotDiscount = 1011,
        /// <summary>
        /// 未开通收费权限
        /// </summary>
        CloudPayNotOpen = 1012,
        /// <summary>
        /// 无出场记录,且入场时间为0
        /// </summary>
        HasEnterAndChargeZero = 1013,
        /// <summary>
        /// 黑名单车辆，不允许支付
        /// </summary>
        ParkBlackList = 1014,
        /// <summary>
        /// 当前月卡已冻结
        /// </summary>
        MonthFreeze = 1015,
        /// <summary>
        /// 微信停车场二维码无效
        /// </summary>
        QRCodeInvalid = 1016,
        /// <summary>
        /// 访客有车，验证不通过
        /// </summary>
        ValidUnPass = 1017,
        /// <summary>
        /// 无法识别车牌
        /// </summary>
        UnRecoginizePlate = 1018,
        /// <summary>
        /// 按车辆入场时间在线计费
        /// </summary>
        OnlineCalc = 1019,
        /// <summary>
        /// AppTipMessage
        /// </summary>
        AppTipMessage = 1099,
        /// <summary>
        /// 其他
        /// </summary>
        Other = 9999
    }
    /// <summary>
    /// 操作码
    /// </summary>
    public enum EnumOperateCode
    {
        /// <summary>
        /// Close and Stop count on from Open, giving 101 and 102. Restart starts a new count at
        /// 200, so Reset is 201.
        /// </summary>
        Open = 100,
        Close,
        Stop,
        Restart = 200,
        Reset
    }
    /// <summary>
    /// 订单类型
    /// </summary>
    public enum EnumOrderType
    {
        /// <summary>
        ///云端
        /// </summary>
        Cloud=1,
        /// <summary>
        /// 停车盒子
        /// </summary>
        Box=2,
        /// <summary>
        /// 中心
        /// </summary>
        Center=3,
        /// <summary>
        /// 收费机
        /// </summary>
         Machine=4,
        /// <summary>
        /// Third has no summary and jumps to 9; 5 to 8 name nothing.
        /// </summary>
        Third=9
    }

    /// <summary>
    /// 组织类型
    /// </summary>
    public enum EnumOrganizeType
    {
        /// <summary>
        /// Only BOROUGH is set; BUILD to HOUSE follow as 1 to 4.
        /// </summary>
        BOROUGH = 0,
        BUILD,
        UNIT,
        FLOOR,
        HOUSE
    }

    /// <summary>
    /// 卡类型枚举
    /// </summary>
    public enum EnumParkCardType
    {
        /// <summary>
        /// 储值卡
        /// </summary>
        STORE_CARD,
        /// <summary>
        /// 月卡
        /// </summary>
        MONTH_CARD,
        /// <summary>
        /// 临时卡
        /// </summary>
        TEMP_CARD,
        /// <summary>
        /// 免费卡
        /// </summary>
        FREE_CARD,
        /// <summary>
        /// 特殊卡
        /// </summary>
        SPECIAL_CARD
    }
    /// <summary>
    /// 收费类型
    /// </summary>
    public enum EnumParkOutMode
    {
        /// <summary>
        /// Shares its first five positions with EnmCloudChargeType (NORMAL 0 to DISCNTFREE 4) but
        /// adds more cases. As a result, OTHER is 9 here and 5 there.
        /// </summary>
        NORMAL,//正常计费
        FREETIME,//免费时间
        FREE,//免费不收取费用
        HIGHFEE,//超出最高封顶金额
        DISCNTFREE,
        MANPUT,//人工放行
        HANDWORK,//手工记账
        UNTEMPFREE,//临停卡到期转固定车免费
        FIXCAR,//固定车
        OTHER//其他
    }
    /// <summary>
    /// 泊位状态
    /// </summary>
    public enum EnumParkPlaceState
    {
        /// <summary>
        /// LEISURE 0, RESERVE 1, USING 2, so an unset field reads as LEISURE.
        /// </summary>
        LEISURE,
        RESERVE,
        USING
    }
    /// <summary>
    /// 停车位类型
    /// </summary>
    public enum EnumParkPlaceType
    {
        /// <summary>
        /// TEMPORARY 0, LONG_HIRE 1, SALE 2; the trailing comma adds no member.
        /// </summary>
        TEMPORARY,
        LONG_HIRE,
        SALE,
    }

    /// <summary>
    /// Only EMPLOYEE is set; OWNERSHIP to OTHER follow as 1 to 6. OWNERSHIP (1) and OWNER (5) are
    /// distinct values.
    /// </summary>
    public enum EnumPersonType
    {
        EMPLOYEE = 0,
        OWNERSHIP,
        TANENT,
        MERCHANT,
        TEMP,
        OWNER, 
        OTHER
    }

    /// <summary>
    /// 远程操作方式
    /// </summary>
    public enum EnumRemoteOperateMode
    {
        /// <summary>
        /// APP_OPERATE 0, CLOUD_OPERATE 1, BLUETOOTH_OPERATE 2, CLOUDSET_OPERATE 3.
        /// </summary>
        APP_OPERATE = 0,
        CLOUD_OPERATE,
        BLUETOOTH_OPERATE,
        CLOUDSET_OPERATE
    }
    /// <summary>
    /// Values run from OPEN 0 to CLOSE 7. FREEZE is 3 and LOCK 5 here, while EnumServiceState has
    /// FREEZE 1, LOCK 2 and CLOSE 3, so a cast between the two does not match by name.
    /// </summary>
    public enum EnumServiceOperateType
    {
        /// <summary>
        /// 开通
        /// </summary>
        OPEN = 0,
        /// <summary>
        /// 充值
        /// </summary>
        RECHARGE,
        /// <summary>
        /// 退款
        /// </summary>
        REFUND,
        /// <summary>
        /// 冻结
        /// </summary>
        FREEZE,
        /// <summary>
        /// 解冻
        /// </summary>
        UNFREEZE,
        /// <summary>
        /// 锁定
        /// </summary>
        LOCK,
        /// <summary>
        /// 解锁
        /// </summary>
        UNLOCK,
        /// <summary>
        /// 关闭
        /// </summary>
        CLOSE
    }
    /// <summary>
    /// 业务状态
    /// </summary>
    public enum EnumServiceState
    {
        /// <summary>
        /// 正常
        /// </summary>
        NORMAL = 0,
        /// <summary>
        /// 冻结
        /// </summary>
        FREEZE,
        /// <summary>
        /// 锁定
        /// </summary>
        LOCK,
        /// <summary>
        /// 关闭
        /// </summary>
        CLOSE
    }
    /// <summary>
    /// PARK is 0 and the rest count on, from DOOR 1 to PATROL 5.
    /// </summary>
    public enum EnumServiceType
    {
        /// <summary>
        /// 停车
        /// </summary>
        PARK = 0,
        /// <summary>
        /// 门禁
        /// </summary>
        DOOR,
        /// <summary>
        /// 收费
        /// </summary>
        FEE,
        /// <summary>
        /// 考勤
        /// </summary>
        ATTEND,
        /// <summary>
        /// 来访
        /// </summary>
        VISIT,
        /// <summary>
        /// 巡更
        /// </summary>
        PATROL
    }
    /// <summary>
    /// MALE 0, FEMALE 1, then UN_KNOW jumps to 9, so 2 to 8 name nothing. An unset field reads as
    /// MALE, not UN_KNOW.
    /// </summary>
    public enum EnumSexType
    {
        MALE = 0,
        FEMALE,
        /// <summary>
        /// 未知
        /// </summary>
        UN_KNOW = 9
    }
    /// <summary>
    /// PARK_BOX = 2 is where it would fall anyway after G3 0 and JSDS 1, so DOOR_BOX is 3 and ZZJFJ
    /// is 4.
    /// </summary>
    public enum EnumSubSystemType
    {
        /// <summary>
        /// 智能运营平台
        /// </summary>
        G3 = 0,
        /// <summary>
        /// 缴费平台
        /// </summary>
        JSDS,
        /// <summary>
        /// 停车盒子
        /// </summary>
        PARK_BOX = 2,
        /// <summary>
        /// 门禁盒子
        /// </summary>
        DOOR_BOX,
        /// <summary>
        /// 收费一体机
        /// </summary>
        ZZJFJ
    }
    /// <summary>
    /// Numbered 1 to 6; 0 names no member.
    /// </summary>
    public enum EnumVoucherOperateType
    {
        Issue = 1,//发行
        CardLoss = 2,//制卡挂失
        CardOff = 3,//制卡注销
        CardUnLoss = 4,//制卡解挂
        Delete = 5,//删除证书
        Update = 6,//更新证书


    }
    /// <summary>
    /// ZERO (0) means still on site and ONE (1) means already left, as the trailing comments say.
    /// </summary>
    public enum EnumWasGone
    {
        ZERO = 0,//在场
        ONE = 1//已离场
    }
    /// <summary>
    /// DISABLED is 2, not 0, so an unset field reads as EIXT_FIRST.
    /// </summary>
    public enum EnumWithholdType
    {
        /// <summary>
        /// 出场代扣
        /// </summary>
        EIXT_FIRST = 0,
        /// <summary>
        /// 入场代扣
        /// </summary>
        WITHHOLD_FIRST = 1,
        /// <summary>
        /// 未启用
        /// </summary>
        DISABLED = 2
    }


    /// <summary>
    /// Wmi的数据头是一个数组
    /// 处理器、内存。。。。
    /// </summary>
    public enum EnumWmiType
    {
        /// <summary>
        /// Member names are spelled as WMI class names. If a member's ToString() is used as the
        /// class in a query, renaming it changes which class is read.
        /// </summary>
        Win32_Processor,

        Win32_PerfFormattedData_PerfOS_Memory,

        Win32_PhysicalMemory,

        Win32_NetworkAdapterConfiguration,

        Win32_LogicalDisk

    }
    /// <summary>
    /// IN 0, OUT 1, PUT 2, GET 3.
    /// </summary>
    public enum EnumZZJFOperation
    {
        IN = 0,
        OUT,
        PUT,
        GET
    }

    #region 交互参数枚举
    #region 事件编码
    /// <summary>
    /// 事件编码
    /// </summary>
    public enum EventCode
    {
        /// <summary>
        /// 数据服务器连接
        /// </summary>
        dataServiveConntio = 1,
        /// <summary>
        /// 数据服务器连接异常
        /// </summary>
        dataServiceAbnormal = 2,
        /// <summary>
        /// webServier连接
        /// </summary>
        webContion = 3,
        /// <summary>
        /// webServier连接异常
        /// </summary>
        webAbnormal = 4,
        /// <summary>
        /// wifi更新
        /// </summary>
        wifiUpdate = 5,
        /// <summary>
        /// 更新 蓝牙
        /// </summary>
        BluetoothUpdate = 6,
        /// <summary>
        /// 更新外设u盘
        /// </summary>
        UUpdate = 7,
        /// <summary>
        /// 网口更新
        /// </summary>
        NetWorkUpdate = 8,
        /// <summary>
        /// wifi参数修改
        /// </summary>
        WifiParameter = 9,
        /// <summary>
        /// 蓝牙参数修改
        /// </summary>
        BluetoothParameter = 10,
        /// <summary>
        /// 外设U盘参数修改
        /// </summary>
        UParameter = 11,
        /// <summary>
        /// 网口参数修改
        /// </summary>
        NetWorkParameter = 12,
        /// <summary>
        /// 缴费日志已失效
        /// </summary>
        JournalAlreadyExpired = 13,
        /// <summary>
        /// 缴费日志失效
        /// </summary>
        JournalExpired = 14,
        /// <summary>
        /// 软件版本异常
        /// </summary>
        VersionAbnormal = 15,
        /// <summary>
        /// 密码接口调用失败
        /// </summary>
        interfaceDug = 16,
        /// <summary>
        /// CPU使用量
        /// </summary>
        CPUCoccupancyRate = 17,
        /// <summary>
        /// 内存不足
        /// </summary>
        InsufficientMomory = 18,
        /// <summary>
        /// 磁盘已失效
        /// </summary>
        DiskAlreadyExpired = 19,
        /// <summary>
        /// 磁盘失效
        /// </summary>
        DiskExpired = 20,
        /// <summary>
        /// 接口调用异常
        /// </summary>
        ContionAbnormal = 21,
        /// <summary>
        /// 感应地感异常
        /// </summary>
        SenseCoil = 22,
        /// <summary>
        /// 收费显示异常
        /// </summary>
        RoadGateMalfunction = 23,
        /// <summary>
        /// 磁力计异常
        /// </summary>
        Magnetometer = 24,
        /// <summary>
        /// 火警感应器异常
        /// </summary>
        FireAlarmAbnormal = 25,
        /// <summary>
        /// 升级异常
        /// </summary>
        UpgradeAbnormal = 26,
        /// <summary>
        /// 升级异常
        /// </summary>
        OnUpgradeAbnormal = 27,
        /// <summary>
        /// 内存占用过高
        /// </summary>
        Heavy = 28,
        /// <summary>
        /// 调试
        /// </summary>
        Debugging = 29,
        /// <summary>
        /// 取消调试
        /// </summary>
        SingOutDebugging = 30,
        /// <summary>
        /// 恢复事件ID：恢复
        /// </summary>
        Recovery = 31,
        /// <summary>
        /// 消紊事件ID：消紊
        /// </summary>
        Eliminate = 32


    }

    /// <summary>
    /// 事件级别
    /// </summary>
    public enum EventLevel
    {
        /// <summary>
        /// 正常
        /// </summary>
        Normal = 1,
        /// <summary>
        /// 警告
        /// </summary>
        Warning = 2,
        /// <summary>
        /// 异常
        /// </summary>
        Abnormal = 3,
        /// <summary>
        /// 错误
        /// </summary>
        Error = 4,
        /// <summary>
        /// 崩溃
        /// </summary>
        Collapse = 5
    }
    #endregion
    /// <summary>
    /// 网站状态
    /// </summary>
    public enum WebSiteStatus
    {
        /// <summary>
        /// 站点不存在
        /// </summary>
        NoExist = 5,
        /// <summary>
        /// 站点已停止
        /// </summary>
        Stoped = 1,
        /// <summary>
        /// 站点运行中
        /// </summary>
        Running = 0,

    }
    #endregion
    #region 交互协议枚举
    #region NISSP协议枚举
    /// <summary>
    /// 收发枚举
    /// </summary>
    public enum enumDirectionType
    {
        /// <summary>
        /// These names match the values RequestArgs.Mode allows (Sync, Async, Receive), so renaming
        /// a member breaks that match.
        /// </summary>
        Sync,
        Async,
        Receive
    }
    /// <summary>
    /// 操作类型
    /// </summary>
    public enum enumNisspOperateType
    {
        /// <summary>
        /// CREATE 0, DELETE 1, READ 2; the trailing comma adds no member.
        /// </summary>
        CREATE,
        DELETE,
        READ,
    }
    /// <summary>
    /// 请求类型
    /// </summary>
    public enum enumNisspRequestType
    {
        /// <summary>
        /// ACTION 0 through EVENT 4, in declaration order.
        /// </summary>
        ACTION,
        DATA,
        NOTIFY,
        DIRECTIVE,
        EVENT
    }
    /// <summary>
    /// 业务交互ID
    /// </summary>
    public enum enumNisspServiceID
    {
        /// <summary>
        /// Values are implicit from 0, so only append: inserting a member shifts the number of
        /// every member after it. ToString() returns the exact name and case, for example
        /// md_park_getOrder. Some names, such as parkinginfo, have no md_ or dm_ prefix.
        /// </summary>
        md_sys_ntpserver,
        md_base_data_secretkey,
        md_base_data_withholdConfig,
        md_base_cloud_projectParams,
        md_base_data_cloudPlatform_projectConfig,
        dm_system_uploaddata_check,
        dm_system_uploaddata_dayStat,
        dm_sys_projectInfoRequest,
        dm_common_file_image,
        dm_system_cloudregister, 
        dm_system_versions, 
        dm_base_parkinfo, 
        dm_base_data_area, 
        dm_base_data_organize, 
        dm_base_data_person, 
        dm_base_data_personarea, 
        dm_base_data_operator, 
        dm_equip_base_data_equipment, 
        dm_card_base_data_cardtype, 
        dm_park_base_data_car,
        dm_park_base_data_tempcardstandard, 
        dm_park_base_data_monthcardstandard, 
        dm_park_base_data_carblacksheet,
        md_park_base_data_carblacksheet, 
        dm_base_data_personpermission, 
        dm_base_data_personoganize, 
        md_base_data_organize, 
        md_base_data_person, 
        md_base_data_personoganize, 
        dm_base_data_areaequipment, 
        md_equip_base_data_qrcode, 
        md_equip_action_equipoperate, 
        md_equip_action_restart, 
        md_equip_action_peakstate, 
        md_equip_action_distributeinfo, 
        md_base_allequipoperate, 
        md_restart_policy, 
        md_equip_action_readCard, 
        dm_equip_data_equipstate, 
        dm_base_data_manualinfo, 
        dm_base_data_speakrecord, 
        dm_park_data_parkin, 
        dm_park_event_parkin, 
        dm_park_data_parkout, 
        dm_park_event_parkout, 
        dm_park_data_parkcharge, 
        dm_park_data_carin, 
        dm_park_data_parkplacecount, 
        dm_park_data_parkplacestate, 
        md_park_action_lockcar, 
        dm_park_data_lockCarOutNotify, 
        dm_park_event_lockCarOutNotify, 
        md_park_downloadcarplaceshare, 
        md_park_data_carsignatoryinfo, 
        dm_park_discountNotify, 
        md_park_getOrder, 
        md_park_discount, 
        md_park_signatoryResult, 
        dm_park_event_system,
        md_park_onlineCalc, 
        md_base_order_confirm, 
        md_jspay_feeestimate, 
        md_jspay_order, 
        md_jspay_book_search_array, 
        md_jspay_notify_pay_success, 
        md_book_sy_bookparkcarlocation,
        md_book_sy_rebookparkcarlocation,
        md_jspay_notify_pay_array, 
        md_jspay_discount, 
        md_jspay_samevehicle, 
        md_jspay_query_carno, 
        md_jspay_arrearsOrder_query, 
        md_jspay_refundNotify, 
        dm_door_data_opendoor, 
        dm_door_event_opendoor, 
        dm_card_voucherInfo, 
        dm_card_data_serviceInfo, 
        dm_card_voucherOperate, 
        dm_card_serviceOperate, 
        md_carddelay_cardservicedelay, 
        md_carddelay_querycardservicevalidity, 
        dm_visit_data_register, 
        dm_visit_data_key, 
        dm_visit_data_permission,
        md_visit_data_invite, 
        md_visit_data_overtimeinvite, 
        md_visit_data_cancelinvite, 
        md_base_data_visitConfig, 
        dm_visit_data_visitorState, 
        dm_visit_data_reviewRequest, 
        md_visit_data_reviewResponse, 
        dm_equip_speak, 
        dm_equip_trustee, 
        md_equip_trusteenotify,
        dm_equip_parkin, 
        dm_equip_parkout, 
        md_parkout_adjust, 
        dm_equip_voipcall, 
        md_voip_linkusers, 
        md_base_data_area,
        parkinginfo,
        deviceinfo, 
        carinfo,
        carin, 
        carout,
        orderpay, 
        ossparsync,
        monthmealreq,
        monthmealdown, 
        getcharginginfo, 
        pay, 
        devicestatus, 
        orderinfoup, 
        orderpayreq,
        queryorderinfo, 
        commonfileimage, 
        jssdk_recognitionin, 
        jssdk_recognitionout, 
        fc_park_pay_query,
        jssdk_parkin, 
        jssdk_parkout, 
        jssdk_equipstate, 
        md_cloudSeat_resetPlate,
        md_cloudSeat_adjust,
        md_cloudSeat_adjustInRecord, 
        md_cloudSeat_finishedEvent, 
        cloudSeat_event, 
        md_cloudSeat_checkPayState,
        md_cloudSeat_operateBySubEquipment, 
        md_cloudSeat_generateEvent, 
        md_cloudSeat_setArrearsFlag, 
        md_cloudSeat_getConfig, 
        md_cloudSeat_setConfig, 
        md_park_car, 
        md_park_carVoucher,
        md_park_permission, 
        md_park_service, 
        md_park_serviceRecord, 
        md_park_exitedCar, 
        md_base_person,
        dm_park_modiPlate, 
        md_park_credentialService, 
        md_park_monthCar,
        md_door_credential, 
        md_door_equipmentParam, 
        md_base_credentialFileNotify, 
        md_centralized_base_projectConfig, 
        md_centralized_base_ruleConfig, 
        md_centralized_base_parkInfo, 
        md_centralized_base_chargeStanardFile, 
        md_centralized_base_tempSeal, 
        md_centralized_base_fixedSeal,
        /// <summary>
        /// Last member; adding a new one below keeps all existing values.
        /// </summary>
        md_park_virtualplatenotify
    }
    #endregion
    #region 指令式交互枚举
    /// <summary>
    /// 操作平台枚举
    /// </summary>
    public enum enumOperationPlatform
    {
        //访客
        dr_visit_data_cancelinvite,
        //项目信息（注册）
        dr_project_baseinfo,
        //盒子基本信息
        dr_equipment_baseinfo,
        //盒子状态监控上报
        dr_equipment_status,
        //盒子配置变更上报
        dr_equipment_confignotify,
        //下级请求配置
        rd_equipment_configrequest,
        //上级下发配置
        rd_equipment_configdown,
        //盒子快照上报
        dr_equipment_snapshotnotify,
        ///下级请求快照上报
        rd_equipment_snapshotrequest,
        ///下发远程控制
        rd_equipment_control,
        //事件上报//工作都有上报
        dr_event_exception,
        //下发日志
        dr_sys_action_getlog,
        //系统版本升级//下行
        dr_version_upgrade_check,
        //系统版本升级结果//上行
        dr_version_upgrade_result,
         //上报日志文件
        rd_logfile_getlogfile,
        //日志文件上传结果
        dr_logfile_upload_result,
        //下发升级文件
        rd_version_upgrade_down,
        //推送升级结果
        rd_version_upgrade_notice,
    }
    /// <summary>
    /// 数据操作类型
    /// </summary>
    public enum enumOperationType
    {
        /// <summary>
        /// Add 0, Update 1, Delete 2.
        /// </summary>
        Add,
        Update,
        Delete
    }
    /// <summary>
    /// 平台ID
    /// </summary>
    public enum enumPlatformID
    {
        /// <summary>
        /// Intelligent 0, Operation 1, CityPark 2, JSSDK 3.
        /// </summary>
        Intelligent,
        Operation,
        CityPark,
        JSSDK
    }
    /// <summary>
    /// 同步数据文件类型
    /// </summary>
    public enum enumSyncDataType
    {
        /// <summary>
        /// Data 0, File 1.
        /// </summary>
        Data,
        File
    }
    /// <summary>
    /// 任务类型
    /// </summary>
    public enum enumTaskType
    {
        /// <summary>
        /// 发送给盒子
        /// </summary>
        SendToBox,
        /// <summary>
        /// 发送给云端
        /// </summary>
        SendToCloud,
        /// <summary>
        /// 任务调度
        /// </summary>
        TaskJob,

        /// <summary>
        /// 数据转发中心
        /// </summary>
        CloudToCenter,

        /// <summary>
        /// 发送给云端
        /// </summary>
        SendFileToCloud,
        /// <summary>
        /// 发送给市停车平台
        /// </summary>
        SendToCityPark,
        /// <summary>
        /// 发送文件给
        /// </summary>
        SendFileToCityPark,
        /// <summary>
        /// 缴费平台
        /// </summary>
        SendToJSSDK
    }
    #endregion

    #endregion
}
