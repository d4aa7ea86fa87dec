// 替身：厂家框架 NewG3.Framework 的 ComputerHelper（原库不可得）：本机的网络信息。
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace NewG3.Framework.Helper
{
    public static class ComputerHelper
    {
        /// <summary> 本机已启用网卡的 IPv4 地址（不含回环地址） </summary>
        public static IEnumerable<string> GetIPAddress()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a.Address))
                .Select(a => a.Address.ToString())
                .ToList();
        }
    }
}
