using Autofac;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Infrastructures.Utility;
using LorlaDex.UseCases.EnterOutManage;

namespace LorlaDex.UseCases
{
    /// <summary>
    /// 用例：所有 UC* 类（单例），设备状态观察者，操作员，通行鉴权链的各环（按名），云坐席的消息通知（"jalvitix"）
    /// </summary>
    public class UseCasesDependencyRegistrar : IDependencyRegistrar
    {
        public void Register(ContainerBuilder builder, ITypeFinder typeFinder)
        {
            builder.RegisterAssemblyTypes(typeof(UseCasesDependencyRegistrar).Assembly)
                .Where(t => t.Namespace != null && t.Namespace.StartsWith("LorlaDex.UseCases") && t.Name.StartsWith("UC") && t.IsClass && !t.IsAbstract)
                .AsSelf().SingleInstance();
            builder.RegisterType<StateManager>().SingleInstance();
            builder.RegisterType<OperatorManage.OperatorManage>().AsSelf().SingleInstance().AutoActivate();
            builder.Register(c => c.Resolve<UCCenterTrustee>()).Named<INotifyMsg>("jalvitix");
            builder.RegisterType<VehicleValidation>().Named<ICheckValidationManager>("VehicleValidation");
            builder.RegisterType<CredentialValidation>().Named<ICheckValidationManager>("CredentialValidation");
            builder.RegisterType<SlotValidation>().Named<ICheckValidationManager>("SlotValidation");
            builder.RegisterType<PeriodValidation>().Named<ICheckValidationManager>("PeriodValidation");
        }

        public int Order
        {
            get { return 2; }
        }
    }
}
