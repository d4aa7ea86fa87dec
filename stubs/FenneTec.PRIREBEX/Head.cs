// 替身：厂家设备网络 SDK 的 FenneTec.PRIREBEXHead（协议头与端口）。
using FenneTec.QuateRix;

namespace FenneTec.PRIREBEXHead
{
    /// <summary> 通用协议头 </summary>
    public static class PRIREBEXCommonHead
    {
        /// <summary> 盒子（停车场）产品类型 </summary>
        public const byte ProductType = 0x10;

        public static PRIREBEX_HEAD_Para Head(ushort cmd)
        {
            return new PRIREBEX_HEAD_Para { status = 0, crypt_mode = 0x300, func_code = 0x43, protocol_type = 0x14, producttype = ProductType, cmd = cmd };
        }

        public static PRIREBEX_HEAD_Para Head703() { return Head(0x703); }
        public static PRIREBEX_HEAD_Para Head712() { return Head(0x712); }
        public static PRIREBEX_HEAD_Para Head771() { return Head(0x771); }
        public static PRIREBEX_HEAD_Para Head775() { return Head(0x775); }
        public static PRIREBEX_HEAD_Para Head77E() { return Head(0x77E); }
        public static PRIREBEX_HEAD_Para Head77F() { return Head(0x77F); }
        public static PRIREBEX_HEAD_Para Head7D0() { return Head(0x7D0); }
        public static PRIREBEX_HEAD_Para Head7D4() { return Head(0x7D4); }
        public static PRIREBEX_HEAD_Para Head7D5() { return Head(0x7D5); }
    }

    /// <summary> 停车终端协议头 </summary>
    public static class PRIREBEXParkTerminalHead
    {
        public static PRIREBEX_HEAD_Para Head83C() { return PRIREBEXCommonHead.Head(0x83C); }
    }

    /// <summary> 端口 </summary>
    public static class PRIREBEXGlobalConfiguration
    {
        public static ushort port8021() { return 8021; }
        public static ushort port8022() { return 8022; }
        public static ushort port8023() { return 8023; }
        public static ushort port8025() { return 8025; }
        public static ushort broadCastPort() { return 19027; }
    }
}
