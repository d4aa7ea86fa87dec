namespace ValbeNex.Entities.Model
{
    /// <summary>
    /// percent is a string, so any arithmetic on it must parse it first; nucleus is an int.
    /// </summary>
    public class CpuInfoSnapshot
    {
        /// <summary>
        /// 型号
        /// </summary>
        public string model { get; set; }

        /// <summary>
        /// 百分比
        /// </summary>
        public string percent { get; set; }

        /// <summary>
        /// 核
        /// </summary>
        public int nucleus { get; set; }
    }
}
