/*
 * Holds the settings for one screen controller and for each text area on it as serializable
 * property bags, plus the enums those settings draw from. Led5E2Params covers the whole screen and
 * its connection, while Led5E2RowParams covers one rectangular text area. Each property just reads
 * and writes a private backing field, with no range or consistency checks. Only the properties
 * carry DataMember, so they, not the fields, form the serialized contract, and each also carries
 * an Order number and a Description label.
 */
using LorlaDex.Entities.EnterOutManage.Screen;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace LorlaDex.Infrastructures.Plugins.Screen
{
    /// <summary>
    /// Screen-level settings: controller model, how to reach it, panel size, colour and signal
    /// options, and account and device identifiers. Order values run from 100 to 115 with no gaps
    /// or repeats, one per property.
    /// </summary>
    [DataContract]
    public class Led5E2Params : LedParams
    {
        /// <summary>
        /// These initializers make a new instance a 128 by 64 single-colour screen, number 1, on
        /// serial port COM1 with a BX_5E2 controller. DataContractSerializer skips constructors and
        /// initializers when it reads, so a member missing from the data ends up as the type
        /// default (0 or null), not these values.
        /// </summary>
        private enumControlType _ControlType = enumControlType.Controller_BX_5E2;
        private enumTransportType _TransportType = enumTransportType.SEND_MODE_SERIALPORT;
        private string _COMIP = "COM1";
        /// <summary>
        /// Nothing here ties Port or COMIP to TransportType; both keep their values whichever mode
        /// is chosen, so Port stays 5005 even in serial mode.
        /// </summary>
        private int _Port = 5005;
        private int _ScreenNo = 1;
        private int _Width = 128;
        private int _Height = 64;
        /// <summary>
        /// enumBaseColor and enumPixelMode have no member worth 0, so these initializers matter:
        /// without them the fields would hold an unnamed 0.
        /// </summary>
        private enumBaseColor _BaseColor = enumBaseColor.Single;
        private enumPixelMode _PixelMode = enumPixelMode.G_R;
        /// <summary>
        /// With no initializer, a new instance starts at enumDataDA.Low, the member worth 0, while
        /// _DataOE below is set to High.
        /// </summary>
        private enumDataDA _DataDA;
        private enumDataOE _DataOE = enumDataOE.High;
        private string _UserName = "";
        private string _Password = "";

        private string _Barcode = "";
        private string _NetworkID = "";
        private string _GPRS_NO = "";

        [DataMember]
        [Order(100)]
        [Description("型号")]
        public enumControlType ControlType
        {
            get { return _ControlType; }
            set { _ControlType = value; }
        }

        [DataMember]
        [Order(101)]
        [Description("通讯模式")]
        public enumTransportType TransportType
        {
            get { return _TransportType; }
            set { _TransportType = value; }
        }

        /// <summary>
        /// One string serves both transports: either a serial port name such as the default COM1 or
        /// a network address. Its form is not checked against TransportType.
        /// </summary>
        [DataMember]
        [Order(102)]
        [Description("串口/IP")]
        public string COMIP
        {
            get { return _COMIP; }
            set { _COMIP = value; }
        }

        [DataMember]
        [Order(103)]
        [Description("网络端口")]
        public int Port
        {
            get { return _Port; }
            set { _Port = value; }
        }

        [DataMember]
        [Order(104)]
        [Description("屏号")]
        public int ScreenNo
        {
            get { return _ScreenNo; }
            set { _ScreenNo = value; }
        }

        /// <summary>
        /// Width and Height are not checked against each other or against row areas, so a row
        /// rectangle can reach past them.
        /// </summary>
        [DataMember]
        [Order(105)]
        [Description("屏宽")]
        public int Width
        {
            get { return _Width; }
            set { _Width = value; }
        }

        [DataMember]
        [Order(106)]
        [Description("屏高")]
        public int Height
        {
            get { return _Height; }
            set { _Height = value; }
        }

        [DataMember]
        [Order(107)]
        [Description("基色")]
        public enumBaseColor BaseColor
        {
            get { return _BaseColor; }
            set { _BaseColor = value; }
        }

        [DataMember]
        [Order(108)]
        [Description("点阵")]
        public enumPixelMode PixelMode
        {
            get { return _PixelMode; }
            set { _PixelMode = value; }
        }

        [DataMember]
        [Order(109)]
        [Description("数据极性")]
        public enumDataDA DataDA
        {
            get { return _DataDA; }
            set { _DataDA = value; }
        }

        [DataMember]
        [Order(110)]
        [Description("OE极性")]
        public enumDataOE DataOE
        {
            get { return _DataOE; }
            set { _DataOE = value; }
        }

        [DataMember]
        [Order(111)]
        [Description("用户名")]
        public string UserName
        {
            get { return _UserName; }
            set { _UserName = value; }
        }

        [DataMember]
        [Order(112)]
        [Description("密码")]
        public string Password
        {
            get { return _Password; }
            set { _Password = value; }
        }

        /// <summary>
        /// Barcode, NetworkID and GPRS_NO are only stored and serialized as given; no code here
        /// reads them.
        /// </summary>
        [DataMember]
        [Order(113)]
        [Description("条形码")]
        public string Barcode
        {
            get { return _Barcode; }
            set { _Barcode = value; }
        }
        [DataMember]
        [Order(114)]
        [Description("网络ID")]
        public string NetworkID
        {
            get { return _NetworkID; }
            set { _NetworkID = value; }
        }

        [DataMember]
        [Order(115)]
        [Description("GPRS编号")]
        public string GPRS_NO
        {
            get { return _GPRS_NO; }
            set { _GPRS_NO = value; }
        }
    }

    /// <summary>
    /// Settings for one text area: its rectangle, font, alignment and motion. The Order values here
    /// run from 0 to 10, apart from the 100 series used by the screen settings.
    /// </summary>
    [DataContract]
    public class Led5E2RowParams : LedRowParams
    {
        private int _AreaX;
        private int _AreaY;
        /// <summary>
        /// The default area is 128 wide and 16 high at 0,0, which is the default screen's full
        /// width and a quarter of its 64-pixel height.
        /// </summary>
        private int _AreaWidth = 128;
        private int _AreaHeight = 16;
        private string _FontName = "宋体";
        private int _FontSize = 12;
        /// <summary>
        /// Colour is kept as a plain int, 0xFF (255) by default, with no enum or range check.
        /// </summary>
        private int _FontColor = 0xFF;

        /// <summary>
        /// Alignment is an int that defaults to 0, and nothing here limits it to 0 or 1.
        /// </summary>
        private int _Alignment;
        /// <summary>
        /// Effect, speed and hold time are raw ints with defaults of 1, 10 and 0. Their units and
        /// valid ranges are not defined here.
        /// </summary>
        private int _Stunt = 1;

        private int _RunSpeed = 10;
        private int _ShowTime;

        [DataMember]
        [Order(0)]
        [Description("X")]
        public int AreaX
        {
            get { return _AreaX; }
            set { _AreaX = value; }
        }

        [DataMember]
        [Order(1)]
        [Description("Y")]
        public int AreaY
        {
            get { return _AreaY; }
            set { _AreaY = value; }
        }

        [DataMember]
        [Order(2)]
        [Description("宽")]
        public int AreaWidth
        {
            get { return _AreaWidth; }
            set { _AreaWidth = value; }
        }

        [DataMember]
        [Order(3)]
        [Description("高")]
        public int AreaHeight
        {
            get { return _AreaHeight; }
            set { _AreaHeight = value; }
        }

        [DataMember]
        [Order(4)]
        [Description("字体")]
        public string FontName
        {
            get { return _FontName; }
            set { _FontName = value; }
        }

        [DataMember]
        [Order(5)]
        [Description("字体大小")]
        public int FontSize
        {
            get { return _FontSize; }
            set { _FontSize = value; }
        }

        [DataMember]
        [Order(6)]
        [Description("字体颜色")]
        public int FontColor
        {
            get { return _FontColor; }
            set { _FontColor = value; }
        }

        [DataMember]
        [Order(7)]
        [Description("是否居中")]
        public int Alignment
        {
            get { return _Alignment; }
            set { _Alignment = value; }
        }

        [DataMember]
        [Order(8)]
        [Description("特效")]
        public int Stunt
        {
            get { return _Stunt; }
            set { _Stunt = value; }
        }

        [DataMember]
        [Order(9)]
        [Description("速度")]
        public int RunSpeed
        {
            get { return _RunSpeed; }
            set { _RunSpeed = value; }
        }

        [DataMember]
        [Order(10)]
        [Description("停留")]
        public int ShowTime
        {
            get { return _ShowTime; }
            set { _ShowTime = value; }
        }
    }

    /// <summary>
    /// Controller models with explicit, non-contiguous values. Casting an int that is not in the
    /// list gives an unnamed value rather than an error. No member is 0 (the lowest is 81), so
    /// default(enumControlType) has no name, and Led5E2Params avoids that with its initializer.
    /// Each Description repeats the member name without its Controller_ prefix.
    /// </summary>
    public enum enumControlType
    {
        [Description("BX_5AT")]
        Controller_BX_5AT = 81,
        [Description("BX_5A0")]
        Controller_BX_5A0 = 337,
        [Description("BX_5A1")]
        Controller_BX_5A1 = 593,
        [Description("BX_5A2")]
        Controller_BX_5A2 = 849,
        [Description("BX_5A3")]
        Controller_BX_5A3 = 1105,
        [Description("BX_5A4")]
        Controller_BX_5A4 = 1361,
        [Description("BX_5A1_WIFI")]
        Controller_BX_5A1_WIFI = 1617,
        [Description("BX_5A2_WIFI")]
        Controller_BX_5A2_WIFI = 1873,
        [Description("BX_5A4_WIFI")]
        Controller_BX_5A4_WIFI = 2129,
        [Description("BX_5A")]
        Controller_BX_5A = 2385,
        [Description("BX_5A2_RF")]
        Controller_BX_5A2_RF = 4945,
        [Description("BX_5A4_RF")]
        Controller_BX_5A4_RF = 5457,
        [Description("BX_5AT_WIFI")]
        Controller_BX_5AT_WIFI = 5713,
        [Description("BX_5AL")]
        Controller_BX_5AL = 6225,
        [Description("AX_AT")]
        Controller_AX_AT = 8273,
        [Description("AX_A0")]
        Controller_AX_A0 = 8529,
        [Description("BX_5MT")]
        Controller_BX_5MT = 1362,
        [Description("BX_5M1")]
        Controller_BX_5M1 = 82,
        [Description("BX_5M1X")]
        Controller_BX_5M1X = 338,
        [Description("BX_5M2")]
        Controller_BX_5M2 = 594,
        [Description("BX_5M3")]
        Controller_BX_5M3 = 850,
        [Description("BX_5M4")]
        Controller_BX_5M4 = 1106,
        [Description("BX_5E1")]
        Controller_BX_5E1 = 340,
        /// <summary>
        /// This is the model Led5E2Params selects by default.
        /// </summary>
        [Description("BX_5E2")]
        Controller_BX_5E2 = 596,
        [Description("BX_5E3")]
        Controller_BX_5E3 = 852,
        [Description("BX_5UT")]
        Controller_BX_5UT = 85,
        [Description("BX_5U0")]
        Controller_BX_5U0 = 341,
        [Description("BX_5U1")]
        Controller_BX_5U1 = 597,
        [Description("BX_5U2")]
        Controller_BX_5U2 = 853,
        [Description("BX_5U3")]
        Controller_BX_5U3 = 1109,
        [Description("BX_5U4")]
        Controller_BX_5U4 = 1365,
        [Description("BX_5U5")]
        Controller_BX_5U5 = 1621,
        [Description("BX_5U")]
        Controller_BX_5U = 1877,
        [Description("BX_5UL")]
        Controller_BX_5UL = 2133,
        [Description("AX_UL")]
        Controller_AX_UL = 8277,
        [Description("AX_UT")]
        Controller_AX_UT = 8533,
        [Description("AX_U0")]
        Controller_AX_U0 = 8789,
        [Description("AX_U1")]
        Controller_AX_U1 = 9045,
        [Description("AX_U2")]
        Controller_AX_U2 = 9301,
        [Description("BX_5Q0")]
        Controller_BX_5Q0 = 86,
        [Description("BX_5Q1")]
        Controller_BX_5Q1 = 342,
        [Description("BX_5Q2")]
        Controller_BX_5Q2 = 598,
        [Description("BX_5Q0P")]
        Controller_BX_5Q0P = 4182,
        [Description("BX_5Q1P")]
        Controller_BX_5Q1P = 4438,
        [Description("BX_5Q2P")]
        Controller_BX_5Q2P = 4694,
        [Description("BX_5QL")]
        Controller_BX_5QL = 4950,
        [Description("BX_5QS1")]
        Controller_BX_5QS1 = 343,
        [Description("BX_5QS2")]
        Controller_BX_5QS2 = 599,
        [Description("BX_5QS")]
        Controller_BX_5QS = 855,
        [Description("BX_5QS1P")]
        Controller_BX_5QS1P = 4439,
        [Description("BX_5QS2P")]
        Controller_BX_5QS2P = 4695,
        [Description("BX_5QSP")]
        Controller_BX_5QSP = 4951,
        [Description("BX_6E1")]
        Controller_BX_6E1 = 372,
        [Description("BX_6E2")]
        Controller_BX_6E2 = 628,
        [Description("BX_6E3")]
        Controller_BX_6E3 = 884,
        [Description("BX_6Q1")]
        Controller_BX_6Q1 = 358,
        [Description("BX_6Q2")]
        Controller_BX_6Q2 = 614,
        [Description("BX_6Q2L")]
        Controller_BX_6Q2L = 1126,
        [Description("BX_6Q3")]
        Controller_BX_6Q3 = 870,
        [Description("BX_6Q3L")]
        Controller_BX_6Q3L = 1382,
    }

    /// <summary>
    /// The values jump from 2 to 4, so 3 is not a named member.
    /// </summary>
    public enum enumBaseColor
    {
        [Description("单基色")]
        Single = 1,
        [Description("双基色")]
        Double = 2,
        [Description("全彩")]
        All = 4
    }

    public enum enumPixelMode
    {
        [Description("R+G")]
        R_G = 1,
        [Description("G+R")]
        G_R = 2
    }

    /// <summary>
    /// enumDataDA and enumDataOE both use Low = 0 and High = 1 but are separate types, so assigning
    /// one to the other needs an explicit cast.
    /// </summary>
    public enum enumDataDA
    {
        [Description("负极性")]
        Low = 0,
        [Description("正极性")]
        High = 1
    }

    public enum enumDataOE
    {
        [Description("低有效")]
        Low = 0,
        [Description("高有效")]
        High = 1
    }

    /// <summary>
    /// The values skip 3 and 4. SEND_MODE_SERIALPORT is 0, so it is also the default of the type,
    /// which matches the field initializer in Led5E2Params.
    /// </summary>
    public enum enumTransportType
    {
        [Description("串口")]
        SEND_MODE_SERIALPORT = 0,
        [Description("GPRS")]
        SEND_MODE_GPRS = 1,
        [Description("TCP")]
        SEND_MODE_NETWORK = 2,
        [Description("ONBON-GPRS")]
        SEND_MODE_SERVER_2G = 5,
        [Description("ONBON-3G")]
        SEND_MODE_SERVER_3G = 6
    }
}
