namespace ValbeNex.Entities.Model
{
    /// <summary>
    /// One entry per directory; ProjectServerSnapshot.fdiskInfo holds a list of these.
    /// </summary>
    public class FdiskInfoSnapshot
    {
        /// <summary>
        /// 总量
        /// </summary>
        public int total { get; set; }

        /// <summary>
        /// 使用量
        /// </summary>
        public int use { get; set; }

        /// <summary>
        /// 目录名称
        /// </summary>
        public string dir { get; set; }
    }
}
