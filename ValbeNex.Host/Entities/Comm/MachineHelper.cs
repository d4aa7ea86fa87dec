/*
 * Collects a snapshot of the host for reporting. On Linux it reads /proc files; on Windows it uses
 * the registry, performance counters and GlobalMemoryStatusEx. The snapshot blocks about half a
 * second while sampling CPU. GetProcessesByName also finds Mono-hosted programs by their command
 * line.
 */
using Microsoft.Win32;
using NewG3.Framework.Helper;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using ValbeNex.Entities.Common;
using ValbeNex.Entities.Model;

namespace ValbeNex.Entities.Comm
{
    /// <summary>
    /// 本机的运行快照：CPU、内存、硬盘；按名字找进程
    /// </summary>
    public class MachineHelper
    {
        /// <summary>
        /// 1,048,576 bytes; disk sizes and Windows memory sizes are divided by it to give MB.
        /// </summary>
        private const long MB = 1024 * 1024;

        /// <summary> 本机快照（内存、硬盘以 MB 计） </summary>
        public static ProjectServerSnapshot GetProjectServerInfo()
        {
            ProjectServerSnapshot snapshot = new ProjectServerSnapshot();
            snapshot.serverName = Environment.MachineName;
            // Prefers the configured local IP and falls back to the machine's first address.
            snapshot.ip = EnvironmentInfo.LocalIP ?? ComputerHelper.GetIPAddress().FirstOrDefault();
            snapshot.dir = AppDomain.CurrentDomain.BaseDirectory;
            snapshot.serverType = Convert.ToInt32(ConstantHelper.EquipmentType7777);
            snapshot.systemType = Environment.OSVersion.VersionString;
            snapshot.cpuInfo = new CpuInfoSnapshot { model = GetCpuModel(), nucleus = Environment.ProcessorCount, percent = GetCpuPercent() };
            snapshot.menInfo = GetMemory();
            // Only fixed drives that are ready are included; sizes are in MB truncated to int,
            // with use as total minus free space.
            snapshot.fdiskInfo = DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Fixed && d.IsReady)
                .Select(d => new FdiskInfoSnapshot { dir = d.Name, total = (int)(d.TotalSize / MB), use = (int)((d.TotalSize - d.TotalFreeSpace) / MB) })
                .ToList();
            return snapshot;
        }

        /// <summary>
        /// 按名字找进程。Mono 下托管程序的进程名是 mono，再按命令行里的 名字.exe 找
        /// </summary>
        public static Process[] GetProcessesByName(string name)
        {
            List<Process> result = Process.GetProcessesByName(name).ToList();
            // Runs only on Mono when a /proc directory exists; elsewhere the plain name lookup is
            // the whole result.
            if (Type.GetType("Mono.Runtime") != null && Directory.Exists("/proc"))
            {
                foreach (string dir in Directory.GetDirectories("/proc"))
                {
                    int pid;
                    try
                    {
                        // Non-numeric /proc entries are skipped. For a process, the NUL-separated
                        // cmdline is searched for the first argument ending in .exe, compared by
                        // file name without extension and ignoring case.
                        string exe = int.TryParse(Path.GetFileName(dir), out pid)
                            ? File.ReadAllText(Path.Combine(dir, "cmdline")).Split('\0').FirstOrDefault(a => a.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)) : null;
                        if (exe != null && string.Equals(Path.GetFileNameWithoutExtension(exe), name, StringComparison.OrdinalIgnoreCase))
                        {
                            Process process = Process.GetProcessById(pid);
                            // Only Mono-hosted processes are added here; native ones come from the
                            // first lookup.
                            if (process.ProcessName.StartsWith("mono"))
                            {
                                result.Add(process);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // 进程已结束
                    }
                }
            }
            return result.ToArray();
        }

        private static string GetCpuModel()
        {
            if (File.Exists("/proc/cpuinfo"))
            {
                string[] lines = File.ReadAllLines("/proc/cpuinfo");
                // Falls back to the CPU part line when there is no model name line. The text after
                // the first colon is returned trimmed, so model name : X gives X; an empty string
                // is returned when neither line exists.
                string line = lines.FirstOrDefault(l => l.StartsWith("model name")) ?? lines.FirstOrDefault(l => l.StartsWith("CPU part"));
                return line == null ? "" : line.Substring(line.IndexOf(':') + 1).Trim();
            }
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0"))
            {
                return key == null ? "" : Convert.ToString(key.GetValue("ProcessorNameString")).Trim();
            }
        }

        /// <summary> CPU 使用率：半秒内的平均 </summary>
        private static string GetCpuPercent()
        {
            using (PerformanceCounter counter = new PerformanceCounter("Processor", "% Processor Time", "_Total"))
            {
                // The first NextValue of a rate counter returns 0, so a second reading after the
                // sleep gives the load over that interval, formatted with one decimal such as
                // 12.5.
                counter.NextValue();
                Thread.Sleep(500);
                return counter.NextValue().ToString("F1");
            }
        }

        private static MenInfoSnapshot GetMemory()
        {
            if (File.Exists("/proc/meminfo"))
            {
                // Each line such as MemTotal: 16384000 kB splits into name, number and unit. The
                // values are in kB, so dividing by 1024 gives MB, here 16000.
                Dictionary<string, long> info = File.ReadAllLines("/proc/meminfo").Select(l => l.Split(new[] { ':', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    .Where(p => p.Length >= 2).ToDictionary(p => p[0], p => long.Parse(p[1]));
                return new MenInfoSnapshot { total = (int)(info["MemTotal"] / 1024), use = (int)((info["MemTotal"] - info["MemAvailable"]) / 1024) };
            }
            MEMORYSTATUSEX status = new MEMORYSTATUSEX();
            GlobalMemoryStatusEx(status);
            return new MenInfoSnapshot { total = (int)(status.ullTotalPhys / MB), use = (int)((status.ullTotalPhys - status.ullAvailPhys) / MB) };
        }

        [StructLayout(LayoutKind.Sequential)]
        private class MEMORYSTATUSEX
        {
            /// <summary>
            /// GlobalMemoryStatusEx needs dwLength set to the structure size before the call.
            /// </summary>
            public uint dwLength = (uint)Marshal.SizeOf(typeof(MEMORYSTATUSEX));
            public uint dwMemoryLoad;
            public ulong ullTotalPhys;
            public ulong ullAvailPhys;
            public ulong ullTotalPageFile;
            public ulong ullAvailPageFile;
            public ulong ullTotalVirtual;
            public ulong ullAvailVirtual;
            public ulong ullAvailExtendedVirtual;
        }

        /// <summary>
        /// Fills the passed MEMORYSTATUSEX; [In, Out] marshals the filled values back into the
        /// class instance.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern bool GlobalMemoryStatusEx([In, Out] MEMORYSTATUSEX buffer);
    }
}
