/*
 * Entry info for a vehicle: a VehiclePassInfo subclass that adds no members.
 */
using LorlaDex.Entities.CredentialManage;

namespace LorlaDex.UseCases.EnterOutManage
{
    /// <summary>
    /// 车辆进场信息
    /// </summary>
    public class VehicleEnterInfo: VehiclePassInfo
    {
        public VehicleEnterInfo()
        { 
        }
    }
}
