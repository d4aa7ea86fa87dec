// 替身：车道的 LED 屏（现场设备）。mono StandIns.exe led [IP] [串口 …]
// 在 IP（默认 LedIP）的 UDP 9090 端口收颜色科技网络控制卡（Led1180Net）的报文；每个串口名用 socat 建一对 pty：
// 串口名这一端给盒子的屏（屏参数的 COMIP；Mono 下盒子要预加载 libptyserial.so 才能把 pty 当串口打开），"串口名.led" 这一端由替身读，收 DED533 与 1159B 的报文（1159B 回 3 字节：版本、状态）。
// 逐条打印每块屏会显示的内容与报文；quit 退出。用 DLL 的屏（中泰、仰邦、XP110）由 stubs/native 的替身把调用记入 LORLADEX_LED_LOG。
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StandIns
{
    public static class LedRole
    {
        public const int UdpPort = 9090;

        private static readonly Dictionary<byte, string> Arrows = new Dictionary<byte, string>
        {
            { 0xAC, "上" }, { 0xAD, "右" }, { 0xAE, "左" }, { 0xAF, "右上" }, { 0xB0, "左上" }, { 0xB2, "左下" }, { 0xB3, "右下" }, { 0xB4, "下" }
        };

        public static void Run(string[] args)
        {
            string ip = args.Length > 1 ? args[1] : ConfigurationManager.AppSettings["LedIP"];
            UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Parse(ip), UdpPort));
            new Thread(() => ReceiveUdp(udp)) { IsBackground = true }.Start();
            List<Process> socats = new List<Process>();
            foreach (string port in args.Skip(2))
            {
                socats.Add(Process.Start(new ProcessStartInfo("socat", string.Format("pty,raw,echo=0,link={0} pty,raw,echo=0,link={0}.led", port)) { UseShellExecute = false }));
                for (int i = 0; i < 50 && !File.Exists(port + ".led"); i++) Thread.Sleep(100);
                FileStream serial = new FileStream(port + ".led", FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
                new Thread(() => ReceiveSerial(serial)) { IsBackground = true }.Start();
            }
            Console.WriteLine("LED 屏已启动：UDP {0}:{1}，串口 {2}", ip, UdpPort, string.Join(" ", args.Skip(2)));
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
            }
            socats.ForEach(p => p.Kill());
        }

        /// <summary> 颜色科技网络控制卡：16 字节的清屏，或 64 字节模板 + 1 字节长度 + GB2312 文字 </summary>
        private static void ReceiveUdp(UdpClient udp)
        {
            while (true)
            {
                IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                byte[] d = udp.Receive(ref from);
                if (d.Length == 16 && d[0] == 0xAA && d[8] == 0xC1)
                {
                    Print("1180Net 清屏", d);
                }
                else if (d.Length > 65 && d[0] == 0xAA && d[1] == 0x55)
                {
                    string text = Encoding.GetEncoding("gb2312").GetString(d, 65, Math.Min(d[64], d.Length - 65));
                    Print(string.Format("1180Net 行{0} x={1} y={2} 宽={3} 高={4} 特效={5} 速度={6} 长度{7}：{8}",
                        d[14], d[30], d[32], d[34], d[36], d[40], d[41], d[4] == d.Length - 6 ? "对" : "错", text), d);
                }
                else
                {
                    Print("1180Net 不认识的报文", d);
                }
            }
        }

        /// <summary> 串口屏：1159B 为 AA 开头的 9 字节（数字为 BCD，末字节为第 2–7 字节的异或），DED533 为 00 开头、0D 结尾的 15 字节（数字为 ASCII） </summary>
        private static void ReceiveSerial(FileStream serial)
        {
            while (true)
            {
                int read = serial.ReadByte();
                if (read < 0)
                {
                    Thread.Sleep(100);
                    continue;
                }
                byte first = (byte)read;
                if (first == 0xAA)
                {
                    byte[] d = Read(serial, first, 9);
                    byte check = 0;
                    for (int i = 2; i < 8; i++) check ^= d[i];
                    string arrow;
                    Arrows.TryGetValue(d[3], out arrow);
                    Print(string.Format("1159B 机号{0} 箭头{1} 剩余车位 {2:X2}{3:X2} 校验{4}", d[1], arrow ?? d[3].ToString("X2"), d[6], d[7], check == d[8] ? "对" : "错"), d);
                    serial.Write(new byte[] { 0x01, 0x00, 0x00 }, 0, 3);
                    serial.Flush();
                }
                else if (first == 0x00)
                {
                    byte[] d = Read(serial, first, 15);
                    Print(string.Format("DED533 地址{0:X2} 显示 {1}", d[1], Encoding.ASCII.GetString(d, 11, 3)), d);
                }
                else
                {
                    Print("串口 不认识的字节", new[] { first });
                }
            }
        }

        private static byte[] Read(FileStream serial, byte first, int length)
        {
            byte[] d = new byte[length];
            d[0] = first;
            for (int n = 1; n < length; )
            {
                n += serial.Read(d, n, length - n);
            }
            return d;
        }

        private static void Print(string text, byte[] data)
        {
            Console.WriteLine(text + " [" + BitConverter.ToString(data).Replace("-", " ") + "]");
        }
    }
}
