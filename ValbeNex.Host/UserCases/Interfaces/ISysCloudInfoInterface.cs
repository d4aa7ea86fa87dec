/*
 * Data access contracts for cloud platform settings and business events; GetModel returns the
 * settings record.
 */
using ValbeNex.Entities.DBModel;

namespace ValbeNex.UserCases.Interfaces
{
    /// <summary>
    /// 云平台设置（sys_cloud_info）
    /// </summary>
    public interface ISysCloudInfoInterface
    {
        SysCloudInfo GetModel();
    }

    /// <summary>
    /// 业务事件（sys_business_event）
    /// </summary>
    public interface ISysBusinessEventInterface
    {
    }
}
