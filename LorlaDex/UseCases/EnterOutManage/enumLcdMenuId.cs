namespace LorlaDex.UseCases.EnterOutManage
{
    /// <summary>
    /// 功能：出入口VLC界面运行状态ID
    /// </summary>
    public enum enumLcdMenuId
    {
        /// <summary>
        /// 临时车 出场
        /// </summary>
        TempOut = 0,
        /// <summary>
        /// 临时车 入场
        /// </summary>
        TempIn = 1,
        /// <summary>
        /// 包月车 入场
        /// </summary>
        MonthIn = 2,
        /// <summary>
        /// 包月车 出场
        /// </summary>
        MonthOut = 3,
        /// <summary>
        /// 储值卡 入场
        /// </summary>
        StoreIn = 4,
        /// <summary>
        /// 储值卡 出场
        /// </summary>
        StoreOut = 5,
        /// <summary>
        /// 默认
        /// </summary>
        Default = 6
    }
}
