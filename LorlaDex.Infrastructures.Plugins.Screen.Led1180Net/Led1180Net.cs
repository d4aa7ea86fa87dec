/*
 * Drives an LED network control card through the Led1180NetSDK object. Open builds that object
 * from the configured IP, width and height, and Show and Close both call it, so Open must run
 * first. Show writes each text row into the area set by its row settings. It remembers the last
 * rows sent, so rows that have not changed are skipped, and the whole screen is cleared when the
 * number of rows changes. The two DataContract classes hold the card settings and the per-row
 * settings that Open and Show read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LorlaDex.Entities.EnterOutManage.Screen;
using System.ComponentModel;
using System.Runtime.Serialization;
using Led1180NetSDK;

namespace LorlaDex.Infrastructures.Plugins.Screen
{
    /// <summary>
    /// 颜色科技 网络控制卡
    /// </summary>
    [OrderAttribute(10)]//保持和主程序中的一致
    [Description("颜色科技网络控制卡")]
    public class Led1180Net : AbsLed
    {
        public override void Open()
        {

            // If Params is not a Led1180NetParams, param is null and the next line throws.
            Led1180NetParams param = Params as Led1180NetParams;
            

            model = Led1180NetSDK.Led1180Net.getInstance(param.COMIP, param.Width, param.Height);

        }
        /// <summary>
        /// Starts empty, so the first Show call always clears the screen and waits the longer 2000
        /// ms.
        /// </summary>
        private List<string> _lastRows = new List<string>();
        public override void Show(List<string> rows, enumShowType showType, enumSpecifiedCondition condition)
        {
            // The matches are indexed by row position, so there must be at least as many as there
            // are rows, or rowParams[s] throws.
            List<LedRowParams> rowParams = RowParams.FindAll(x => x.ShowType == showType && x.SpecifiedCardType == condition);


            // A change in row count clears the screen and the cache, so every row is drawn again.
            // The wait is longer when nothing has been shown yet.
            if (!_lastRows.Count.Equals(rows.Count))
            {
                TC_LED_ClearSP();
                if (_lastRows.Count == 0) System.Threading.Thread.Sleep(2000);
                else System.Threading.Thread.Sleep(50);

                _lastRows = new List<string>();
            }

            for (int s = 0; s < rows.Count; s++)
            {
                // A row is skipped only when the cache has the same count and the same text at
                // that index.
                if (_lastRows.Count == rows.Count && _lastRows[s] == rows[s])
                {
                    continue;

                }
                Led1180NetRowParams row = rowParams[s] as Led1180NetRowParams;
                string str = rows[s];
                if (str == "") str = "  ";

                int effect = 1;//滚动模式

                // The byte count uses the system default encoding, and each 8 pixels of area width
                // count as one byte cell. For example, AreaWidth 64 gives xlen 8, and a 10-byte
                // string exceeds it, so effect becomes 0.
                int CountLen = System.Text.Encoding.Default.GetByteCount(str);
                int xlen = row.AreaWidth / 8;
                if (CountLen > xlen)
                {
                    effect = 0;//静止模式   

                }
                // Pads on the left by half the free cells, and only when at least two cells are
                // free. For example, xlen 8 and CountLen 4 add 2 spaces.
                if (row.AlignCenter > 0 && CountLen < xlen - 1)
                {
                    str = new string(' ', (xlen - CountLen) / 2) + str;
                }

                // The SDK gets the row number counted from 1 and a fixed height of 16.
                model.Show(str, s + 1, row.AreaX, row.AreaY, row.AreaWidth, 16, effect, row.Speed);

                System.Threading.Thread.Sleep(20);


            }
            // The next call compares against this list to find rows that have not changed.
            _lastRows = rows;

        }


        public override void Close()
        {
            TC_LED_ClearSP();
        }


        /// <summary>
        /// 拆分字符串
        /// </summary>
        /// <param name="w">显示区的宽度</param>
        /// <param name="h">显示区的高度</param>
        /// <param name="texts">显示文本集合</param>
        /// <param name="fontName">字体名称</param>
        /// <param name="fontSize">字体大小</param>
        /// <returns></returns>
        private List<List<string>> getDrawTexts(int w, int h, List<string> texts, string fontName, int fontSize)
        {

            List<List<string>> result = new List<List<string>>();
            // Integer arithmetic runs before the float conversion, so font size 16 gives 21, not
            // 21.33. A width of 64 then gives xlen 3.
            float fSize = fontSize * 96 / 72; //ppi/pt   16*96/72
            int xlen = (int)(w / fSize);//16
            string maxText = "";
            int maxLen = 0;
            foreach (string s in texts)
            {
                int llen = System.Text.Encoding.Default.GetByteCount(s);
                if (llen > maxLen)
                {
                    maxText = s;
                    maxLen = llen;
                }
            }
            // Halves the byte length, rounding up, so 7 bytes become 4 cells.
            int iMaxLen = maxLen / 2;
            if (maxLen % 2 != 0) iMaxLen += 1;
            if (iMaxLen <= xlen)
            {
                result.Add(texts);
                return result;
            }

            #region 开始分割
            // Pages are the ceiling of iMaxLen / xlen. For example, 10 and 4 give 3 pages.
            int oCount = iMaxLen / xlen;
            if (iMaxLen % xlen != 0) oCount += 1;
            // Holds the read position of each text from one page to the next.
            int[] xlens = new int[texts.Count];
            for (int o = 0; o < oCount; o++)
            {
                List<string> os = new List<string>();
                for (int i = 0; i < texts.Count; i++)
                {
                    string s = texts[i];
                    int x = xlens[i];
                    if (x >= s.Length)
                    {
                        // A used-up text adds one space, so the texts keep the same positions on
                        // every page.
                        os.Add(" ");//表示句子已经用完了
                        continue;
                    }
                    // Each slice takes at least one character, then adds more while the byte count
                    // stays within xlen * 2.
                    string newStr = s[x++] + "";
                    for (; x < s.Length; )
                    {
                        string s1 = newStr + s[x];
                        int slen = System.Text.Encoding.Default.GetByteCount(s1);
                        if (slen > xlen * 2) break;
                        newStr += s[x++];
                    }
                    os.Add(newStr);
                    xlens[i] = x;

                }
                result.Add(os);

            }
            #endregion

            return result;
        }


        #region  方法

        /// <summary>
        /// Stays null until Open sets it.
        /// </summary>
        private Led1180NetSDK.Led1180Net model = null;
        private void TC_LED_ClearSP()
        {
            model.Clear();
        }
        #endregion
    }


    /// <summary>
    /// 颜色科技网络控制卡 参数配置对象
    /// </summary>
    [DataContract]
    public class Led1180NetParams : LedParams
    {

        private string _COMIP = "192.168.0.1";

        [DataMember]
        [OrderAttribute(100)]
        [Description("IP")]
        public string COMIP { get { return _COMIP; } set { _COMIP = value; } }



        private int _Width = 64;
        [OrderAttribute(101)]
        [Description("屏宽")]
        [DataMember]
        public int Width
        {
            get
            {
                return _Width;
            }
            set
            {
                _Width = value;
            }
        }

        private int _Height = 64;
        [DataMember]
        [Description("屏高")]
        [OrderAttribute(102)]
        public int Height { get { return _Height; } set { _Height = value; } }



    }

    /// <summary>
    /// 颜色科技网络控制卡 参数配置行对象
    /// </summary>
    [DataContract]
    public class Led1180NetRowParams : LedRowParams
    {
        /// <summary>
        /// AreaX and AreaY are passed unchanged to model.Show as the top-left corner of the row.
        /// </summary>
        private int _AreaX = 0;
        [DataMember]
        [Description("X")]
        [Order(0)]
        public int AreaX { get { return _AreaX; } set { _AreaX = value; } }

        private int _AreaY = 0;
        [DataMember]
        [Order(1)]
        [Description("Y")]
        public int AreaY { get { return _AreaY; } set { _AreaY = value; } }


        private int _AreaWidth = 64;
        [DataMember]
        [Description("行宽")]
        [Order(2)]
        public int AreaWidth { get { return _AreaWidth; } set { _AreaWidth = value; } }

        private int _FontSize = 12;
        [DataMember]
        [Order(3)]
        [Description("字体大小")]
        public int FontSize { get { return _FontSize; } set { _FontSize = value; } }


        /// <summary>
        /// Any value above zero turns on centering in Show.
        /// </summary>
        private int _AlignCenter = 0;
        [DataMember]
        [Order(4)]
        [Description("是否居中")]
        public int AlignCenter { get { return _AlignCenter; } set { _AlignCenter = value; } }

        /// <summary>
        /// Passed unchanged to model.Show with the effect.
        /// </summary>
        private int _Speed = 9;
        [Order(5)]
        [Description("滚动速度")]
        [DataMember]
        public int Speed { get { return _Speed; } set { _Speed = value; } }
    }


}
