/*
 * Per-row display settings for the BX_6E1XP controller: area position and size, font, colour,
 * alignment, effect, speed and dwell time, each backed by a private field with a default. Every
 * property carries DataMember for DataContract serialization, an OrderAttribute giving its
 * sequence from 0 to 10, and a Description with its label. Members declared with new hide
 * same-named LedRowParams members, so code that holds the object as LedRowParams reads the base
 * members rather than these fields.
 */
using LorlaDex.Entities.EnterOutManage.Screen;
using System;
using System.ComponentModel;
using System.Diagnostics.Contracts;
using System.Runtime.Serialization;

namespace LorlaDex.Infrastructures.Plugins.Screen {
    [DataContract]
    public class LedBX6E1XPRowParams : LedRowParams {
        /// <summary>
        /// The defaults give a 128 by 16 area at 0,0. DataContractSerializer builds objects without
        /// running field initializers, so members missing from stored data deserialize as 0 or null
        /// rather than these values.
        /// </summary>
        int _AreaWidth = 128;
        int _AreaHeight = 16;
        int _AreaX = 0;
        int _AreaY = 0;
        string _FontName = "宋体";
        int _FontSize = 12;
        int _FontColor = 255;
        /// <summary>
        /// Alignment and ShowTime have no initializer and start at 0.
        /// </summary>
        int _Alignment;
        int _Stunt = 1;
        int _RunSpeed = 10;
        int _ShowTime;

        [OrderAttribute(0)]
        [DataMember]
        [Description("X")]
        public Int32 AreaX {
            get { return this._AreaX; }
            set { this._AreaX = value; } 
        }
        [Description("Y")]
        [DataMember]
        [OrderAttribute(1)]
        public Int32 AreaY {
            get { return _AreaY; }
            set { _AreaY = value; }
        }
        [DataMember]
        [OrderAttribute(2)]
        [Description("宽")]
        public new Int32 AreaWidth {
            get { return _AreaWidth; }
            set { _AreaWidth = value; }
        }
        [DataMember]
        [OrderAttribute(3)]
        [Description("高")]
        public new Int32 AreaHeight {
            get { return _AreaHeight; }
            set { _AreaHeight = value; }
        }
        [DataMember]
        [OrderAttribute(4)]
        [Description("字体")]
        public new String FontName {
            get { return _FontName; }
            set { _FontName = value; }
        }
        [OrderAttribute(5)]
        [DataMember]
        [Description("字体大小")]
        public new Int32 FontSize {
            get { return _FontSize; }
            set { _FontSize = value; }
        }
        [DataMember]
        [OrderAttribute(6)]
        [Description("字体颜色")]
        public new Int32 FontColor {
            get { return _FontColor; }
            set { _FontColor = value; }
        }
        [Description("是否居中")]
        [DataMember]
        [OrderAttribute(7)]
        public Int32 Alignment {
            get { return _Alignment; }
            set { _Alignment = value; }
        }
        [OrderAttribute(8)]
        [DataMember]
        [Description("特效")]
        public new Int32 Stunt {
            get { return _Stunt; }
            set { _Stunt = value; }
        }

        [DataMember]
        [OrderAttribute(9)]
        [Description("速度")]
        public new Int32 RunSpeed {
            get { return _RunSpeed; }
            set { _RunSpeed = value; }
        }

        [Description("停留")]
        [DataMember]
        [OrderAttribute(10)]
        public Int32 ShowTime {
            get { return this._ShowTime; }
            set { this._ShowTime = value; }
        }
    }
}
