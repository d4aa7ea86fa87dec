// 替身：厂家设备网络 SDK 的停车场实体 FenneTec.PRIREBEXParkEntities（只含代码用到的成员）与 SDK 的注册器。
using Autofac;
using FenneTec.QuateRix;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace FenneTec.PRIREBEXParkEntities
{
    /// <summary>
    /// 参数组：字段由中心下发的参数 JSON 决定，原样保留
    /// </summary>
    public class prkParamGroup : EntityBase
    {
        [JsonExtensionData]
        public IDictionary<string, JToken> Values { get; set; } = new Dictionary<string, JToken>();
    }

    // 以下注册器把 SDK 的实体登记到容器：替身的实体类型随报文携带（见 QuateRix.WireSettings），无需另行登记

    public class EntityFromCenterServerRegistrar
    {
        public EntityFromCenterServerRegistrar(ContainerBuilder builder) { }
    }

    public class ParkBoxDenpendencyRegistrar
    {
        public ParkBoxDenpendencyRegistrar(ContainerBuilder builder) { }
    }

    public class ParkTerminalDenpendencyRegistrar
    {
        public ParkTerminalDenpendencyRegistrar(ContainerBuilder builder) { }
    }
}

namespace FenneTec.PRIREBEXGate
{
    public class PRIREBEXGeteDependencyRegistrar
    {
        public PRIREBEXGeteDependencyRegistrar(ContainerBuilder builder) { }
    }
}

namespace FenneTec.PRIREBEXLed
{
    public class PRIREBEXLedDenpendencyRegistrar
    {
        public PRIREBEXLedDenpendencyRegistrar(ContainerBuilder builder) { }
    }
}

namespace FenneTec.PRIREBEXParkEntities.ParkTerminal
{
    /// <summary> 语音与屏显内容 </summary>
    public class pctDisplayAndSoundData : EntityBase
    {
        public string sound { get; set; }
        public string led1DisplayData { get; set; }
        public string led2DisplayData { get; set; }
        public string led3DisplayData { get; set; }
        public pctLcdDisplayData lcdDisplayData { get; set; }
        public pctCustomLcdDisplayData customLcdDisplayData { get; set; }
    }

    public class pctLcdDisplayData
    {
        public int changingId { get; set; }
        public int uiNo { get; set; }
        public string lcdText { get; set; }
        public string carnum { get; set; }
        public comUtcTime inTime { get; set; }
        public comUtcTime outTime { get; set; }
        public string stayTime { get; set; }
        public string needPay { get; set; }
        public string balance { get; set; }
        public string remainDays { get; set; }
        public string realPay { get; set; }
    }

    public class pctCustomLcdDisplayData
    {
        public string text { get; set; }
    }

    /// <summary> 控制机全部参数 </summary>
    public class pctControllerParam : EntityBase
    {
        public prkParamGroup syscfgAll { get; set; }
        public prkParamGroup syscfgBox { get; set; }
        public prkParamGroup syscfgSingle { get; set; }
    }

    public class pctHightimeSet : prkParamGroup { }

    public class prkPassRegulation : prkParamGroup { }

    public class pbxGateParam : prkParamGroup { }

    public class prkChargeStandardParam : prkParamGroup { }

    public class prkChargeStandardSealTypeParam : prkParamGroup { }

    public class prkChargeStandardNo : EntityBase
    {
        public string feeNo { get; set; }
    }

    /// <summary> 凭证在控制机上的状态 </summary>
    public class prkParkCardInfo : EntityBase
    {
        public int status { get; set; }
        public bool hasPermission { get; set; }
        public comUtcTime startTime { get; set; }
        public comUtcTime endTime { get; set; }
    }

    /// <summary> 剩余车位 </summary>
    public class prkRemainCarportInfo : EntityBase
    {
        public int count { get; set; }
    }

    /// <summary> 支付二维码 </summary>
    public class prkPayDrcodeLink : EntityBase
    {
        public string payLink { get; set; }
        public string transactionId { get; set; }
        public string carPlate { get; set; }
        public int money { get; set; }
        public int facePayFlag { get; set; }
        public int paperMoneyFlag { get; set; }
    }

    /// <summary> 小票打印 </summary>
    public class prkPrinterInfo : EntityBase
    {
        public string cashTotal { get; set; }
        public string transactionId { get; set; }
        public string[] cashArray { get; set; }
        public prkPrinterLineInfo[] printline { get; set; }
    }

    public class prkPrinterLineInfo
    {
        public int type { get; set; }
        public string info { get; set; }
    }
}

namespace FenneTec.PRIREBEXParkEntities.ParkBox
{
    /// <summary> 盒子参数 </summary>
    public class pbxBoxParam : EntityBase
    {
        public prkParamGroup syscfgAll { get; set; }
        public prkParamGroup syscfgBox { get; set; }
    }

    /// <summary> 控制机（终端）参数 </summary>
    public class prkTerminalParam : EntityBase
    {
        public prkParamGroup terminalParam { get; set; }
    }

    /// <summary> 小票参数 </summary>
    public class prkTicketParam : EntityBase
    {
        public string contactInfo { get; set; }
        public string masterTitle { get; set; }
        public string parkInfo { get; set; }
        public string slaveTitle { get; set; }
        public string url { get; set; }
        public string welcomeInfo { get; set; }
    }

    /// <summary> 下挂设备列表 </summary>
    public class prkDeviceInfoList : EntityBase
    {
        public comDeviceInfo[] devices { get; set; }
    }

    public class prkChargeStandardParam : prkParamGroup { }

    public class prkChargeStandardSealTypeParam : prkParamGroup { }

    /// <summary> 中心的入场记录 </summary>
    public class prkParkInRecord : prkParamGroup { }

    /// <summary> 优惠记录 </summary>
    public class prkDiscountRecord : prkParamGroup { }

    /// <summary> 优惠券 </summary>
    public class prkDiscount : EntityBase
    {
        public string discountNo { get; set; }
        public int value { get; set; }
        public int way { get; set; }
        public int state { get; set; }
        public int type { get; set; }
    }

    /// <summary> 查询优惠券 </summary>
    public class prkQueryDiscountRequest : prkParamGroup { }

    /// <summary> 优惠券状态（及券的金额、类型，同 prkDiscount） </summary>
    public class prkDiscountTicketState : prkDiscount { }

    /// <summary> 向中心请求通行验证 </summary>
    public class prkRequestAuthentication : EntityBase
    {
        public string transactionId { get; set; }
        public int credentialType { get; set; }
        public string credentialNo { get; set; }
        public comUtcTime time { get; set; }
        public string deviceId { get; set; }
        public string deviceName { get; set; }
        public string pictureFilePath { get; set; }
        public string carNo { get; set; }
        public string timestamp { get; set; }
        public comVehicleInfo vehicleInfo { get; set; }
    }

    /// <summary> 中心的验证结果 </summary>
    public class prkAuthenticationResult : EntityBase
    {
        public string transactionId { get; set; }
        public int status { get; set; }
        public int openFlag { get; set; }
        public string message { get; set; }
        public string timestamp { get; set; }
    }
}
