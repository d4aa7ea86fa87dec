/*
 * Drives a serial-attached display by sending a three-digit number, taken from the first row text,
 * as a fixed-length byte frame. Instances that name the same port share one SerialPort through
 * static dictionaries keyed by the lowercased port name. A reference count makes the first Open
 * open the port and lets only the last Close close it. Show writes nothing unless the port is
 * open.
 */
using LorlaDex.Entities.EnterOutManage.Screen;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Runtime.Serialization;

namespace LorlaDex.Infrastructures.Plugins.Screen
{
    [DescriptionAttribute("DED533显示屏")]
    [Order(9)]
    public class LedDED533 : AbsLed
    {
        private SerialPort _SerialPort = new SerialPort();
        /// <summary>
        /// Lowercased keys make "COM7" and "com7" share one port and one count.
        /// </summary>
        private static Dictionary<string, SerialPort> _SharedPort = new Dictionary<string, SerialPort>();
        // 共用串口的屏数，最后一块屏关闭时才关串口
        private static Dictionary<string, int> _SharedCount = new Dictionary<string, int>();

        public LedDED533() { }

        public override void Open()
        {
            LedDED533Params param = this.Params as LedDED533Params;
            if (_SharedPort.ContainsKey(param.COMIP.ToLower()))
            {
                // The instance's own new SerialPort is replaced by the shared one, so Close later
                // acts on the shared port.
                _SerialPort = _SharedPort[param.COMIP.ToLower()];
                _SharedCount[param.COMIP.ToLower()]++;
            }
            else
            {
                _SerialPort.PortName = param.COMIP;
                _SerialPort.BaudRate = 9600;
                _SerialPort.Open();
                _SharedPort.Add(param.COMIP.ToLower(), _SerialPort);
                _SharedCount[param.COMIP.ToLower()] = 1;
            }
        }

        public override void Close()
        {
            string port = (this.Params as LedDED533Params).COMIP.ToLower();
            // The count is decremented first, and the method returns while other screens still
            // hold the port.
            if (_SharedCount.ContainsKey(port) && --_SharedCount[port] > 0)
                return;
            if (_SerialPort.IsOpen)
                _SerialPort.Close();
            _SharedPort.Remove(port);
        }

        public override void Show(List<string> rows, enumShowType showType, enumSpecifiedCondition condition)
        {
            LedDED533Params param = this.Params as LedDED533Params;
            List<LedRowParams> rowParams = this.RowParams.FindAll(x => x.ShowType == showType && x.SpecifiedCardType == condition);
            int number = 0;
            // Unparsable text leaves 0, and negative values are clamped to 0.
            int.TryParse(rows[0], out number);
            if (number < 0) number = 0;

            if (_SerialPort.IsOpen)
            {
                // The number is padded to at least three digits, then only the last three are
                // kept: 7 gives "007", and 1234 gives "234".
                string rowData = number.ToString().PadLeft(3, '0');
                rowData = rowData.Substring(rowData.Length - 3, 3);
                byte[] data = new byte[] { 
                    0x00,
                    0x31,  // 控制器地址
                    0x31,
                    0x31,
                    0x32,
                    0x33,
                    0x31,
                    0x31,
                    0x31,
                    0x31,
                    0x31,

                    0x30,  // 数据字节
                    0x30,  // 数据字节
                    0x30,  // 数据字节
                    0x0D   // 数据结束   <CR>
                };
                // MacNO is read as hexadecimal, so "31" becomes 0x31; non-hex text throws
                // FormatException.
                data[1] = Convert.ToByte(param.MacNO, 16);
                // Convert.ToByte(char) yields the character code, so '0' becomes 0x30.
                data[11] = Convert.ToByte(rowData[0]);
                data[12] = Convert.ToByte(rowData[1]);
                data[13] = Convert.ToByte(rowData[2]);

                _SerialPort.Write(data, 0, data.Length);
                System.Threading.Thread.Sleep(30);
            }
        }

    }

    public class LedDED533Params : LedParams
    {
        private string _COMIP = "COM7";
        [OrderAttribute(100)]
        [DescriptionAttribute("串口"), DataMemberAttribute]
        public string COMIP { get { return _COMIP; } set { _COMIP = value; } }

        private string _MacNO = "31";
        [OrderAttribute(101)]
        [DescriptionAttribute("地址"), DataMemberAttribute]
        public string MacNO { get { return _MacNO; } set { _MacNO = value; } }
    }

    public class LedDED533RowParams : LedRowParams
    {

    }
}
