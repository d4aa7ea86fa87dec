/*
 * Drives a two-colour LED sign that shows a free parking space count over a serial port. Open
 * shares one SerialPort and one AutoResetEvent per lowercased port name across instances through
 * static dictionaries, with a usage count so Close only closes the port once no other screen still
 * holds it. Show builds a 9-byte frame from the first row's number, the configured arrow and the
 * machine number, writes it, then waits up to one second for the receive handler to signal a
 * 3-byte reply. Show does nothing unless the port is open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using System.IO.Ports;
using System.Threading;
using System.Runtime.Serialization;

using LorlaDex.Entities.EnterOutManage.Screen;

namespace LorlaDex.Infrastructures.Plugins.Screen
{
    /// <summary>
    /// 1159B双基色LED剩余车位显示
    /// </summary>
    [OrderAttribute(3)]
    [Description("剩余车位1159B")]
    public class Led1159B : AbsLed
    {

        /// <summary>
        /// Keys are lowercased port names, so "COM1" and "com1" resolve to the same shared port.
        /// </summary>
        private static Dictionary<string, SerialPort> _SharedPort = new Dictionary<string, SerialPort>();
        // 共用串口的屏数，最后一块屏关闭时才关串口
        private static Dictionary<string, int> _SharedCount = new Dictionary<string, int>();
        // 打开串口的屏收到回应时置位，共用串口的屏等同一个
        private static Dictionary<string, AutoResetEvent> _SharedEvent = new Dictionary<string, AutoResetEvent>();

        /// <summary>
        /// Replaced by the already-open shared port in Open when another screen has opened the same
        /// port name.
        /// </summary>
        private SerialPort _SerialPort = new SerialPort();
        private AutoResetEvent _ResetEvent = new AutoResetEvent(false);


        public override void Open()
        {
            Led1159BParams ledParams = this.Params as Led1159BParams;

            // Reuse the existing port and event and bump the count rather than opening the same
            // port a second time.
            if (_SharedPort.ContainsKey(ledParams.COMIP.ToLower()))
            {
                _SerialPort = _SharedPort[ledParams.COMIP.ToLower()];
                _SharedCount[ledParams.COMIP.ToLower()]++;
                _ResetEvent = _SharedEvent[ledParams.COMIP.ToLower()];
                return;
            }


            _SerialPort.PortName = ledParams.COMIP;
            _SerialPort.BaudRate = 9600;
            // Only the instance that opens the port subscribes, so its handler sets the shared
            // event for every screen on that port.
            _SerialPort.DataReceived += new SerialDataReceivedEventHandler(serialPort_DataReceived);

            _SerialPort.Open();

            _SharedPort.Add(ledParams.COMIP.ToLower(), _SerialPort);
            _SharedCount[ledParams.COMIP.ToLower()] = 1;
            _SharedEvent[ledParams.COMIP.ToLower()] = _ResetEvent;
        }


        private void serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // The pause gives the reply time to arrive; with fewer than 3 bytes buffered the event
            // is not set and Show waits out its timeout.
            Thread.Sleep(20);
            if (_SerialPort.BytesToRead < 3) { return; }
            //查询到的结果字节 （版本号   1 字节，缺口 状态   2 字符）
            byte[] query = new byte[3];

            // The reply bytes are not inspected; any 3 bytes count as an acknowledgement.
            _SerialPort.Read(query, 0, 3);

            //发送成功，set
            _ResetEvent.Set();
        }

        public override void Close()
        {
            string port = (this.Params as Led1159BParams).COMIP.ToLower();
            // While other screens still share the port it stays open; a port missing from the
            // count falls through and is closed.
            if (_SharedCount.ContainsKey(port) && --_SharedCount[port] > 0)
            {
                return;
            }
            if (_SerialPort.IsOpen)
            {
                _SerialPort.Close();
            }
            _SharedPort.Remove(port);
        }

        /// <summary>
        /// 显示剩余车位
        /// </summary>
        /// <param name="rows"></param>
        public override void Show(List<string> rows,
                                            enumShowType showType, enumSpecifiedCondition condition)
        {
            Led1159BParams ledParams = this.Params as Led1159BParams;

            var rowParams = this.RowParams.
                FindAll(x => x.ShowType == showType && x.SpecifiedCardType == condition);

            int count = 0;
            // Only rows[0] is used: non-numeric text parses to 0, negatives are clamped to 0, and
            // an empty list throws on the index.
            int.TryParse(rows[0], out count);
            if (count < 0) count = 0;


            if (_SerialPort.IsOpen)
            {

                byte[] writeBuffer = new byte[9];

                int writeIndex = 0;

                int countHigh = 0;

                int countLow = 0;

                // Splits into hundreds and the rest, e.g. 257 gives countHigh 2 and countLow 57.
                if (count >= 100)
                {
                    countHigh = count / 100;
                    countLow = count - ((count / 100) * 100);
                }
                else
                {
                    countLow = count;
                }

                //箭头位置
                byte arrow = 0xAC;


                // Device arrow codes differ from the enum values; unmatched values fall back to
                // the Up code 0xAC.
                switch (ledParams.Direction)
                {
                    case enumArrowType.Up:
                        arrow = 0xAC;

                        break;
                    case enumArrowType.Right:
                        arrow = 0xAD;
                        break;
                    case enumArrowType.Left:
                        arrow = 0xAE;
                        break;
                    case enumArrowType.RightUp:
                        arrow = 0xAF;
                        break;
                    case enumArrowType.LeftUp:
                        arrow = 0xB0;

                        break;
                    case enumArrowType.Down:
                        arrow = 0xB4;
                        break;
                    case enumArrowType.LeftDown:
                        arrow = 0xB2;
                        break;
                    case enumArrowType.RightDown:
                        arrow = 0xB3;
                        break;
                    default:
                        arrow = 0xAC;
                        break;
                }

                // Frame: header, machine number, command, arrow, two no-flash bytes, high and low
                // count, checksum; Convert.ToByte throws if MacNO is outside 0 to 255.
                writeBuffer[writeIndex++] = 0xAA;
                writeBuffer[writeIndex++] = Convert.ToByte(ledParams.MacNO);
                writeBuffer[writeIndex++] = 0x02;
                writeBuffer[writeIndex++] = arrow;
                //不闪
                writeBuffer[writeIndex++] = 0x00;
                writeBuffer[writeIndex++] = 0x00;

                // Decimal digits are re-read as hex so each byte holds two BCD digits, e.g.
                // countLow 57 becomes "57" and then 0x57.
                writeBuffer[writeIndex++] = Convert.ToByte(Convert.ToInt64(countHigh.ToString(), 16));
                writeBuffer[writeIndex++] = Convert.ToByte(Convert.ToInt64(countLow.ToString(), 16));




                byte checkCode = 0;

                // XOR covers bytes 2 through 7 (command through low count), skipping the header
                // and machine number.
                for (int i = 2; i < writeBuffer.Length - 1; i++)
                {
                    checkCode = (byte)(checkCode ^ writeBuffer[i]);
                }

                writeBuffer[writeBuffer.Length - 1] = checkCode;

                _SerialPort.Write(writeBuffer, 0, writeBuffer.Length);

                _ResetEvent.Reset();

                //发送成功之后，等待回应数据

                _ResetEvent.WaitOne(1000);
            }
        }
    }

    /// <summary>
    /// Serialized screen settings; the Order attributes set their display order and defaults are
    /// COM1 and machine number 1.
    /// </summary>
    [DataContract]
    public class Led1159BParams : LedParams
    {

        private string _COMIP = "COM1";
        [DataMember]
        [Order(100)]
        [Description("串口")]
        public string COMIP
        {
            get { return _COMIP; }
            set { _COMIP = value; }
        }

        private int _MacNO = 1;
        [Description("机号")]
        [DataMember]
        [Order(101)]
        public int MacNO
        {
            get { return _MacNO; }
            set { _MacNO = value; }
        }


        private string _Remark = "只支持显示剩余车位";
        [Order(102)]
        [Description("说明")]
        [DataMember]
        public string Remark
        {
            get { return _Remark; }
            set { _Remark = value; }
        }


        private enumArrowType _Direction;

        [Order(103)]
        [Description("箭头方向")]
        [DataMember]
        public enumArrowType Direction
        {
            get { return _Direction; }
            set { _Direction = value; }
        }

    }

    /// <summary>
    /// 箭头方向
    /// </summary>
    public enum enumArrowType
    {
        /// <summary>
        /// These numeric values are not the device arrow codes; Show translates each one.
        /// </summary>
        [Description("上")]
        Up = 0,

        [Description("下")]
        Down = 1,

        [Description("左")]
        Left = 2,

        [Description("右")]
        Right = 3,

        [Description("左上")]
        LeftUp = 4,

        [Description("左下")]
        LeftDown = 5,

        [Description("右上")]
        RightUp = 6,


        [Description("右下")]
        RightDown = 7
    }

    [DataContract]
    public class Led1159BRowParams : LedRowParams
    {

    }
}
