using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace CommonTools.Common
{
    /// <summary>
    /// 本机信息：系统、内存、CPU、磁盘、.net 版本、端口占用（Windows 读注册表/netstat，其他系统读 /proc）
    /// </summary>
    public static class SystemInfo
    {
        private static bool IsWindows
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
        }

        public static string GetOSVersion()
        {
            if (IsWindows)
                return ReadMachine(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName") ?? Environment.OSVersion.VersionString;
            return ProcValue("/etc/os-release", "PRETTY_NAME=")?.Trim('"') ?? Environment.OSVersion.VersionString;
        }

        /// <summary>
        /// 物理内存，size 为四舍五入的 GB 数
        /// </summary>
        public static string GetPhysicalMemory(out int size)
        {
            long bytes;
            if (IsWindows)
            {
                var status = new MEMORYSTATUSEX { dwLength = (uint)Marshal.SizeOf(typeof(MEMORYSTATUSEX)) };
                GlobalMemoryStatusEx(status);
                bytes = (long)status.ullTotalPhys;
            }
            else
            {
                bytes = long.Parse(Regex.Match(ProcValue("/proc/meminfo", "MemTotal:"), @"\d+").Value) * 1024;
            }
            size = (int)Math.Round(bytes / 1024.0 / 1024 / 1024);
            return string.Format("{0:0.0}GB", bytes / 1024.0 / 1024 / 1024);
        }

        public static string GetCPU()
        {
            var name = IsWindows
                ? ReadMachine(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0", "ProcessorNameString")
                : ProcValue("/proc/cpuinfo", "model name")?.TrimStart(' ', '\t', ':');
            return string.Format("{0} {1}核", (name ?? "未知").Trim(), Environment.ProcessorCount);
        }

        public static string GetDiskInfo()
        {
            var drives = DriveInfo.GetDrives().Where(x => x.DriveType == DriveType.Fixed && x.IsReady)
                .Select(x => string.Format("{0} 总{1}GB 可用{2}GB", x.Name, x.TotalSize >> 30, x.AvailableFreeSpace >> 30));
            return string.Join("; ", drives);
        }

        public static string GetDotNetVersion()
        {
            var release = ReadMachine(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", "Release");
            if (release == null)
                return Environment.Version.ToString();
            var versions = new[] { 528040, 461808, 461308, 460798, 394802, 394254, 393295, 379893, 378675, 378389 };
            var names = new[] { "4.8", "4.7.2", "4.7.1", "4.7", "4.6.2", "4.6.1", "4.6", "4.5.2", "4.5.1", "4.5" };
            var index = Array.FindIndex(versions, x => int.Parse(release) >= x);
            return index < 0 ? "4.0" : names[index];
        }

        /// <summary>
        /// 各端口的监听进程：Key 端口，Value 进程号（0 表示端口可用）
        /// </summary>
        public static List<KeyValuePair<int, int>> PortInUseInfo(int[] ports)
        {
            var owners = IsWindows ? NetstatOwners() : ProcOwners();
            return ports.Select(x => new KeyValuePair<int, int>(x, owners.ContainsKey(x) ? owners[x] : 0)).ToList();
        }

        // netstat -ano 的监听行：TCP 0.0.0.0:3306 0.0.0.0:0 LISTENING 1234
        private static Dictionary<int, int> NetstatOwners()
        {
            var owners = new Dictionary<int, int>();
            var psi = new ProcessStartInfo("netstat", "-ano") { UseShellExecute = false, RedirectStandardOutput = true, CreateNoWindow = true };
            using (var p = Process.Start(psi))
            {
                foreach (Match m in Regex.Matches(p.StandardOutput.ReadToEnd(), @"TCP\s+\S+:(\d+)\s+\S+\s+LISTENING\s+(\d+)"))
                    owners[int.Parse(m.Groups[1].Value)] = int.Parse(m.Groups[2].Value);
            }
            return owners;
        }

        // /proc/net/tcp(6) 中监听(0A)的 socket inode，再到 /proc/<pid>/fd 中找持有它的进程
        private static Dictionary<int, int> ProcOwners()
        {
            var ports = new Dictionary<string, int>();
            foreach (var file in new[] { "/proc/net/tcp", "/proc/net/tcp6" }.Where(File.Exists))
            {
                foreach (var cols in File.ReadAllLines(file).Skip(1).Select(x => x.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)))
                {
                    if (cols[3] == "0A")
                        ports["socket:[" + cols[9] + "]"] = Convert.ToInt32(cols[1].Split(':')[1], 16);
                }
            }
            var owners = new Dictionary<int, int>();
            var buffer = new byte[256];
            foreach (var dir in Directory.GetDirectories("/proc"))
            {
                int pid;
                if (!int.TryParse(Path.GetFileName(dir), out pid))
                    continue;
                try
                {
                    foreach (var fd in Directory.GetFiles(dir + "/fd"))
                    {
                        var len = readlink(fd, buffer, buffer.Length);
                        int port;
                        if (len > 0 && ports.TryGetValue(Encoding.ASCII.GetString(buffer, 0, len), out port))
                            owners[port] = pid;
                    }
                }
                catch (Exception)
                {
                    // 进程已退出或无权限
                }
            }
            return owners;
        }

        private static string ReadMachine(string path, string name)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(path))
            {
                return key?.GetValue(name)?.ToString();
            }
        }

        private static string ProcValue(string file, string prefix)
        {
            var line = File.Exists(file) ? File.ReadLines(file).FirstOrDefault(x => x.StartsWith(prefix)) : null;
            return line?.Substring(prefix.Length);
        }

        [StructLayout(LayoutKind.Sequential)]
        private class MEMORYSTATUSEX
        {
            public uint dwLength;
            public uint dwMemoryLoad;
            public ulong ullTotalPhys;
            public ulong ullAvailPhys;
            public ulong ullTotalPageFile;
            public ulong ullAvailPageFile;
            public ulong ullTotalVirtual;
            public ulong ullAvailVirtual;
            public ulong ullAvailExtendedVirtual;
        }

        [DllImport("kernel32.dll")]
        private static extern bool GlobalMemoryStatusEx([In, Out] MEMORYSTATUSEX buffer);

        [DllImport("libc")]
        private static extern int readlink(string path, byte[] buffer, int size);
    }
}
