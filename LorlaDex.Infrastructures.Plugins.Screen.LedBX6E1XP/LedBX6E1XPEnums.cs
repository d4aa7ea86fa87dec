/*
 * Enumerations for configuring a BX_6E1XP LED controller: controller type, transport, base colour,
 * DA and OE levels, and pixel order. Each member has an explicit value and a Description attribute
 * holding its display text.
 */
using System.ComponentModel;

namespace LorlaDex.Infrastructures.Plugins.Screen {
    public enum enumControlType {
        [Description("BX_6E1XP")]
        Controller_BX_6E1XP = 1382,
    }
    public enum enumTransportType {
        [Description("串口")]
        SEND_MODE_SERIALPORT = 0,        
        [Description("TCP")]
        SEND_MODE_NETWORK = 2
    }
    public enum enumBaseColor {
        [Description("单基色")]
        Single = 1,
        [Description("双基色")]
        Double = 2,
        [Description("全彩")]
        All = 4
    }
    public enum enumDataDA {
        [Description("负极性")]
        Low = 0,
        [Description("正极性")]
        High = 1
    }
    public enum enumDataOE {
        [Description("低有效")]
        Low = 0,
        [Description("高有效")]
        High = 1
    }
    public enum enumPixelMode {
        [Description("R+G")]
        R_G = 1,
        [Description("G+R")]
        G_R = 2
    }
}
