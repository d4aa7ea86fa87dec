/*
 * Defines the message envelope passed between the box, its devices and the centre. A request or
 * response carries a protocol entity in Context, text content in ContextNew, a result code, the
 * peer IP and a protocol header. The whole envelope serializes to JSON with WireSettings, so the
 * entity's runtime type travels with it. CResponse reads a device status from a result item when
 * one is present. JsonHelper only forwards to the framework JSON helper.
 */
using Newtonsoft.Json;

namespace FenneTec.QuateRix
{
    /// <summary>
    /// 报文基类：内容 Context（协议实体），ContextNew（文本内容），结果码，对端 IP
    /// </summary>
    public class QuateRix
    {
        /// <summary> 报文的 JSON 形式：实体内容带上类型名，对端据此还原成同一实体 </summary>
        public static readonly JsonSerializerSettings WireSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple
        };

        /// <summary>
        /// Declared as object, so under TypeNameHandling.Auto the serializer writes the concrete
        /// entity's type name next to it, and a reader using the same settings can rebuild that
        /// type.
        /// </summary>
        public object Context { get; set; }

        public object ContextNew { get; set; }

        public int Result { get; set; }

        public string IP { get; set; }

        public PRIREBEX_HEAD_Para HeadPara { get; set; }

        public void SerializationToBinary(out string outBuffer)
        {
            // Uses WireSettings rather than the defaults; without the type names, Json.NET would
            // read Context back as a plain JObject instead of its entity class.
            outBuffer = JsonConvert.SerializeObject(this, WireSettings);
        }
    }

    /// <summary>
    /// 请求报文
    /// </summary>
    public class CRequest : QuateRix
    {
        public int Port { get; set; }

        /// <summary> 等待应答的秒数，0 为默认 </summary>
        public float Timeout { get; set; }

        public CRequest()
        {
        }

        public CRequest(PRIREBEX_HEAD_Para head, string ip, int port)
        {
            HeadPara = head;
            IP = ip;
            Port = port;
        }
    }

    /// <summary>
    /// 应答报文
    /// </summary>
    public class CResponse : QuateRix
    {
        public string ResultDescription { get; set; }

        /// <summary>
        /// 设备应答的状态：内容是结果项时取其状态，否则取结果码
        /// </summary>
        public short CheckResponseStatus(uint deviceId)
        {
            // Example: a Context of comResultItemStatus with status 0 returns 0 whatever Result
            // holds; any other Context, or null, falls back to Result cast to short.
            comResultItemStatus status = Context as comResultItemStatus;
            return (short)(status != null ? status.status : Result);
        }
    }

    /// <summary>
    /// 协议头
    /// </summary>
    public class PRIREBEX_HEAD_Para
    {
        public byte status { get; set; }

        public ushort crypt_mode { get; set; }

        public byte func_code { get; set; }

        public byte protocol_type { get; set; }

        public byte producttype { get; set; }

        public ushort cmd { get; set; }
    }

    /// <summary>
    /// 结果码
    /// </summary>
    public class enmRESULT
    {
        public const short SUCCESS = 0;
    }

    public enum JSIPNTResult
    {
        JSIPNT_RET_SUCCESS = 0
    }

    /// <summary>
    /// 协议实体的 JSON 文本
    /// </summary>
    public static class JsonHelper
    {
        public static string Encode(object o)
        {
            return NewG3.Framework.Helper.JsonHelper.Encode(o);
        }

        public static string Encode<T>(T o)
        {
            return NewG3.Framework.Helper.JsonHelper.Encode<T>(o);
        }

        public static T Decode<T>(string json)
        {
            return NewG3.Framework.Helper.JsonHelper.Decode<T>(json);
        }
    }
}
