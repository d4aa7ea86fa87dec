/*
 * Drives an LED screen through the BX_SDK wrapper, configured by Led5E2Params and per-row
 * Led5E2RowParams. The SDK is set up once per process, and GPRS servers are shared between
 * instances through static state. Initialize must run before Open, and Open before Show. Close
 * deletes the screen and stops the GPRS server once no open screen uses it. Show either draws all
 * rows into one bitmap file that the screen program reads, or rebuilds one text area per row; it
 * then sends the lists of area numbers to light and to darken.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Text;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.EnterOutManage.Screen;

namespace LorlaDex.Infrastructures.Plugins.Screen
{
    /// <summary>
    /// 仰邦系列
    /// </summary>
    [Description("仰邦系列")]
    [Order(1)]
    public class Led5E2 : AbsLed
    {
        /// <summary>
        /// 箭头
        /// </summary>
        public static string[] Arrows = new[] { "↖", "↑", "↗", "←", "↙", "↓", "↘", "→" };
        /// <summary>
        /// 颜色 - 红
        /// </summary>
        public static readonly int COLOR_RED = 255;
        /// <summary>
        /// 颜色 - 绿
        /// </summary>
        public static readonly int COLOR_GREEN = 65535;
        /// <summary>
        /// 颜色 - 黄
        /// </summary>
        public static readonly int COLOR_YELLOW = 65280;
        

        /// <summary>
        /// Static, so it is shared by every instance: only the first Initialize in the process
        /// configures the SDK. BX_SDK.UseDynamic is set from that instance's ControlType alone.
        /// </summary>
        private static bool _HasInit = false;

        /// <summary>
        /// Rows from the previous Show, compared with the next call to skip repeats and to decide
        /// which text areas to light or darken.
        /// </summary>
        private List<string> _lastRows = new List<string>();
        /// <summary>
        /// Holds one entry per GPRS screen opened, so the same IP can appear more than once and the
        /// list works as a reference count for the shared server.
        /// </summary>
        private static List<string> _serverIP = new List<string>();
        private bool _initOK = false;
        #region IDevice 成员

        public override void Initialize()
        {
            if (!_HasInit)
            {
                //参数转为业务参数
                var param = (Led5E2Params)Params;
                // Controller models for which BX_SDK runs in dynamic mode; in text mode this also
                // keeps blank rows and allows space-padded centring.
                var controlTypes = new[]
                                   {
                                       enumControlType.Controller_BX_5E1,
                                       enumControlType.Controller_BX_5E2,
                                       enumControlType.Controller_BX_5E3,
                                       enumControlType.Controller_BX_5Q0P,
                                       enumControlType.Controller_BX_5Q1P,
                                       enumControlType.Controller_BX_5Q2P,
                                       enumControlType.Controller_BX_6Q1,
                                       enumControlType.Controller_BX_6Q2,
                                       enumControlType.Controller_BX_6Q2L
                                   };
                BX_SDK.UseDynamic = controlTypes.Contains(param.ControlType);
                BX_SDK.Initialize();
                _HasInit = true;
            }
        }

        /// <summary>
        /// 底层释放
        /// </summary>
        public override void Uninitialize()
        {
            if (_HasInit)
            {
                BX_SDK.Uninitialize();
                _HasInit = false;
            }
        }

        /// <summary>
        /// 打开
        /// </summary>
        public override void Open()
        {
            //参数转为业务参数
            var param = (Led5E2Params)Params;
            //创建
            string socketIP = "";
            int socketPort = 0;
            string ServerIP = "";
            int ServerPort = 0;
            string gprsIP = "";
            int gprsPort = 0;
            // Only the address pair matching the transport type is filled; the other pairs reach
            // AddScreen as empty strings and 0.
            if (param.TransportType == enumTransportType.SEND_MODE_NETWORK)
            {
                socketIP = param.COMIP;
                socketPort = param.Port;
            }
            else if (param.TransportType == enumTransportType.SEND_MODE_SERVER_2G || param.TransportType == enumTransportType.SEND_MODE_SERVER_3G)
            {
                ServerIP = param.COMIP;
                ServerPort = param.Port;
            }
            else if (param.TransportType == enumTransportType.SEND_MODE_GPRS)
            {
                gprsIP = param.COMIP;
                gprsPort = param.Port;
                // The server is started only for the first screen on this IP, but the IP is added
                // every time so Close can count the remaining users.
                if (!_serverIP.Contains(gprsIP))
                {
                    BX_SDK.StartServer((int)enumTransportType.SEND_MODE_GPRS, gprsIP, gprsPort);
                }
                _serverIP.Add(gprsIP);
            }
            BX_SDK.AddScreen(
                (int) param.ControlType, param.ScreenNo, (int) param.TransportType, param.Width, param.Height,
                (int) param.BaseColor, (int) param.PixelMode, param.COMIP, socketIP, socketPort, (int) param.DataDA,
                (int) param.DataOE, param.Barcode, param.NetworkID, ServerIP, ServerPort, param.UserName,
                param.Password, gprsIP, gprsPort, param.GPRS_NO);

            // With SendMode 1 the screen gets one full-size area that reads Add_{COMIP}.bmp from
            // the base directory, using row 0's font and effect settings. RowParams must therefore
            // hold at least one row.
            if (param.SendMode == 1)
            {
                BX_SDK.AddScreenProgram(param.ScreenNo);
                BX_SDK.AddScreenProgramBmpTextArea(param.ScreenNo,0, 0, 0, param.Width, param.Height);
                string path = Path.Combine(GetBaseDir(), string.Format("Add_{0}.bmp", param.COMIP));
                var row = (Led5E2RowParams) RowParams[0];
                BX_SDK.AddScreenProgramAreaBmpTextFile(param.ScreenNo, 0, path, 1, 0, row.FontName, row.FontSize, 0, row.FontColor, row.Stunt, row.RunSpeed, row.ShowTime);
            }

            // Sent after the screen, and in bitmap mode its program, have been added.
            BX_SDK.UpdateParams(param.ScreenNo);
        }

        /// <summary>
        /// 显示
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="showType">显示类型：1、入口提示；2、出口提示；3、入口车满；4、出口车满；默认是1</param>
        /// <param name="condition">指定卡类型：1、普通车（临时卡用户）；2、包时车；3、特殊车辆；4、免费车（本地预制免费卡）；5、黑名单车辆（入口）',6、收费免进 ， 默认是1（普通车）</param>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        public override void Show(List<string> rows, enumShowType showType, enumSpecifiedCondition condition)
        {
            //参数转为业务参数
            var param = (Led5E2Params)Params;
            // Row settings are picked by position: the n-th matching entry styles the n-th text
            // row. Extra rows or extra settings are ignored by both branches below.
            var rowParams =
                RowParams.FindAll(
                    x => x.ShowType == showType && x.SpecifiedCardType == condition
                    );

            //当停车与出场都是同一个屏时，需判断是否是同一辆车，如果一样就不显示，防止闪动
            if (rows.Count == this._lastRows.Count)
            {
                // Identical row text, compared after trimming, means nothing is sent and _lastRows
                // is kept, which avoids a visible flicker.
                bool isOld = true;
                for (int i = 0; i < rows.Count; i++)
                {
                    if (rows[i].Trim() != _lastRows[i].Trim())
                    {
                        isOld = false; 
                    }
                }
                if (isOld) return;
            }

            // Area numbers passed to SendAreaInfoCommand at the end of Show.
            var lightArea = new List<int>(); //点亮区域编号
            var darkArea = new List<int>(); //熄灭区域编号
            if (param.SendMode == 1)
            {
                //图文混合
                //保存图片
                //删除原有图片
                string path = Path.Combine(GetBaseDir(), string.Format("Add_{0}.bmp", param.COMIP));
                // The old bitmap is removed before a new one is written under the same name that
                // Open registered.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }

                int width = param.Width;
                int height = param.Height;

                // The bitmap has the screen's pixel size, and each non-blank row is drawn at its
                // own area coordinates.
                using (var img = new Bitmap(width, height))
                {
                    //第一步  边框和背景
                    var g = Graphics.FromImage(img);
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    //第二步  内容
                    try
                    {
                        for (int index = 0; index < rows.Count && index < rowParams.Count; index++)
                        {
                            string text = rows[index];
                            if (!string.IsNullOrWhiteSpace(text))
                            {
                                var ledRow = (Led5E2RowParams) rowParams[index];
                                var font = new Font(ledRow.FontName, ledRow.FontSize);
                                Color color = Color.Red;
                                if (ledRow.FontColor == COLOR_GREEN)
                                {
                                    color = Color.FromArgb(255, 0, 255, 0);
                                }
                                else if (ledRow.FontColor == COLOR_YELLOW)
                                {
                                    color = Color.Yellow;
                                }
                                var brush = new SolidBrush(color);

                                // Alignment 1 centres the text horizontally inside the row's
                                // rectangle; any other value draws from the rectangle's top-left
                                // point without wrapping.
                                if (ledRow.Alignment == 1)
                                {
                                    var alignment = new StringFormat();
                                    alignment.Alignment = StringAlignment.Center;
                                    g.DrawString(text, font, brush,
                                                 new RectangleF(new PointF(ledRow.AreaX, ledRow.AreaY),
                                                                new SizeF(ledRow.AreaWidth, ledRow.AreaHeight)),
                                                 alignment);
                                }
                                else
                                {
                                    g.DrawString(text, font, brush,
                                                 new PointF(ledRow.AreaX, ledRow.AreaY));
                                }
                            }
                        }
                        //第三步  布置区域位置  显示图片
                        img.Save(path, System.Drawing.Imaging.ImageFormat.Bmp);
                        g.Dispose();
                        img.Dispose();
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                        throw;
                    }
                }
                // The whole picture is one area, so only area 0 is lit and nothing is darkened.
                lightArea.Add(0);
            }
            else
            {
                //文本
                BX_SDK.DeleteScreenProgram(param.ScreenNo);
                // The program is rebuilt from scratch on every Show, so each call re-adds every
                // row it keeps.
                BX_SDK.AddScreenProgram(param.ScreenNo);
                int area = 0;
                for (int ii = 0; ii < rows.Count && ii < rowParams.Count; ii++)
                {
                    var ledRow = (Led5E2RowParams) rowParams[ii];
                    string text = rows[ii];
                    // Without dynamic mode a blank row gets no area and does not advance the area
                    // counter, so later rows shift down to lower area numbers.
                    if (string.IsNullOrWhiteSpace(text) && !BX_SDK.UseDynamic)
                    {
                        continue;
                    }
                    // For font names starting with "@", the text is passed through ToDBC before it
                    // is measured and sent.
                    if (ledRow.FontName.StartsWith("@"))
                    {
                        text = ToDBC(text);
                    }
                    // Points to pixels at 96 DPI: FontSize 12 gives 12*96/72 = 16.
                    float fontsize = ledRow.FontSize*96/72;
                    int stunt = ledRow.Stunt;
                    int textLength = Encoding.Default.GetByteCount(text);
                    // Each half font width is taken as one byte of text. With AreaWidth 64 and
                    // fontsize 16, the limit is 64/8 = 8 bytes, so a 10-byte text is switched to
                    // stunt 4. A character that takes two bytes under Encoding.Default counts
                    // twice.
                    if (!Arrows.Contains(text) && textLength > ledRow.AreaWidth/(fontsize/ 2))
                    {
                        stunt = 4;
                    }
                    string txt = text;
                    if (BX_SDK.UseDynamic && ledRow.Alignment == 1)
                    {
                        // Centring by padding with leading spaces: with max 8 and textLength 4
                        // (less than 7), (8-4)/2 = 2 spaces are added in front. Texts of 7 or more
                        // bytes are sent unpadded.
                        int max = (int) ((ledRow.AreaWidth/(fontsize/ 2)));
                        if (textLength < max - 1)
                        {
                            txt = new string(' ', (max - textLength)/2) + text;
                        }
                    }
                    BX_SDK.AddScreenProgramBmpTextArea(param.ScreenNo, area,
                        ledRow.AreaX, ledRow.AreaY, ledRow.AreaWidth,
                        ledRow.AreaHeight);
                    BX_SDK.AddScreenProgramAreaBmpTextText(param.ScreenNo,
                        area, txt, 1,
                        ledRow.Alignment, ledRow.FontName, ledRow.FontSize,
                        0,
                        ledRow.FontColor, stunt,
                        ledRow.RunSpeed, ledRow.ShowTime);
                    // Rows beyond the previous row count are always lit. A row that was blank
                    // before and has text now is also lit.
                    if (ii >= this._lastRows.Count)
                    {
                        lightArea.Add(area);
                    }
                    else
                    {
                        if (ii < rows.Count && !string.IsNullOrWhiteSpace(text) &&
                           string.IsNullOrWhiteSpace(_lastRows[ii]))
                        {
                            lightArea.Add(area);
                        }
                        else
                        {
                            // Unchanged non-blank text is neither lit nor darkened, but it still
                            // uses up its area number. For example, previous ["A","B"] and new
                            // ["A",""] leave area 0 alone and darken area 1.
                            if (text.Trim() == _lastRows[ii].Trim() && !string.IsNullOrWhiteSpace(text))
                            {
                                area++;
                                continue;
                            }
                            // A row that is blank now and was blank before is darkened again. A
                            // row that has become blank is darkened; any other change is lit.
                            if (text.Trim() == _lastRows[ii].Trim() && string.IsNullOrWhiteSpace(text))
                            {
                                darkArea.Add(area);
                            }
                            else if (string.IsNullOrWhiteSpace(text) && !string.IsNullOrWhiteSpace(_lastRows[ii]))
                            {
                                darkArea.Add(area);
                            }
                            else
                            {
                                lightArea.Add(area);
                            }
                        }
                    }

                    area++;
                }
                // Rows that existed last time but are gone now are darkened by their row index.
                for (int ii = rows.Count; ii < _lastRows.Count; ii++)
                {
                    darkArea.Add(ii);
                }
            }
            // A non-zero result throws, and _lastRows then keeps the old rows, so the next Show
            // with the same text is not skipped.
            if (BX_SDK.SendAreaInfoCommand(param.ScreenNo, lightArea, darkArea) != 0)
            {
                throw new Exception("SendAreaInfoCommand出错");
            }
            // The list is stored as passed in, not copied.
            _lastRows = rows;
        }

        /// <summary>
        /// 关闭
        /// </summary>
        public override void Close()
        {
            //参数转为业务参数
            var param = (Led5E2Params)Params;

            //删除
            BX_SDK.DeleteScreen(param.ScreenNo);
            //最后一块用这台服务的屏关闭时才停服务
            if (param.TransportType == enumTransportType.SEND_MODE_GPRS && _serverIP.Remove(param.COMIP) && _serverIP.Count == 0)
            {
                // Reached only when this screen's IP was in the list and removing it left the list
                // empty, so the shared GPRS server stops with its last screen.
                BX_SDK.StopServer((int)enumTransportType.SEND_MODE_GPRS);
            }
        }

        #endregion
    }
}
