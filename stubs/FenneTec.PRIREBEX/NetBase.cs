// 替身：厂家设备网络 SDK 的 FenneTec.PRIREBEXNetBase（回调委托、适配器基类、SDK 用的依赖容器）。
using Autofac;
using FenneTec.QuateRix;
using System.Collections.Generic;

namespace FenneTec.PRIREBEXNetBase
{
    /// <summary> 连接通知：status 1 连上，0 断开 </summary>
    public delegate void prireBex_ConnectionNotify(int type, int status, ushort socketID, string destIP, int port);

    /// <summary> 设备授权结果 </summary>
    public delegate void prireBex_AuthorizeNotify(string ip, bool bPass);

    /// <summary> 设备搜索结果 </summary>
    public delegate void prireBex_IPSearchCallback(PRIREBEX_HEAD_Para head, List<comRegData> deviceRegData, string ip);

    public delegate void prireBex_KeyContactCallback(string ip, string content);

    public delegate void prireBexEldetia_callback(string ip, string content);

    public delegate void prireBexMachineInfo_callback(string ip, string content);

    public delegate void prireBex_GetSignatureDataCallback(string ip, string content);

    /// <summary> 设备激活状态 </summary>
    public class DevActiveState
    {
        public string devIP { get; set; }

        public int state { get; set; }
    }

    /// <summary> SDK 查找适配器的容器 </summary>
    public class PRIREBEXGlobalIOCSetting
    {
        private static readonly PRIREBEXGlobalIOCSetting m_instance = new PRIREBEXGlobalIOCSetting();

        public static PRIREBEXGlobalIOCSetting Instance()
        {
            return m_instance;
        }

        public IContainer Container { get; set; }
    }
}

namespace FenneTec.QuateRix
{
    /// <summary>
    /// 收到请求时由 SDK 调用的适配器：按 "命令_产品类型"（或 "命令"）名注册在 PRIREBEXGlobalIOCSetting 的容器里。
    /// 调用方（下发适配器）只引用 FenneTec.QuateRix 命名空间，故放在这里
    /// </summary>
    public abstract class PRIREBEXAdapterBase
    {
        public abstract FenneTec.QuateRix.QuateRix Process(FenneTec.QuateRix.QuateRix request);
    }
}
