/*
 * Registers the parking controller business services first and the center server services second,
 * both into the caller's builder. The typeFinder argument is not used. Order always returns 1.
 */
using Autofac;
using LorlaDex.Adapters.CenterService;
using LorlaDex.Adapters.ParkingController;
using LorlaDex.Infrastructures.Utility;

namespace LorlaDex.Infrastructures.Proxy.ExternInterface
{
    public class ParkingBIZProcessRegistrar : IDependencyRegistrar
    {
        public void Register(ContainerBuilder builder, ITypeFinder typeFinder)
        {
            ParkControllerBIZRegistrar parkControllerBIZRegistrar = new ParkControllerBIZRegistrar();
            parkControllerBIZRegistrar.Register(builder);

            CenterServerRegistrar centerServerRegistrar = new CenterServerRegistrar();
            centerServerRegistrar.Register(builder);
        }

        public int Order
        {
            get { return 1; }
        }
    }
}
