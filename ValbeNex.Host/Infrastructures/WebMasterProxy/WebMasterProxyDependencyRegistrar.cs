/*
 * Registers SyncWebMasterProxy with Autofac as the ISyncWebMasterProxy implementation, with
 * Autofac's default lifetime of a new instance per resolve, and reports a fixed Order of 1.
 */
using Autofac;
using FenneTec.QuateRix;
using FenneTec.PRIREBEXNetBase;
using ValbeNex.Entities.Core.Interface;

namespace ValbeNex.Infrastructures.WebMasterProxy
{
   public class WebMasterProxyDependencyRegistrar : IDependencyRegistrar
    {
        public void Register(ContainerBuilder builder, ITypeFinder typeFinder)
        {
            builder.RegisterType<SyncWebMasterProxy>().As<ISyncWebMasterProxy>();
        }

        public int Order
        {
            get { return 1; }
        }
    }
}
