namespace FenneTec.QuateRix
{
    /// <summary>
    /// 视频清晰度
    /// </summary>
    public enum enmResolution
    {
        /// <summary>
        /// PAL_D1
        /// </summary>
         PAL_D1=0x01,
        /// <summary>
        /// PAL_HD1
        /// </summary>
        PAL_HD1 = 0x02,
        /// <summary>
        /// PAL_CIF
        /// </summary>
        PAL_CIF = 0x04,
        /// <summary>
        /// NTSC_D1
        /// </summary>
        NTSC_D1 = 0x08,
        /// <summary>
        /// NTST_HD1
        /// </summary>
        NTST_HD1 = 0x10,
        /// <summary>
        /// NTST_CIF
        /// </summary>
        NTST_CIF = 0x20,
        /// <summary>
        /// VGA
        /// </summary>
        VGA = 0x40,
        /// <summary>
        /// HVGA
        /// </summary>
        HVGA = 0x80,
        /// <summary>
        /// WVGA
        /// </summary>
        WVGA = 0x100,
        /// <summary>
        /// QVGA
        /// </summary>
        QVGA = 0x200,
        /// <summary>
        /// SXGA
        /// </summary>
        SXGA = 0x400,
        /// <summary>
        /// UXGA
        /// </summary>
        UXGA = 0x800,
        /// <summary>
        /// 720P
        /// </summary>
        HD_720P = 0x1000,
        /// <summary>
        /// 1080P
        /// </summary>
        HD_1080P = 0x2000,
    }
}
