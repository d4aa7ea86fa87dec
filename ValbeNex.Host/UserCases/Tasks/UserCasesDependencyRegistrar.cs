/*
 * Maps two service classes to their interfaces in an Autofac container builder, reporting a fixed
 * order of 1.
 */
using Autofac;
using ValbeNex.Entities.Core.Interface;
using ValbeNex.UserCases.Interfaces;

namespace ValbeNex.UserCases.Tasks
{
    public class UserCasesDependencyRegistrar : IDependencyRegistrar
    {
        public void Register(ContainerBuilder builder, ITypeFinder typeFinder)
        {
            // With no lifetime set, Autofac creates a new instance on every resolve.
            builder.RegisterType<SysBusinessEventService>()
                .As<ISysBusinessEventInterface>();
            builder.RegisterType<SysCloudInfoService>()
                .As<ISysCloudInfoInterface>();
        }

        public int Order
        {
            get { return 1; }
        }
    }
}
