/*
 * Passes the Autofac builder to a new ParkBoxDenpendencyRegistrar and keeps no reference to it.
 * Order reports 2 for sequencing among registrars.
 */
using Autofac;
using FenneTec.PRIREBEXParkEntities;
using ValbeNex.Entities.Core;
using ValbeNex.Entities.Core.Interface;

namespace ValbeNex.Infrastructures.ClientProxy
{
    public class ClientProxyDependencyRegistrar : IDependencyRegistrar
    {
        public void Register(ContainerBuilder builder, ITypeFinder typeFinder)
        {
            new ParkBoxDenpendencyRegistrar(builder);
        }

        public int Order
        {
            get { return 2; }
        }
    }
}
