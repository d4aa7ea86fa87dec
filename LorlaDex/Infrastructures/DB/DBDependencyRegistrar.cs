/*
 * Autofac registration for the database layer. Each manager class is bound to the interface the
 * use cases resolve, and every binding is SingleInstance, so the container hands out one shared
 * object per interface for the life of the container. Sharing matters where managers keep state in
 * fields, such as the operator manager's current operator and the area manager's change callback,
 * which a fresh instance would not carry. Registrations are grouped into parameter managers,
 * credential managers and entry/exit managers.
 */
using Autofac;
using LorlaDex.Entities.CredentialManage;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.EnterOutManage.VideoTalk;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.OperatorManage;
using LorlaDex.Entities.Task;
using LorlaDex.Entities.Utility;
using LorlaDex.Infrastructures.Utility;

namespace LorlaDex.Infrastructures.DB
{
    /// <summary>
    /// 数据库层：各管理接口的实现，单例
    /// </summary>
    public class DBDependencyRegistrar : IDependencyRegistrar
    {
        public void Register(ContainerBuilder builder, ITypeFinder typeFinder)
        {
            // Parameter and configuration managers.
            builder.RegisterType<SettingManager>().As<ISetting>().SingleInstance();
            builder.RegisterType<DeviceInfoManager>().As<IDeviceInfoManager>().SingleInstance();
            builder.RegisterType<ParkingControllerParamManager>().As<IParkingControllerParamManager>().SingleInstance();
            builder.RegisterType<PassageRulesManager>().As<IPassageRules>().SingleInstance();
            builder.RegisterType<PayTypeManager>().As<IPayTypeManager>().SingleInstance();
            builder.RegisterType<DiscountPolicyManager>().As<IDiscountPolicyManager>().SingleInstance();
            builder.RegisterType<CouponManager>().As<ICouponManager>().SingleInstance();
            builder.RegisterType<ParkInfoManager>().As<IParkInfoManager>().SingleInstance();
            builder.RegisterType<ChargingStandardManager>().As<IChargingStandardManager>().SingleInstance();
            builder.RegisterType<DisplayAndSoundDataManager>().As<IDisplayAndSoundDataManager>().SingleInstance();
            builder.RegisterType<VideoSourceManager>().As<IVideoSourceManager>().SingleInstance();
            builder.RegisterType<VideoTalkIdInfoManager>().As<IVideoTalkIdInfoManager>().SingleInstance();
            // AreaParkingPlaceManager keeps its change callback in a field; as a singleton, a
            // callback set once applies to every caller that resolves the interface.
            builder.RegisterType<AreaParkingPlaceManager>().As<IAreaParkingPlaceManager>().SingleInstance();

            // Credential, person, visitor, lock and operator managers.
            builder.RegisterType<SetMealManager>().As<ISetMealManager>().SingleInstance();
            builder.RegisterType<PersonManager>().As<IPersonManager>().SingleInstance();
            builder.RegisterType<CredentialManager>().As<ICredentialManager>().SingleInstance();
            builder.RegisterType<VisitorManager>().As<IVisitorManager>().SingleInstance();
            builder.RegisterType<PlateLockManager>().As<IPlateLockManager>().SingleInstance();
            builder.RegisterType<SpecialVehicleManager>().As<ISpecialVehicle>().SingleInstance();
            // The single shared instance is what lets a CurrentOperator set in one place be read
            // elsewhere.
            builder.RegisterType<OperatorManager>().As<IOperator>().SingleInstance();
            builder.RegisterType<OnDutyManager>().As<IOnDutyManager>().SingleInstance();

            // Entry, exit, billing, task, event and related managers.
            builder.RegisterType<EnterManager>().As<IEnterManager>().SingleInstance();
            builder.RegisterType<OutInfoManager>().As<IOutInfoManager>().SingleInstance();
            // BillManage is exposed as its abstract base type AbsBillManage rather than an
            // interface.
            builder.RegisterType<BillManage>().As<AbsBillManage>().SingleInstance();
            builder.RegisterType<TaskDataManager>().As<ITaskDataManager>().SingleInstance();
            builder.RegisterType<RequestManager>().As<IRequestManager>().SingleInstance();
            builder.RegisterType<RequestOutManager>().As<IRequestOutManager>().SingleInstance();
            builder.RegisterType<ParkBllLogsManager>().As<IParkBllLogsManager>().SingleInstance();
            builder.RegisterType<EventManager>().As<IEventManager>().SingleInstance();
            builder.RegisterType<SystemEventManager>().As<ISystemEvent>().SingleInstance();
            builder.RegisterType<PictureProcessManager>().As<IPictureProcessManager>().SingleInstance();
            builder.RegisterType<NotMotorVehicleManager>().As<INotMotorVehicle>().SingleInstance();
            builder.RegisterType<VipPassManager>().As<IVipPassManager>().SingleInstance();
            builder.RegisterType<InPortInfoManager>().As<IInPortInfoManager>().SingleInstance();
            builder.RegisterType<PlaceShareManager>().As<IPlaceShareManager>().SingleInstance();
            builder.RegisterType<SlotBookManager>().As<ISlotBookManager>().SingleInstance();
            builder.RegisterType<DiscountManager>().As<IDiscountManager>().SingleInstance();
        }

        /// <summary>
        /// Reports 0 as this registrar's order value to the host that runs registrars.
        /// </summary>
        public int Order
        {
            get { return 0; }
        }
    }
}
