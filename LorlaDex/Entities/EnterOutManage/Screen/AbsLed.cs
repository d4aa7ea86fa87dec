/*
 * Shared definitions for LED screen plug-ins: an Order attribute, display and vehicle-class enums,
 * serialisable screen and row parameters, and the abstract screen base. A plug-in's Params and
 * RowParams are filled before Initialize and Open. Show then picks row settings by show type and
 * vehicle class. ToDBC gives plug-ins a full-width to half-width text conversion.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Text;

namespace LorlaDex.Entities.EnterOutManage.Screen
{
    /// <summary>
    /// 顺序：屏插件类上为插件编号（盒子按它找插件），参数属性上为显示顺序
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class OrderAttribute : Attribute
    {
        public OrderAttribute(int order)
        {
            Order = order;
        }

        public int Order { get; private set; }
    }

    /// <summary>
    /// 显示类型
    /// </summary>
    public enum enumShowType
    {
        /// <summary>
        /// The Description text is for display only; the stored value is the explicit number.
        /// Numbering starts at 1, so 0 is not a named type.
        /// </summary>
        [Description("入口提示")]
        Enter = 1,
        [Description("出口提示")]
        Out = 2,
        [Description("入口车满")]
        EnterFull = 3,
        [Description("出口车满")]
        OutFull = 4
    }

    /// <summary>
    /// 指定车辆类别
    /// </summary>
    public enum enumSpecifiedCondition
    {
        [Description("普通车（临时卡用户）")]
        Temp = 1,
        [Description("包时车")]
        TimePackage = 2,
        [Description("特殊车辆")]
        Special = 3,
        [Description("免费车")]
        Free = 4,
        [Description("黑名单车辆")]
        BlackList = 5,
        [Description("收费免进")]
        ChargeNoEnter = 6
    }

    /// <summary>
    /// 屏的参数（各屏的 *Params 继承它）
    /// </summary>
    [DataContract]
    public class LedParams
    {
        /// <summary> 发送方式：0 文本，1 图片 </summary>
        [DataMember]
        [Description("发送方式")]
        public int SendMode { get; set; }
    }

    /// <summary>
    /// 屏的一行的参数（各屏的 *RowParams 继承它）：这一行用于哪种显示类型、哪类车
    /// </summary>
    [DataContract]
    public class LedRowParams
    {
        /// <summary>
        /// These defaults make a freshly created row apply to entry display of temporary cars.
        /// </summary>
        private enumShowType _ShowType = enumShowType.Enter;
        private enumSpecifiedCondition _SpecifiedCardType = enumSpecifiedCondition.Temp;

        /// <summary>
        /// Data-contract serialisation writes only DataMember members. ShowType and
        /// SpecifiedCardType round-trip, but the area and font settings below do not.
        /// </summary>
        [DataMember]
        [Description("显示类型")]
        public enumShowType ShowType { get { return _ShowType; } set { _ShowType = value; } }

        [DataMember]
        [Description("车辆类别")]
        public enumSpecifiedCondition SpecifiedCardType { get { return _SpecifiedCardType; } set { _SpecifiedCardType = value; } }

        // 区域与字体（LedBX6E1XPRowParams 以 new 覆盖）
        public int AreaWidth { get; set; }
        public int AreaHeight { get; set; }
        public string FontName { get; set; }
        public int FontSize { get; set; }
        public int FontColor { get; set; }
        public int Stunt { get; set; }
        public int RunSpeed { get; set; }
    }

    /// <summary>
    /// 屏插件的基类：盒子按类上的 [Order] 找到插件，填好 Params、RowParams 后 Initialize、Open，车道显示时 Show，退出时 Close
    /// </summary>
    public abstract class AbsLed
    {
        /// <summary>
        /// Starts as an empty list so RowParams can be iterated without a null check, unless a
        /// caller assigns null through the setter.
        /// </summary>
        private List<LedRowParams> _RowParams = new List<LedRowParams>();

        public LedParams Params { get; set; }

        public List<LedRowParams> RowParams { get { return _RowParams; } set { _RowParams = value; } }

        /// <summary> 底层初始化 </summary>
        public virtual void Initialize()
        {
        }

        /// <summary> 底层释放 </summary>
        public virtual void Uninitialize()
        {
        }

        public abstract void Open();

        public abstract void Close();

        /// <summary> 显示：rows 为各行内容，按 showType、condition 取配置的行参数 </summary>
        public abstract void Show(List<string> rows, enumShowType showType, enumSpecifiedCondition condition);

        /// <summary> 程序目录 </summary>
        public string GetBaseDir()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary> 全角转半角 </summary>
        public string ToDBC(string input)
        {
            // A null input gives an empty builder, so the method returns an empty string.
            StringBuilder sb = new StringBuilder(input);
            for (int i = 0; i < sb.Length; i++)
            {
                // U+3000, the full-width space, has no counterpart at the fixed offset used below,
                // so it is mapped on its own.
                if (sb[i] == '\u3000')
                {
                    sb[i] = ' ';
                }
                else if (sb[i] > '\uFF00' && sb[i] < '\uFF5F')
                {
                    // The exclusive bounds cover U+FF01 to U+FF5E, and subtracting 0xFEE0 maps
                    // them onto ASCII 0x21 to 0x7E. For example, 'Ａ' U+FF21 becomes 'A' U+0041.
                    // U+FF00, U+FF5F and all other characters are left unchanged.
                    sb[i] = (char)(sb[i] - 0xFEE0);
                }
            }
            return sb.ToString();
        }
    }
}
