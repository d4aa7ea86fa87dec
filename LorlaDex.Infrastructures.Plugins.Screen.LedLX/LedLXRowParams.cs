/*
 * Holds per-row display settings for an LED screen, adding an area rectangle, font, color, effect,
 * speed and dwell time to LedRowParams. Each setting is a private field with a default, exposed
 * through a DataMember property that the data contract serializer reads and writes, and each
 * property also carries a Chinese Description label and an Order index.
 */
using LorlaDex.Entities.EnterOutManage.Screen;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace LorlaDex.Infrastructures.Plugins.Screen
{
    /// <summary>
    /// 龙讯广告程序参数
    /// </summary>
    [DataContract]
    public class LedLXRowParams : LedRowParams
    {


        /// <summary>
        /// The defaults describe a 128 by 16 area at origin 0,0. The setters do no range checking,
        /// so zero or negative sizes are stored as given.
        /// </summary>
        private int _AreaX = 0;
        private int _AreaY = 0;
        private int _AreaWidth = 128;
        private int _AreaHeight = 16;
        private string _FontName = "宋体";
        private int _FontSize = 12;
        /// <summary>
        /// 0x000FF is the integer 255, kept as a plain int rather than a color type.
        /// </summary>
        private int _FontColor = 0x000FF;
        private enumShowTextLX _Stunt = enumShowTextLX.Show0;
        private int _Speed = 8;
        private int _Stay = 3;


        /// <summary>
        /// When the data contract serializer creates instances it skips constructors and field
        /// initializers, so members absent from the input come back as 0 or null rather than these
        /// defaults.
        /// </summary>
        [DataMember]
        [Description("X")]
        [Order(0)]
        public int AreaX
        {
            get { return _AreaX; }
            set { _AreaX = value; }
        }

        [DataMember]
        [Description("Y")]
        [Order(1)]
        public int AreaY
        {
            get { return _AreaY; }
            set { _AreaY = value; }
        }

        [DataMember]
        [Description("宽")]
        [Order(2)]
        public int AreaWidth
        {
            get { return _AreaWidth; }
            set { _AreaWidth = value; }
        }
        [DataMember]
        [Description("高")]
        [Order(3)]
        public int AreaHeight
        {
            get { return _AreaHeight; }
            set { _AreaHeight = value; }
        }

        [DataMember]
        [Description("字体")]
        [Order(4)]
        public string FontName
        {
            get { return _FontName; }
            set { _FontName = value; }
        }
        [DataMember]
        [Description("字体大小")]
        [Order(5)]
        public int FontSize
        {
            get { return _FontSize; }
            set { _FontSize = value; }
        }
        [DataMember]
        [Description("字体颜色")]
        [Order(6)]
        public int FontColor
        {
            get { return _FontColor; }
            set { _FontColor = value; }
        }
        /// <summary>
        /// Defaults to Show0, the static effect with no motion.
        /// </summary>
        [DataMember]
        [Description("显示特效")]
        [Order(7)]
        public enumShowTextLX Stunt
        {
            get { return _Stunt; }
            set { _Stunt = value; }
        }
        [DataMember]
        [Description("滚动速度")]
        [Order(8)]
        public int Speed
        {
            get { return _Speed; }
            set { _Speed = value; }
        }

        [DataMember]
        [Description("停留时间")]
        [Order(9)]
        public int Stay
        {
            get { return _Stay; }
            set { _Stay = value; }
        }
    }



}
