/*
 * Drives one LED screen controller through the BX_SDK wrapper, and defines the serializable
 * settings that tell it where the screen is and how big it is. Initialize sets up the SDK once per
 * process through a static flag, and Open registers the screen with the SDK using the network
 * address or an empty one. Show takes a list of text rows plus row layouts filtered by show type
 * and condition. It either renders them into one bitmap and uploads it, or sends each row as its
 * own text area. The last rows shown are kept per instance, so repeating identical content sends
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization;
using System.Security;
using LorlaDex.Entities.EnterOutManage.Screen;

namespace LorlaDex.Infrastructures.Plugins.Screen
{
    [Description("仰邦6E1XP系列")]
    [Order(11)]
    public class LedBX6E1XP : AbsLed
    {
        /// <summary>
        /// The three colour constants are compared against a row's FontColor in bitmap mode; any
        /// other value is drawn red.
        /// </summary>
        public static string[] Arrows = new string[] { "↖", "↑", "↗", "←", "↙", "↓", "↘", "→" };
        public static readonly int COLOR_RED = 255;
        public static readonly int COLOR_GREEN = 65535;
        public static readonly int COLOR_YELLOW = 65280;
        /// <summary>
        /// Static, so the SDK is set up once for all LedBX6E1XP instances rather than once per
        /// screen.
        /// </summary>
        private static bool _HasInit = false;
        private static List<string> _serverIP = new List<string>();
        private List<string> _lastRows = new List<string>();
        public override void Initialize()
        {
            if (!_HasInit)
            {
                // With UseDynamic false, text mode skips blank rows and never applies the
                // space-padding centring in Show.
                BX_SDK.UseDynamic = false;
                BX_SDK.Initialize();
                _HasInit = true;

            }
        }

        public override void Uninitialize()
        {
            if (_HasInit)
            {
                BX_SDK.Uninitialize();
                _HasInit = false;
            }
        }

        /// <summary>
        /// Only network transport fills in an IP, port and type; any other transport passes an
        /// empty IP, port 0 and type 0, with COMIP still given as the address.
        /// </summary>
        public override void Open()
        {

            var p = (LedBX6E1XPParams)Params;

            string socketIP = "";
            int socketPort = 0;
            int type = 0;
            if (p.TransportType == enumTransportType.SEND_MODE_NETWORK)
            {
                socketIP = p.COMIP;
                socketPort = p.Port;
                type = (int)enumTransportType.SEND_MODE_NETWORK;
            }
            BX_DUALS_SDK.Ping_data ping_Data = new BX_DUALS_SDK.Ping_data();
            BX_SDK.AddScreen(type, p.COMIP, socketIP, socketPort, ref ping_Data);
        }

        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        public override void Show(List<string> rows, enumShowType showType, enumSpecifiedCondition condition)
        {
            string socketIP = "";
            int socketPort = 0;
            int type = 0;
            var p = (LedBX6E1XPParams)Params;
            // Only layouts matching both showType and condition are used, and they pair with rows
            // by index, so extra rows or extra layouts are ignored.
            List<LedRowParams> rowParams = RowParams.FindAll(x => x.ShowType == showType && x.SpecifiedCardType == condition);
            if (p.TransportType == enumTransportType.SEND_MODE_NETWORK)
            {
                socketIP = p.COMIP;
                socketPort = p.Port;
                type = (int)enumTransportType.SEND_MODE_NETWORK;
            }
            bool unchanged = true;
            // Rows are compared after trimming, so a change in surrounding spaces alone counts as
            // unchanged and nothing is resent; a different row count always resends.
            if (rows.Count == _lastRows.Count)
            {
                unchanged = true;
                for (int i = 0; i < rows.Count; i++)
                {
                    if (rows[i].Trim() != _lastRows[i].Trim())
                    {
                        unchanged = false;
                    }
                }
                if (unchanged)
                {
                    return;
                }
            }

            var Ids_notNull = new List<int>();
            var Ids_Null = new List<int>();
            // SendMode 1 draws every row into one image and uploads it as a single picture
            // program; any other value sends each row as a text area.
            if (p.SendMode == 1)
            {
                // The file is named per controller address, so screens with different IPs do not
                // overwrite each other's image.
                var tmpPath = Path.Combine(GetBaseDir(), string.Format("Add_{0}.bmp", p.COMIP));
                if (File.Exists(tmpPath))
                {
                    File.Delete(tmpPath);
                }
                var w = p.Width;
                var h = p.Height;
                using (Bitmap bmp = new Bitmap(w, h))
                {
                    var g = Graphics.FromImage(bmp);
                    g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                    try
                    {
                        for (int i = 0; i < rows.Count && i < rowParams.Count; i++)
                        {
                            var row = rows[i];
                            if (!string.IsNullOrWhiteSpace(row))
                            {
                                var rowP = (LedBX6E1XPRowParams)rowParams[i];
                                var font = new Font(rowP.FontName, rowP.FontSize);
                                var color = Color.Red;
                                if (rowP.FontColor == COLOR_GREEN)
                                    color = Color.FromArgb(255, 0, 255, 0);
                                else if (rowP.FontColor == COLOR_YELLOW)
                                    color = Color.Yellow;
                                var brush = new SolidBrush(color);
                                // Alignment 1 centres the text horizontally inside the row's area
                                // rectangle; any other value draws from the area's top-left point
                                // without clipping.
                                if (rowP.Alignment == 1)
                                {
                                    var stringFormat = new StringFormat();
                                    stringFormat.Alignment = StringAlignment.Center;
                                    g.DrawString(row, font, brush,
                                        new RectangleF(new PointF(rowP.AreaX, rowP.AreaY), new SizeF(rowP.AreaWidth, rowP.AreaHeight)), stringFormat);
                                }
                                else
                                    g.DrawString(row, font, brush, new PointF(rowP.AreaX, rowP.AreaY));
                            }
                        }
                        bmp.Save(tmpPath, System.Drawing.Imaging.ImageFormat.Bmp);
                        g.Dispose();
                        bmp.Dispose();
                        int programNum = 0;
                        // The whole picture is placed at 0,0 with the full screen size and takes
                        // its speed, show time and colour from the first matching layout.
                        LedBX6E1XPRowParams row0 = (LedBX6E1XPRowParams)rowParams[0];
                        int x = 0;
                        int y = 0;
                        if (BX_SDK.AddScreenProgramAreaPic(programNum, p.COMIP, socketIP, socketPort, type, tmpPath, row0.FontSize, 0, row0.FontColor, row0.RunSpeed, row0.ShowTime, x, y, w, h) != 0)
                        {
                            throw new Exception("AddScreenProgramAreaPic出错");
                        }

                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                        throw;
                    }
                }
                Ids_notNull.Add(0);
            }
            else
            {
                // j numbers the text programs sent; it only advances for rows that reach the SDK,
                // so skipped rows leave no gap in the numbering.
                int j = 0;

                for (int i = 0; i < rows.Count && i < rowParams.Count; i++)
                {
                    var row = (LedBX6E1XPRowParams)rowParams[i];
                    var line = rows[i];

                    if (string.IsNullOrWhiteSpace(line) && !BX_SDK.UseDynamic)
                        continue;
                    // Font names starting with "@" get their text passed through ToDBC before the
                    // byte count and sending.
                    if (row.FontName.StartsWith("@"))
                    {
                        line = ToDBC(line);
                    }

                    // Converts points to pixels at 96 DPI, e.g. FontSize 12 gives 16.
                    float unitFontSize = row.FontSize * 96 / 72;

                    var byteLength = System.Text.Encoding.Default.GetByteCount(line);
                    var shownLine = line;
                    if (BX_SDK.UseDynamic && row.Alignment == 1)
                    {
                        // Treats one byte of text as half a font-pixel width. For example,
                        // AreaWidth 128 at 16 px gives maxLength 16, and a 6-byte line gets (16 -
                        // 6) / 2 = 5 leading spaces.
                        int maxLength = (int)(row.AreaWidth / (unitFontSize / 2));
                        if (byteLength < maxLength - 1)
                        {
                            shownLine = new string(' ', (maxLength - byteLength) / 2) + line;
                        }
                    }
                    try
                    {
                        // Rows whose area starts beyond the screen width or height are skipped
                        // without sending or advancing j.
                        if (row.AreaY > p.Height || row.AreaX > p.Width)
                            continue;
                        BX_SDK.AddScreenProgram(j, row.AreaX, row.AreaY, row.AreaWidth, row.AreaHeight);
                        // A nonzero return from the SDK is treated as failure and stops the
                        // remaining rows from being sent.
                        if (BX_SDK.AddScreenProgramAreaText(j, p.COMIP, socketIP, socketPort, type, shownLine, row.FontName, row.FontSize, 0, row.FontColor, row.RunSpeed, row.ShowTime, row.AreaX, row.AreaY, row.AreaWidth, row.AreaHeight) != 0)
                        {
                            throw new Exception("AddScreenProgramAreaText出错");
                        }

                    }
                    catch (Exception)
                    {
                        throw;
                    }
                    // Sorts each sent program number into a group by comparing the row with the
                    // previous row at the same index. New or changed text goes to Ids_notNull and
                    // newly blanked rows go to Ids_Null.
                    if (i >= _lastRows.Count)
                    {
                        Ids_notNull.Add(j);
                    }
                    else if ((!string.IsNullOrWhiteSpace(line) && string.IsNullOrWhiteSpace(_lastRows[i])))
                    {
                        Ids_notNull.Add(j);
                    }
                    else if (line.Trim() == _lastRows[i].Trim() && !string.IsNullOrWhiteSpace(line))
                    {

                        // Unchanged non-blank text is counted in j but put in neither list.
                        j++;
                        continue;
                    }
                    else if (line.Trim() == _lastRows[i].Trim() && string.IsNullOrWhiteSpace(line))
                    {
                        Ids_Null.Add(j);
                    }
                    else if (string.IsNullOrWhiteSpace(line) && !string.IsNullOrWhiteSpace(_lastRows[i]))
                    {
                        Ids_Null.Add(j);
                    }
                    else
                    {
                        Ids_notNull.Add(j);
                    }
                    j++;
                }
                // Indices beyond the new row count that existed in the previous call are recorded
                // as now empty.
                for (int i = rows.Count; i < _lastRows.Count; i++)
                {
                    Ids_Null.Add(i);
                }

            }

            // Stores the caller's list reference, not a copy, so later changes the caller makes to
            // that list affect the next unchanged check.
            _lastRows = rows;
        }

        public override void Close()
        {
        }
    }

    /// <summary>
    /// Serializable connection and size settings; Show casts Params to this type, and the defaults
    /// describe a network controller at port 5005 with a 128x64 screen.
    /// </summary>
    [DataContract]
    public class LedBX6E1XPParams : LedParams
    {
        private enumControlType _ControlType = enumControlType.Controller_BX_6E1XP;

        private enumTransportType _TransportType = enumTransportType.SEND_MODE_NETWORK;

        private string _COMIP = "192.168.0.1";

        private int _Port = 5005;

        /// <summary>
        /// Width and Height set the bitmap size in SendMode 1 and the limits used to skip
        /// out-of-screen rows in text mode.
        /// </summary>
        private int _Width = 128;

        private int _Height = 64;

        [DataMember]
        [Order(100)]
        [Description("型号")]
        public enumControlType ControlType
        {
            get { return _ControlType; }
            set { _ControlType = value; }
        }

        [Description("通讯模式")]
        [Order(101)]
        [DataMember]
        public enumTransportType TransportType
        {
            get { return _TransportType; }
            set { _TransportType = value; }
        }

        [DataMember]
        [Order(102)]
        [Description("IP")]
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

        [Description("屏宽")]
        [DataMember]
        [Order(105)]
        public int Width
        {
            get { return _Width; }
            set { _Width = value; }
        }

        [Description("屏高")]
        [Order(106)]
        [DataMember]
        public int Height
        {
            get { return _Height; }
            set { _Height = value; }
        }
    }
}
