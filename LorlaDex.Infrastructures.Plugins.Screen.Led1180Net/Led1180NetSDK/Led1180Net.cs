/*
 * Builds command packets for an LED control card and sends each as one UDP datagram to port 9090
 * at the card's IPv4 address, from a local socket on port 9001. getInstance makes a new object on
 * every call, but the UdpClient is static, so only the first instance creates and binds it and
 * every later instance sends through it. Show copies the fixed command template, appends a
 * one-byte length and the GB2312 text, then overwrites set offsets with program ID, position,
 * size, entry effect and speed. Clear sends a fixed packet.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;

namespace Led1180NetSDK
{
    /// <summary>Led控制卡SDK可控制单色 三色 全彩三种LED卡</summary>
    public class Led1180Net
    {
        private IPAddress ip;
        private IPEndPoint point;
        /// <summary>
        /// Shared by all instances; it is bound once, to the address chosen by the first
        /// constructor, and later instances reuse it even when their card is on another subnet.
        /// </summary>
        private static UdpClient udp;
        /// <summary>
        /// Static, so each new instance overwrites the size for all instances.
        /// </summary>
        private static int ScreenWidth = 64;
        private static int ScreenHeight = 64;

        //LED播放清空节目指令:无需修改
        private byte[] ClearByte = new byte[] { 0xAA, 0x55, 0xFF, 0xFF, 0x0A, 0x00,
         0x15, 0x00, 0xC1, 0x02, 0x08, 0x02, 0x00, 0xFF, 0xE8, 0x04};

        //LED数据指令模板 修改以其中16进制数据 没有修改需要参考文档
        private byte[] CmdData = new byte[]{
         0xAA, 0x55, 0xFF, 0xFF,
         0x47,  //FrameCnt
         0x00, 
         0x00, 0x00, 0x41, 
     0x02,   //  传送到卡的字节序编号?  4、3、2，（1~n）不包括格式化数据包含多少字节（66+n），
     0x19,   //  格式化数据包长度 长度32 固定
     0x04,   //  格式化数据类型    04位置格式 ind01
     0x02, 
     0x00,  0x00, 0x00, 0x0C,  //1长度
     0x01,  0x00, 0x0D, 0x01,  //2长度
     0x00, 0x0E, 0x01, 0x00,  //3长度
     0x09,  0x01, 0x00, 0x10,  //4长度
     0x08,  0x00, 0x00, 0x00, //5长度
     0x00, 0x00, 0x00, 0x00,  //6长度  矩阵的长宽
     0x00, 0x14, 0x03,
             0x01,               // ★对齐方式11 mixType
     0x0A, 0x01, 0x11, 0x0A, //                          ★玩儿法
     0x00, 0x01, 0x00, 0x00, 
     0x00, 0x10, 0x07,  //                          ★1-8 模式
     0x00, 0x10, 0x00, 0x12,   //                          米大小 模式 象素点高度 高度值
     0x06, 0x01, 0x00, 0x00, 
     0x00, 0x00, 0x04, 0x13   
        };
       
        /// <summary>
        /// Private, so instances come only from getInstance.
        /// </summary>
        private Led1180Net(string IP, int width, int height)
        {
            ScreenWidth = width;
            ScreenHeight = height;

            ip = IPAddress.Parse(IP);
            point = new IPEndPoint(ip, 9090);
            IPAddress bindAddress = null;
            //遍历获取本机IP与led网络卡IP网段一致的IP
            IPAddress[] localIPs = System.Net.Dns.GetHostAddresses(Dns.GetHostName());
            foreach (IPAddress localIP in localIPs)
            {
                if (localIP.AddressFamily == AddressFamily.InterNetwork)
                {
                    string addr = localIP.ToString();
                    String[] localParts = addr.Split('.');
                    String[] ledParts = ip.ToString().Split('.');
                    if (localParts[0] == ledParts[0] && localParts[1] == ledParts[1] && localParts[2] == ledParts[2])
                    {
                        bindAddress = localIP;
                        break;
                    }
                }
            }
            if (bindAddress == null)
            {
                // With no match, the socket listens on all local interfaces and the OS picks the
                // source address.
                bindAddress = IPAddress.Any;
            }
            if (udp == null)
            {

                // The null check keeps a second instance from binding port 9001 again, which would
                // fail.
                udp = new UdpClient(new IPEndPoint(bindAddress, 9001));
            }
        }

        //接收消息的回调 这个是主要的消息控制均在里面做 可自由发挥
        private static void callBack(IAsyncResult ar)
        {
            if (udp == null)
            {
                return;
            }
            UdpClient client = ar.AsyncState as UdpClient;
            IPEndPoint point = new IPEndPoint(0, 0);
            Byte[] receivedData = client.EndReceive(ar, ref point);
            // Receives again after each datagram; the received bytes are not used.
            client.BeginReceive(new AsyncCallback(callBack), client);
        }

        /// <summary>建立UDP连接</summary>
        public static Led1180Net getInstance(string IP,int width,int height)
        {
          // Each call returns a new instance that shares the one static socket.
          return  new Led1180Net(IP,width,height);
        }

        /// <summary>显示数据</summary>
        public void Show(string msg, int ID, int x, int y, int Width, int Height, int stunt, int speed)
        {
            // Null or empty text becomes two spaces, so the packet always carries a body.
            if (string.IsNullOrEmpty(msg))
                msg = "  ";

            byte[] msgByte = System.Text.Encoding.GetEncoding("gb2312").GetBytes(msg);
            // The one-byte length and every field set below keep only the low 8 bits, so values
            // over 255 wrap. For "Hi", 2 bytes are appended, and offset 4 gets the template length
            // plus 3, minus 6.
            byte[] data = new byte[CmdData.Length + 1 + msgByte.Length];
            //移动基础指令
            System.Array.Copy(CmdData, 0, data, 0, CmdData.Length);
            //加入长度信息
            data[CmdData.Length] = (byte)msgByte.Length;
            //加入数据
            System.Array.Copy(msgByte, 0, data, CmdData.Length + 1, msgByte.Length);
            //算新的长度
            data[4] = (byte)(data.Length - 6);
            //INDEX 节目编号
            data[14] = (byte)ID;
            //编号 与命令里面的编号一致
            data[21] = (byte)ID;
            //X坐标 象素单位
            data[30] = (byte)x;
            //Y坐标 象素单位
            data[32] = (byte)y;
            //宽度 象素单位
            data[34] = (byte)Width;
            //高度 象素单位
            data[36] = (byte)Height;
            //进入方式
            data[40] = (byte)stunt;
            //刷新速度 帧
            data[41] = (byte)speed;
            // Only sends: no reply is read and no delivery is confirmed.
            sendData(data);
        }

        /// <summary>清除节目</summary>
        public void Clear()
        {
            sendData(ClearByte);
        }

        /// <summary>发送数据</summary>
        private void sendData(byte[] datas)
        {
            // Uses this instance's card endpoint, but the socket is the shared static one.
            udp.Send(datas, datas.Length, point);
        }

    }
}
