/*
 * Drives a serial-port remaining-parking-spaces LED sign through native P/Invoke calls in
 * XP110_SDK. Open initialises the port at 4800 baud and then pushes the whole configuration held
 * in LedXP110Params: machine number, clock, prefix text, display style, user-defined texts and a
 * 32-bit mask of visible segments. Show later sends only the free-space count. Numbers go to the
 * device as BCD-style bytes: a decimal digit pair is parsed as hex, so 45 is sent as 0x45. Params
 * must be a LedXP110Params, because each method casts it with 'as' and uses it directly.
 */
using LorlaDex.Entities.EnterOutManage.Screen;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace LorlaDex.Infrastructures.Plugins.Screen
{
    /// <summary>
    /// 立其XP110显示屏
    /// </summary>
    [Description("剩余车位XP110")]
    [OrderAttribute(6)]
    public class LedXP110: AbsLed
    {
        #region 成员
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Open()
        {
            // Port first, then configuration: setParams talks over the port opened here, and it
            // throws if the machine-number query fails.
            var param = (this.Params as LedXP110Params);
            XP110_SDK._InitPort(param.COM, 4800);
            setParams(param);
        }

        /// <summary>
        /// 反初始化
        /// </summary>
        public override void Close()
        {
            var param = (this.Params as LedXP110Params);
            XP110_SDK._ClosePort(param.COM);
        }

        /// <summary>
        /// 显示
        /// </summary>
        /// <param name="rows">显示的内容</param>
        /// <param name="showType">显示类型</param>
        /// <param name="condition">行满足的条件</param>
        public override void Show(List<string> rows, enumShowType showType, enumSpecifiedCondition condition)
        {
            var param = (this.Params as LedXP110Params);
            //行
            this.RowParams.FindAll(x => x.ShowType == showType && x.SpecifiedCardType == condition);
            int result = 0;
            // rows must hold at least one element. Non-numeric text leaves result at 0, and the
            // value is clamped to 0..9999 so it fits four digits.
            int.TryParse(rows[0], out result);
            if (result > 9999)
                result = 9999;
            if (result < 0)
                result = 0;
            var buffer = new byte[2];
            // Example: 123 becomes "0123". Its pairs "01" and "23" are parsed as hex, giving bytes
            // 0x01 and 0x23.
            var text = result.ToString().PadLeft(4, '0');
            for (var i = 0; i < 2; i++)
            {
                buffer[i] = (byte)Convert.ToInt16(text.Substring(i * 2, 2), 16);
            }
            XP110_SDK.LED_SetFreePlaces(0, param.COM, param.MacNO, buffer);
        }

        /// <summary>
        /// Sends the configuration commands in a fixed order, pausing 500 ms after most of them. It
        /// throws on a failed machine-number read, and later on any nonzero status from the clock
        /// call onward.
        /// </summary>
        private void setParams(LedXP110Params info)
        {
            int ret = 0;
            // The seven-byte buffer first receives the LED_GetMacNO reply, then is reused for the
            // clock bytes.
            var data = new byte[7];
            ret = XP110_SDK.LED_GetMacNO(info.COM, data);
            if (ret != 0)
            {
                throw new Exception("LED_GetMacNO通讯出错");
            }
            // Only when a different positive number is configured is the device renumbered. MacNO
            // is then updated so every later call addresses the new number.
            if ((info.NewMacNO > 0) && (info.NewMacNO != info.MacNO))
            {
                ret = XP110_SDK.LED_SetMacNO(0, info.COM, info.MacNO, info.NewMacNO);
                info.MacNO = info.NewMacNO;
                System.Threading.Thread.Sleep(500);
            }
            var now = DateTime.Now;
            // Each field becomes two decimal digits read as hex, so minute 45 is sent as 0x45. The
            // year is sent as its offset from 2000, and day of week uses .NET's Sunday = 0.
            data[0] = Convert.ToByte((now.Year - 2000).ToString("D2"), 16);
            data[1] = Convert.ToByte(((int)now.DayOfWeek).ToString("D2"), 16);
            data[2] = Convert.ToByte(now.Month.ToString("D2"), 16);
            data[3] = Convert.ToByte(now.Day.ToString("D2"), 16);
            data[4] = Convert.ToByte(now.Hour.ToString("D2"), 16);
            data[5] = Convert.ToByte(now.Minute.ToString("D2"), 16);
            data[6] = Convert.ToByte(now.Second.ToString("D2"), 16);

            // Plain assignment starts the status accumulation here. The following calls OR into
            // ret, so any nonzero code survives to the check at the end, after all commands have
            // still been sent.
            ret = XP110_SDK.LED_SetTime(0, info.COM, info.MacNO, data);
            System.Threading.Thread.Sleep(500);

            data = System.Text.Encoding.Default.GetBytes(info.PreText);
            // Text is encoded with Encoding.Default, and the length passed is capped at 128 bytes
            // while the whole array is handed over.
            ret |= XP110_SDK.LED_SetFreePlacesTips(0, info.COM, info.MacNO, data.Length > 128 ? 128 : data.Length, data);
            System.Threading.Thread.Sleep(500);
            ret |= XP110_SDK.LED_SetDisplayStyle(0, info.COM, info.MacNO, (int)info.Stunt);
            System.Threading.Thread.Sleep(500);
            // There are eight user-defined slots, numbered from 1. Slot 1 gets UDTTips1, and slots
            // 2 to 8 all get this fixed text.
            var notShowText = "用户自定义内容";
            var udTips = new string[] { info.UDTTips1, notShowText, notShowText, notShowText, notShowText, notShowText, notShowText, notShowText };
            for (int j = 0; j < udTips.Length; j++)
            {
                data = System.Text.Encoding.Default.GetBytes(udTips[j]);
                ret |= XP110_SDK.LED_SetUDTips(0, info.COM, info.MacNO, j + 1, data.Length > 128 ? 128 : data.Length, data);
                System.Threading.Thread.Sleep(500);
            }

            // GetDisplayContents returns eight hex characters, which are turned here into four
            // bytes, two characters each.
            string strContents = GetDisplayContents(info);
            data = new byte[4];
            for (int i = 0; i < 4; i++)
            {
                data[i] = (byte)Convert.ToInt16(strContents.Substring(i * 2, 2), 16);
            }
            ret |= XP110_SDK.LED_SetDisplayContents(0, info.COM, info.MacNO, data);

            if (ret != 0)
            {
                throw new Exception("LED 设置时间、前缀、样式、自定义内容或显示内容出错");
            }
        }

        /// <summary>
        /// Builds the visible-segment mask as 32 flags and returns it as eight hex characters.
        /// contentBits[0] is the most significant bit of the first byte, and contentBits[31] is the
        /// least significant bit of the last. With defaults, ShowText13 sets index 1 and the
        /// non-empty UDTTips1 sets index 15. That gives "01000000", "00000001" and two zero bytes,
        /// so the result is "40010000".
        /// </summary>
        private string GetDisplayContents(LedXP110Params info)
        {
            var contentBits = new byte[32];
            for (int i = 0; i < 32; i++)
            {
                contentBits[i] = 0;
            }
            if (info.ShowText1 == enumShowText1.Show)
            {
                contentBits[31] = 1;
            }
            if (info.ShowText2 == enumShowText2.Show)
            {
                contentBits[30] = 1;
            }
            if (info.ShowText3 == enumShowText3.Show)
            {
                contentBits[29] = 1;
            }
            if (info.ShowText4 == enumShowText4.Show)
            {
                contentBits[28] = 1;
            }
            // Segment 5 is tied to the text itself: any non-empty UDTTips1 turns it on, with no
            // separate switch.
            if (info.UDTTips1.Length > 0)
            {
                contentBits[15] = 1;
            }
            if (info.ShowText13 == enumShowText13.Show)
            {
                contentBits[1] = 1;
            }
            if (info.ShowText14 == enumShowText14.Show)
            {
                contentBits[0] = 1;
            }
            var strLighted = "";
            for (int i = 0; i < 32; i++)
            {
                strLighted += contentBits[i].ToString();
            }
            string strRetCode = "";
            for (int i = 0; i < 4; i++)
            {
                // Each 8-character group is parsed as binary and written as two lowercase hex
                // digits. PadLeft keeps small values such as 0x01 at two characters.
                strRetCode += Convert.ToString(Convert.ToInt16(strLighted.Substring(i * 8, 8), 2), 16).PadLeft(2, '0');
            }
            return strRetCode;
        }
        #endregion
    }
    /// <summary>
    /// 立其XP110参数
    /// </summary>
    [DataContract]
    public class LedXP110Params : LedParams
    {
        #region 成员
        /// <summary>
        /// Serial port number, passed to _InitPort, _ClosePort and every JSJETIV call.
        /// </summary>
        int _COM = 1;
        [DataMember]
        [OrderAttribute(100)]
        [Description("串口")]
        public int COM
        {
            get { return _COM; }
            set { _COM = value; }
        }

        /// <summary>
        /// Machine number that addresses the sign on the port. setParams overwrites it when
        /// NewMacNO differs.
        /// </summary>
        int _MacNO = 1;
        [DataMember]
        [OrderAttribute(101)]
        [Description("机号")]
        public int MacNO
        {
            get { return _MacNO; }
            set { _MacNO = value; }
        }

        /// <summary>
        /// The default equals MacNO's default, so no renumbering happens unless one of them is
        /// changed. A value of 0 or less also skips it.
        /// </summary>
        int _NewMacNO = 1;
        [DataMember]
        [OrderAttribute(102)]
        [Description("新机号")]
        public int NewMacNO
        {
            get { return _NewMacNO; }
            set { _NewMacNO = value; }
        }

        /// <summary>
        /// Cast to int and sent as the Mode of LED_SetDisplayStyle.
        /// </summary>
        enumDisplayStyle _Stunt = enumDisplayStyle.Left;
        [DataMember]
        [OrderAttribute(103)]
        [Description("特效")]
        public enumDisplayStyle Stunt
        {
            get { return _Stunt; }
            set { _Stunt = value; }
        }

        /// <summary>
        /// Sent as the free-places prefix, limited to 128 encoded bytes.
        /// </summary>
        string _PreText = "剩余车位";
        [DataMember]
        [OrderAttribute(104)]
        [Description("前缀")]
        public string PreText
        {
            get { return _PreText; }
            set { _PreText = value; }
        }



        /// <summary>
        /// Sets mask bit index 31 when Show.
        /// </summary>
        enumShowText1 _ShowText1 = enumShowText1.NotShow;
        [DataMember]
        [OrderAttribute(105)]
        [Description("段1")]
        public enumShowText1 ShowText1
        {
            get { return _ShowText1; }
            set { _ShowText1 = value; }
        }

        /// <summary>
        /// Sets mask bit index 30 when Show.
        /// </summary>
        enumShowText2 _ShowText2 = enumShowText2.NotShow;
        [DataMember]
        [OrderAttribute(106)]
        [Description("段2")]
        public enumShowText2 ShowText2
        {
            get { return _ShowText2; }
            set { _ShowText2 = value; }
        }

        /// <summary>
        /// Sets mask bit index 29 when Show.
        /// </summary>
        enumShowText3 _ShowText3 = enumShowText3.NotShow;
        [DataMember]
        [OrderAttribute(107)]
        [Description("段3")]
        public enumShowText3 ShowText3
        {
            get { return _ShowText3; }
            set { _ShowText3 = value; }
        }

        /// <summary>
        /// Sets mask bit index 28 when Show.
        /// </summary>
        enumShowText4 _ShowText4 = enumShowText4.NotShow;
        [DataMember]
        [OrderAttribute(108)]
        [Description("段4")]
        public enumShowText4 ShowText4
        {
            get { return _ShowText4; }
            set { _ShowText4 = value; }
        }

        /// <summary>
        /// Sent to user-defined slot 1. Its length decides mask bit index 15.
        /// </summary>
        string _UDTTips1 = "用户自定义内容1";
        [DataMember]
        [OrderAttribute(109)]
        [Description("段5")]
        public string UDTTips1
        {
            get { return _UDTTips1; }
            set { _UDTTips1 = value; }
        }

        /// <summary>
        /// Shown by default; sets mask bit index 1.
        /// </summary>
        enumShowText13 _ShowText13 = enumShowText13.Show;
        [DataMember]
        [OrderAttribute(110)]
        [Description("段13")]
        public enumShowText13 ShowText13
        {
            get { return _ShowText13; }
            set { _ShowText13 = value; }
        }

        /// <summary>
        /// Sets mask bit index 0 when Show.
        /// </summary>
        enumShowText14 _ShowText14 = enumShowText14.NotShow;
        [DataMember]
        [OrderAttribute(111)]
        [Description("段14")]
        public enumShowText14 ShowText14
        {
            get { return _ShowText14; }
            set { _ShowText14 = value; }
        }

        #endregion
    }
    /// <summary>
    ///  立其XP110行参数
    /// </summary>
    [DataContract]
    public class LedXP110RowParams : LedRowParams
    {

    }
    /// <summary>
    /// Native entry points. Port.dll opens and closes the port; JSJETIV.dll sends device commands
    /// and returns a byte status, which the shown callers treat as success only when 0. Every shown
    /// call passes 0 as ModelNO.
    /// </summary>
    public class XP110_SDK
    {
        /// <summary>
        /// The bool result of _InitPort is not examined by Open.
        /// </summary>
        [DllImport("Port.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool _InitPort(int COM, int BaudRate);
        [DllImport("Port.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void _ClosePort(int CommNO);


        [DllImport("JSJETIV.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LED_GetMacNO(int COM, byte[] Data);


        [DllImport("JSJETIV.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LED_SetMacNO(int ModelNO, int COM, int OldMacNO, int NewMacNO);

        [DllImport("JSJETIV.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LED_Init(int ModelNO, int COM, int MacNO);

        [DllImport("JSJETIV.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LED_SetTime(int ModelNO, int COM, int MacNO, byte[] Data);

        [DllImport("JSJETIV.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LED_SetDisplayContents(int ModelNO, int COM, int MacNO, byte[] Data);


        [DllImport("JSJETIV.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LED_SetDisplayStyle(int ModelNO, int COM, int MacNO, int Mode);

        [DllImport("JSJETIV.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LED_SetFreePlaces(int ModelNO, int COM, int MacNO, byte[] Data);

        [DllImport("JSJETIV.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LED_SetFreePlacesTips(int ModelNO, int COM, int MacNO, int Length, byte[] Data);

        [DllImport("JSJETIV.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LED_SetUDTips(int ModelNO, int COM, int MacNO, int Pos, int Length, byte[] Data);

    }

    /// <summary>
    /// 显示样式
    /// </summary>
    public enum enumDisplayStyle
    {
        /// <summary>
        /// 向左滚动
        /// </summary>
        [Description("向左滚动")]
        Left = 0x01,
        /// <summary>
        /// 上升显示下降熄灭
        /// </summary>
        [Description("上升显示下降熄灭")]
        UpAndDown = 0x08,
        /// <summary>
        /// 下移左滚
        /// </summary>
        [Description("先下移后左滚")]
        DownAndRollLeft = 0x20,
        /// <summary>
        /// 固定
        /// </summary>
        [Description("一行固定显示")]
        FixedOneLine = 0x40
    }

    /// <summary>
    /// 分段1
    /// </summary>
    public enum enumShowText1
    {
        /// <summary>
        /// Only Show = 1 is tested in GetDisplayContents; any other value leaves the bit clear.
        /// </summary>
        [Description("不显示")]
        NotShow = 0,
        [Description("显示(公司名称)")]
        Show = 1
    }

    /// <summary>
    /// 分段2
    /// </summary>
    public enum enumShowText2
    {
        /// <summary>
        /// Only Show sets mask index 30.
        /// </summary>
        [Description("不显示")]
        NotShow = 0,
        [Description("显示(车辆出库)")]
        Show = 1
    }

    /// <summary>
    /// 分段3
    /// </summary>
    public enum enumShowText3
    {
        /// <summary>
        /// Only Show sets mask index 29.
        /// </summary>
        [Description("不显示")]
        NotShow = 0,
        [Description("显示(问候语)")]
        Show = 1
    }
    /// <summary>
    /// 分段4
    /// </summary>
    public enum enumShowText4
    {
        /// <summary>
        /// Only Show sets mask index 28.
        /// </summary>
        [Description("不显示")]
        NotShow = 0,
        [Description("显示(车位已满)")]
        Show = 1
    }
    /// <summary>
    /// 分段13
    /// </summary>
    public enum enumShowText13
    {
        /// <summary>
        /// Only Show sets mask index 1.
        /// </summary>
        [Description("不显示")]
        NotShow = 0,
        [Description("显示(剩余车位)")]
        Show = 1
    }
    /// <summary>
    /// 分段14
    /// </summary>
    public enum enumShowText14
    {
        /// <summary>
        /// Only Show sets mask index 0.
        /// </summary>
        [Description("不显示")]
        NotShow = 0,
        [Description("显示(时间)")]
        Show = 1
    }
}
