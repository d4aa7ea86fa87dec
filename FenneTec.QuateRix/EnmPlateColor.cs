/*
 * Plate colour codes 0 to 5; UNKNOW is 0, the default unset value.
 */
namespace FenneTec.QuateRix
{
    /// <summary>
    /// 车牌颜色
    /// </summary>
    public enum enmPlateColor
    { 
         UNKNOW=0,
         WHITE=1,
         BLACK=2,
         BLUE=3,
         YELLOW=4,
         GREEN=5
    
    }
}
