/*
 * Implements IDependencyRegistrar with an empty Register, so it adds no components to the Autofac
 * container builder; Order is fixed at 999.
 */
using Autofac;
using LorlaDex.Infrastructures.Utility;

namespace LorlaDex.Adapters.Extend
{
    public class ExtendAdapterRegistrar : IDependencyRegistrar
    {
        public void Register(ContainerBuilder builder, ITypeFinder typeFinder)
        {
            
        }

        public int Order
        {
            get { return 999; }
        }
    }
}
