namespace BraroLix.Tools.Updater
{
    /// <summary>
    /// 升级结果（也是升级程序的退出码）
    /// </summary>
    public enum EnumErrorType
    {
        /// <summary>
        /// These values are also the exit codes, from InputArgErr 1 to UpdateConfigErr 9, so
        /// reordering them changes the codes.
        /// </summary>
        Success = 0,
        InputArgErr,
        DownloadFailed,
        SetupErr,
        ExtractPackageFailed,
        VersionErr,
        BackDbErr,
        BackAppFailed,
        UpdateDbErr,
        UpdateConfigErr
    }
}
