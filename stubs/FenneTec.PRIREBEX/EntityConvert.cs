// 替身：厂家设备网络 SDK 的 FenneTec.PRIREBEXEntityConvert（协议号 NNN 的请求/应答与实体互转）。
// 协议号取自类名 cvtProtocolNNN（十六进制），请求内容即实体；应答内容可以是实体本身，或结果项（comResultItemStatus）里的实体，或实体的 JSON 文本。
using FenneTec.PRIREBEXHead;
using FenneTec.QuateRix;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenneTec.PRIREBEXEntityConvert
{
    public abstract class cvtProtocol<TSelf, TRequest>
    {
        public static ushort Cmd
        {
            get { return Convert.ToUInt16(typeof(TSelf).Name.Substring("cvtProtocol".Length), 16); }
        }

        public static CRequest cvtToRequest(TRequest entity, string ip)
        {
            return new CRequest(PRIREBEXCommonHead.Head(Cmd), ip, 0) { Context = entity };
        }

        /// <summary> 不指定 IP：广播 </summary>
        public static CRequest cvtToRequest(TRequest entity)
        {
            return cvtToRequest(entity, null);
        }

        public static T Content<T>(CResponse response) where T : class
        {
            if (response == null)
            {
                return null;
            }
            comResultItemStatus status = response.Context as comResultItemStatus;
            object content = status != null && !(typeof(T) == typeof(comResultItemStatus)) ? status.context : response.Context;
            string text = (content ?? response.ContextNew) as string;
            return content as T ?? (string.IsNullOrEmpty(text) ? null : JsonHelper.Decode<T>(text));
        }
    }

    public abstract class cvtProtocol<TSelf, TRequest, TResponse> : cvtProtocol<TSelf, TRequest> where TResponse : class
    {
        public static TResponse cvtFromResponse(CResponse response)
        {
            return Content<TResponse>(response);
        }
    }
}

namespace FenneTec.PRIREBEXEntityConvert.Common
{
    using ParkTerminal = FenneTec.PRIREBEXParkEntities.ParkTerminal;

    public class cvtProtocol602 : cvtProtocol<cvtProtocol602, comDeviceIdInfo, comCpuId> { }
    public class cvtProtocol608 : cvtProtocol<cvtProtocol608, comDeviceIdInfo, comPsamCardNoInfo> { }
    public class cvtProtocol609 : cvtProtocol<cvtProtocol609, comPsamCardContent> { }
    public class cvtProtocol60A : cvtProtocol<cvtProtocol60A, comSignFileContent> { }
    public class cvtProtocol703 : cvtProtocol<cvtProtocol703, comIpParameter> { }
    public class cvtProtocol70A : cvtProtocol<cvtProtocol70A, comDeviceIdInfo, comSubDeviceIpPoolInfo> { }
    public class cvtProtocol710 : cvtProtocol<cvtProtocol710, comDeviceIdInfo, comCustomerVersion> { }
    public class cvtProtocol711 : cvtProtocol<cvtProtocol711, comNeedUpdateNotify> { }
    public class cvtProtocol712 : cvtProtocol<cvtProtocol712, comVersionUpdateInfo> { }
    public class cvtProtocol713 : cvtProtocol<cvtProtocol713, comDeviceIdInfo> { }
    public class cvtProtocol714 : cvtProtocol<cvtProtocol714, comClearRequest> { }
    public class cvtProtocol715 : cvtProtocol<cvtProtocol715, comDeviceIdInfo> { }
    public class cvtProtocol717 : cvtProtocol<cvtProtocol717, comDevicePeriod> { }
    public class cvtProtocol718 : cvtProtocol<cvtProtocol718, comDeviceIdInfo, comDeviceHistory> { }
    public class cvtProtocol719 : cvtProtocol<cvtProtocol719, comDeviceTime> { }
    public class cvtProtocol720 : cvtProtocol<cvtProtocol720, comDeviceIdInfo> { }
    public class cvtProtocol721 : cvtProtocol<cvtProtocol721, comDebugModeState> { }
    public class cvtProtocol723 : cvtProtocol<cvtProtocol723, comDeviceIdInfo, comDeviceIdInfo> { }
    public class cvtProtocol724 : cvtProtocol<cvtProtocol724, comDeviceIdInfo, comDeviceTime> { }
    public class cvtProtocol725 : cvtProtocol<cvtProtocol725, comDeviceIdInfo> { }
    public class cvtProtocol726 : cvtProtocol<cvtProtocol726, comDeviceIdInfo, comNeedUpdateNotify> { }
    public class cvtProtocol727 : cvtProtocol<cvtProtocol727, comDeviceIdInfo, comDeviceStatusSnap> { }
    public class cvtProtocol733 : cvtProtocol<cvtProtocol733, comHttpParam> { }
    public class cvtProtocol75B : cvtProtocol<cvtProtocol75B, comDeviceIdInfo> { }
    public class cvtProtocol760 : cvtProtocol<cvtProtocol760, comCapturePhotoParam, comCapturePhotoName> { }
    public class cvtProtocol775 : cvtProtocol<cvtProtocol775, comRemoteOperate> { }
    public class cvtProtocol77A : cvtProtocol<cvtProtocol77A, comOperatorOnduty> { }
    public class cvtProtocol7A2 : cvtProtocol<cvtProtocol7A2, comMasterIp> { }

    /// <summary> 读 HTTP 参数：先给 IP </summary>
    public class cvtProtocol732 : cvtProtocol<cvtProtocol732, comDeviceIdInfo, comHttpParam>
    {
        public static CRequest cvtToRequest(string ip, comDeviceIdInfo entity)
        {
            return cvtToRequest(entity, ip);
        }
    }
}

namespace FenneTec.PRIREBEXEntityConvert.ParkTerminal
{
    using FenneTec.PRIREBEXParkEntities.ParkTerminal;

    public class cvtProtocol731 : cvtProtocol<cvtProtocol731, pctControllerParam> { }
    public class cvtProtocol800 : cvtProtocol<cvtProtocol800, prkPassRegulation> { }
    public class cvtProtocol802 : cvtProtocol<cvtProtocol802, prkChargeStandardParam, prkChargeStandardNo> { }
    public class cvtProtocol833 : cvtProtocol<cvtProtocol833, prkRemainCarportInfo> { }
    public class cvtProtocol834 : cvtProtocol<cvtProtocol834, prkPayDrcodeLink> { }
    public class cvtProtocol850 : cvtProtocol<cvtProtocol850, comCredentialBaseInfo, prkParkCardInfo> { }
    public class cvtProtocol87D : cvtProtocol<cvtProtocol87D, prkPrinterInfo> { }
    public class cvtProtocol8A1 : cvtProtocol<cvtProtocol8A1, comDeviceIdInfo, prkPassRegulation> { }
    public class cvtProtocolAA0 : cvtProtocol<cvtProtocolAA0, comDeviceIdInfo, pbxGateParam> { }
    public class cvtProtocolAA2 : cvtProtocol<cvtProtocolAA2, comDeviceIdInfo> { }

    /// <summary> 读控制机全部参数：只给 IP </summary>
    public class cvtProtocol730 : cvtProtocol<cvtProtocol730, comDeviceIdInfo, pctControllerParam>
    {
        public static CRequest cvtToRequest(string ip)
        {
            return cvtToRequest(new comDeviceIdInfo(), ip);
        }
    }
}

namespace FenneTec.PRIREBEXEntityConvert.ParkBox
{
    using FenneTec.PRIREBEXParkEntities.ParkBox;
    using ParkTerminal = FenneTec.PRIREBEXParkEntities.ParkTerminal;

    public class cvtProtocol802 : cvtProtocol<cvtProtocol802, ParkTerminal.prkChargeStandardParam, ParkTerminal.prkChargeStandardNo> { }
    public class cvtProtocol804 : cvtProtocol<cvtProtocol804, prkChargeStandardSealTypeParam, comResultItemStatus> { }
    public class cvtProtocol8A5 : cvtProtocol<cvtProtocol8A5, comDeviceIdInfo, ParkTerminal.prkChargeStandardParam> { }
    public class cvtProtocol865 : cvtProtocol<cvtProtocol865, prkQueryDiscountRequest, prkDiscountTicketState> { }
    public class cvtProtocol868 : cvtProtocol<cvtProtocol868, prkRequestAuthentication, prkAuthenticationResult> { }

    /// <summary> 读各套餐类型的收费标准：应答是列表 </summary>
    public class cvtProtocol8A6 : cvtProtocol<cvtProtocol8A6, comDeviceIdInfo>
    {
        public static List<ParkTerminal.prkChargeStandardSealTypeParam> cvtListFromResponse(CResponse response)
        {
            return Content<List<ParkTerminal.prkChargeStandardSealTypeParam>>(response)
                ?? Content<ParkTerminal.prkChargeStandardSealTypeParam[]>(response)?.ToList();
        }
    }
}
