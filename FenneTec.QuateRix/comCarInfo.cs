using System.Runtime.Serialization;

namespace FenneTec.QuateRix
{
    /// <summary>
    /// 车辆信息（停车卡上）
    /// </summary>
    [DataContract]
    public class comCarInfo
    {
    }
}
