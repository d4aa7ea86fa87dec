/*
 * Drives an LED text screen through the native exports of pArmSendQt.dll, which are declared in
 * PTPSend. Open reads LedZTParams to open a serial, TCP or UDP link. Show pairs each incoming text
 * row with a row-settings entry taken from the base class's RowParams, filtered by show type and
 * condition. It sends only rows that changed since the previous call, each to area number index+1.
 * The settings classes carry serialized defaults, and the enums supply the integer codes passed to
 * the native send call.
 */
using LorlaDex.Entities.EnterOutManage;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;
using LorlaDex.Entities.EnterOutManage.Screen;

namespace LorlaDex.Infrastructures.Plugins.Screen
{
    [DescriptionAttribute("中泰恒达")]
    [OrderAttribute(8)]
    public class LedZT : AbsLed
    {
        /// <summary>
        /// Rows from the previous Show call that got past the all-unchanged check; Show compares
        /// against them to skip resending text the screen already shows.
        /// </summary>
        List<string> _lastRows = new List<string>();
        public override void Open()
        {
            var param = this.Params as LedZTParams;

            if (param.TransportType == enumTransportTypeZT.SEND_MODE_SERIALPORT)
            {
                // The COM name is reduced to its number, so "com3" becomes "COM3", then "3", then
                // 3. The serial link always uses address 1, 57600 baud and a delay argument of 8.
                var comValue = int.Parse(param.COMIP.ToUpper().Replace("COM", ""));
                PTPSend.SS_Open_Com(1, comValue, 57600, 8);
            }
            else if (param.TransportType == enumTransportTypeZT.SEND_MODE_TCP)
            {
                PTPSend.SS_Open_Tcp(param.COMIP, param.Port, 8);    // 打开tcp通讯
            }
            else if (param.TransportType == enumTransportTypeZT.SEND_MODE_UDP)
            {
                PTPSend.SS_Open_Udp(param.COMIP, param.Port, 8);    // 打开udp通讯
            }
        }

        public override void Close()
        {
        }
        public override void Show(List<string> rows, enumShowType showType, enumSpecifiedCondition condition)
        {
            // Settings are matched to rows by position, so rows[i] uses screenRows[i]. There must
            // be at least as many matching settings as rows, or the cast below indexes past the
            // end.
            var screenRows = base.RowParams.FindAll(x => x.ShowType == showType && x.SpecifiedCardType == condition);

            // When the row count is unchanged and every row matches its previous text after
            // trimming, nothing is sent and _lastRows is left as it was.
            if (_lastRows.Count > 0 && _lastRows.Count == rows.Count)
            {
                bool allSame = true;
                for (int i = 0; i < rows.Count; i++)
                {
                    if (rows[i].Trim() != _lastRows[i].Trim())
                    {
                        allSame = false;
                    }
                }
                if (allSame)
                {
                    return;
                }
            }

            for (int i = 0; i < rows.Count; i++)
            {
                var rowParam = (LedZTRowParams)screenRows[i];
                var msg = rows[i];
                // An empty row is sent as two spaces, so the native call always receives a
                // non-empty buffer.
                if (msg == "")
                {
                    msg = "  ";
                }

                // A single row is skipped only when the previous list had the same count and its
                // trimmed text matches. When the count differs, every row is resent. Two spaces
                // trim to "", so they match an earlier empty row.
                if (!(_lastRows.Count > 0 && _lastRows.Count == rows.Count && msg.Trim() == _lastRows[i].Trim()))
                {
                    var effect = 11;
                    if (rowParam.Stunt == enumShowTextZT.Left)
                    {
                        effect = 01;
                    }

                    var strBytes = Encoding.Default.GetBytes(msg);
                    var length = strBytes.Length;
                    // Capacity in bytes is the area width divided by 8; the default width of 96
                    // gives 12. Lengths are counted in Encoding.Default bytes, so a multi-byte
                    // character uses more than one slot.
                    var maxLen = rowParam.AreaWidth / 8;
                    // Text that does not fit is forced to effect 01, the same code used for the
                    // Left stunt.
                    if (length > maxLen)
                    {
                        effect = 01;
                    }

                    // Centering pads on the left only. With capacity 12 and a 5-byte text, 5 < 11
                    // holds and (12-5)/2 = 3 spaces are added, giving 8 bytes.
                    if (rowParam.AlignCenter > 0 && length < maxLen - 1)
                    {
                        msg = new string(' ', (maxLen - length) / 2) + msg;
                        strBytes = Encoding.Default.GetBytes(msg);
                        length = strBytes.Length;
                    }

                    // The area address is the row index plus one. PlayTime and proto are both 0,
                    // and per the declaration notes a proto other than 128 selects GB2312.
                    // StayTime is passed as the Delay argument and the colour enum as its integer
                    // code.
                    PTPSend.SMC_Send_TP_Flash(i + 1, effect, rowParam.Speed, rowParam.StayTime, (int)rowParam.Color, 0, 0, strBytes, length);
                    // Waits 20 ms between consecutive area sends.
                    System.Threading.Thread.Sleep(20);
                }
            }



            // Keeps the caller's list itself, untrimmed, as the baseline for the next call.
            _lastRows = rows;
        }
    }

    /// <summary>
    /// 连接类型
    /// </summary>
    public enum enumTransportTypeZT
    {
        [Description("串口")]
        SEND_MODE_SERIALPORT = 0,
        [Description("TCP")]
        SEND_MODE_TCP = 1,
        [Description("UDP")]
        SEND_MODE_UDP = 2,
    }

    /// <summary>
    /// LEDZT的基础参数
    /// </summary>
    public class LedZTParams : LedParams
    {
        /// <summary>
        /// Defaults to UDP when no transport is configured.
        /// </summary>
        private enumTransportTypeZT _TransportType = enumTransportTypeZT.SEND_MODE_UDP;

        /// <summary>
        /// 通讯类型
        /// </summary>
        [DataMember, OrderAttribute(100), Description("通讯模式")]
        public enumTransportTypeZT TransportType
        {
            get
            {
                return _TransportType;
            }
            set
            {
                _TransportType = value;
            }
        }

        /// <summary>
        /// For TCP and UDP this is the IP address; for the serial mode it must hold a COM name
        /// whose remainder parses as an integer.
        /// </summary>
        private string _COMIP = "192.168.205.182";

        /// <summary>
        /// COM口或IP
        /// </summary>
        [DataMember, OrderAttribute(101), Description("串口/IP")]
        public string COMIP
        {
            get
            {
                return _COMIP;
            }
            set
            {
                _COMIP = value;
            }
        }

        /// <summary>
        /// Read only by the TCP and UDP branches of Open.
        /// </summary>
        private int _Port = 1024;

        /// <summary>
        /// 网络端口
        /// </summary>
        [DataMember, OrderAttribute(102), Description("网络端口")]
        public int Port
        {
            get
            {
                return _Port;
            }
            set
            {
                _Port = value;
            }
        }

    }


    /// <summary>
    /// 显存区域参数
    /// </summary>
    public class LedZTRowParams : LedRowParams
    {

        /// <summary>
        /// Show divides this by 8 to get the byte capacity that decides scrolling and centering.
        /// </summary>
        private int _AreaWidth = 96;

        /// <summary>
        /// 宽
        /// </summary>
        [Description("宽"), DataMember, OrderAttribute(0)]
        public int AreaWidth
        {
            get
            {
                return _AreaWidth;
            }
            set
            {
                _AreaWidth = value;
            }
        }

        private int _AreaHeight = 16;
        /// <summary>
        /// 高
        /// </summary>
        [Description("高"), DataMember, OrderAttribute(1)]
        public int AreaHeight
        {
            get
            {
                return _AreaHeight;
            }
            set
            {
                _AreaHeight = value;
            }
        }
        /// <summary>
        /// Defaults to None (0). Left makes Show send effect 01 instead of 11.
        /// </summary>
        private enumShowTextZT _Stunt = new enumShowTextZT();
        /// <summary>
        /// 0:静止 1:左移
        /// </summary>
        [DataMember, OrderAttribute(2), Description("显示特效")]
        public enumShowTextZT Stunt
        {
            get
            {
                return _Stunt;
            }
            set
            {
                _Stunt = value;
            }
        }

        /// <summary>
        /// Passed unchanged as the Speed argument of the native send.
        /// </summary>
        private int _Speed = 3;

        /// <summary>
        /// [0,7] 模式是滚动时，此参数为滚动的速度，其它模式不用此字节；
        /// </summary>
        [Description("滚动速度0~7"), DataMember, OrderAttribute(3)]
        public int Speed
        {
            get
            {
                return _Speed;
            }
            set
            {
                _Speed = value;
            }
        }
        /// <summary>
        /// Defaults to 0 and is sent as the native Delay argument.
        /// </summary>
        private int _StayTime;

        /// <summary>
        /// 停留时间[0,99]类型为静止使用，单位是秒，如果类型是滚动，则为滚动次数，次数大于0小于16；其它字节保留；
        /// </summary>
        [Description("停留0~99"), DataMember, OrderAttribute(4)]
        public int StayTime
        {
            get { return _StayTime; }
            set { _StayTime = value; }
        }

        /// <summary>
        /// Sent as its enum integer, so these enum values must match the device's colour codes.
        /// </summary>
        private enumColorZT _Color = new enumColorZT();
        /// <summary>
        ///  red=0,green=1;y=2;b=3p=4g=5w=6
        /// </summary>
        [DataMember, OrderAttribute(5), Description("颜色")]
        public enumColorZT Color
        {
            get
            {
                return _Color;
            }
            set
            {
                _Color = value;
            }
        }

        /// <summary>
        /// Any value above 0 turns on left padding in Show.
        /// </summary>
        private int _AlignCenter = 0;
        /// <summary>
        /// 是否居中
        /// </summary>
        [DataMember, OrderAttribute(6), Description("是否居中")]
        public int AlignCenter
        {
            get
            {
                return _AlignCenter;
            }
            set
            {
                _AlignCenter = value;
            }
        }
    }
    /// <summary>
    /// Display stunt choices for a row; Show tests only for Left.
    /// </summary>
    public enum enumShowTextZT
    {
        [Description("静止")]
        None = 0,
        [Description("左移")]
        Left = 1,
    }

    /// <summary>
    /// 颜色
    /// </summary>
    public enum enumColorZT
    {
        [Description("红")]
        Red = 0,
        [Description("绿")]
        Green = 1,
        [Description("黄")]
        Yellow = 2,
        [Description("蓝")]
        Blue = 3,
        [Description("紫")]
        Zi = 4,
        [Description("天蓝")]
        Blue2 = 5,
        [Description("白")]
        White = 6
    }

    /// <summary>
    /// P/Invoke declarations for pArmSendQt.dll using the StdCall convention. Show ignores the int
    /// results of the open and send calls.
    /// </summary>
    public class PTPSend
    {

        [DllImport("pArmSendQt.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int SS_Open_Com(int addr, int com, int baud, int delay);
        [DllImport("pArmSendQt.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int SS_Open_Tcp(string sIP, int port, int delay);
        [DllImport("pArmSendQt.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int SS_Open_Udp(string sIP, int port, int delay);
        [DllImport("pArmSendQt.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void SS_Close();

        //返回值为0失败，返回值为大0 返回值为发送数据的长度。
        //    address范围0~254，为255时代表广播地址，所有的实时屏都有响应。Effect：显示特技,Speed滚动速度,Delay特技停留时间,Color字体颜色,
        //    PlayTime:播放次数，可以是0，实时屏不做处理;  buffer：字符串缓冲区，注意：字符串缓冲区对齐方式,buff_size：字符串缓冲区长度。proto为128时UTF-8编码，为其它值时为GB2312编码
        //    字符编码方式Excel表为GB2312,否则为UTF-8   
        [DllImport("pArmSendQt.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int SMC_Send_TP_Flash(int address, int Effect, int Speed, int Delay, int Color, int PlayTime, int proto, byte[] buffer, int buff_size);

    }
}
