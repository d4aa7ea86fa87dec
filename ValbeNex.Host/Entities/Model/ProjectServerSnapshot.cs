/*
 * Describes one server's resource snapshot: CPU, memory and per-directory disk usage, plus
 * identity and type fields; ParkBoxSnapshot extends it.
 */
using System.Collections.Generic;

namespace ValbeNex.Entities.Model
{
    public class ProjectServerSnapshot
    {
        public string serverName { get; set; }

        public CpuInfoSnapshot cpuInfo { get; set; }
        public MenInfoSnapshot menInfo { get; set; }
        /// <summary>
        /// One entry per disk directory, each with its own total and use.
        /// </summary>
        public List<FdiskInfoSnapshot> fdiskInfo { get; set; }

        public string ip { get; set; }

        public string dir { get; set; }

        public int serverType { get; set; }

        public string systemType { get; set; }

        public uint totalPeriod { get; set; }

        public string remark { get; set; }
    }
}
