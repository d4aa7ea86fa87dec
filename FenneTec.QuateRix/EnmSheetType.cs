/*
 * List categories are coded 0 to 3, with INVALID set apart at 0xFF (255).
 */
namespace FenneTec.QuateRix
{
    /// <summary>
    /// 名单类型
    /// </summary>
    public enum enmSheetType
    {
        NORMAL=0,
        BLACK=1,
        GRAY=2,
        WHITE=3,
        INVALID=0xFF
    }
}
