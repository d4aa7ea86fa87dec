namespace ValbeNex.Entities.Model
{
    /// <summary>
    /// total and use are int, so neither can exceed int.MaxValue in whatever unit is sent.
    /// </summary>
    public class MenInfoSnapshot
    {
        /// <summary>
        /// 总量
        /// </summary>
        public int total { get; set; }

        /// <summary>
        /// 使用量
        /// </summary>
        public int use { get; set; }
    }
}
