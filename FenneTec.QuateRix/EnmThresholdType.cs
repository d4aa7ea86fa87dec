namespace FenneTec.QuateRix
{
    /// <summary>
    /// 设备阈值类型
    /// </summary>
    public enum enmThresholdType
    {
        /// <summary>
        /// CPU利用率(1-100)
        /// </summary>
        CPU_UTILIZATION=1,
        /// <summary>
        /// 内存利用率(1-100)
        /// </summary>
        RAM_UTILIZATION=2,
        /// <summary>
        /// 硬盘即将用完(1-100)
        /// </summary>
        DISK_WILL_FULL=3,
        /// <summary>
        /// 硬盘文件系统已满(1-100)
        /// </summary>
        DISK_FULL=4,
        /// <summary>
        /// 日志即将用完大小(1-100)
        /// </summary>
        LOG_WILL_FULL=5,
        /// <summary>
        /// 日志分区已满大小(1-100)
        /// </summary>
        LOG_FULL=6,
        /// <summary>
        /// 日志等级(1：调试日志，2消息日志，3警告日志，4:错误日志)
        /// </summary>
        LOG_LEVEL = 7,
        /// <summary>
        /// 屏显速度(1-30秒)
        /// </summary>
        DISPLAY_FORM_SPEED=8,
        /// <summary>
        /// 开闸速度(1-30秒)
        /// </summary>
        OPEN_GATE_SPEED=9,
        /// <summary>
        /// 上传抓拍图片频率(10-120分钟)
        /// </summary>
        UPLOAD_SNAP_FREQUENCY=10,

    }


   
}
