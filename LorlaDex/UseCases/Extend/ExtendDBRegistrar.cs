/*
 * Implements a dependency registrar whose Register adds nothing to the Autofac builder and whose
 * Order is always 999.
 */
using Autofac;
using LorlaDex.Infrastructures.Utility;

namespace LorlaDex.UseCases.Extend
{
    public class ExtendDBRegistrar : IDependencyRegistrar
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
