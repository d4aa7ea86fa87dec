/*
 * Supplies an Autofac dependency registrar that adds no registrations and reports a fixed order
 * value of 999.
 */
using Autofac;
using LorlaDex.Infrastructures.Utility;

namespace LorlaDex.Adapters.Extend
{
    public class ExtendUserCaseRegistrar : IDependencyRegistrar
    {
        /// <summary>
        /// Leaves the builder untouched and never reads typeFinder.
        /// </summary>
        public void Register(ContainerBuilder builder, ITypeFinder typeFinder)
        {
        }

        public int Order
        {
            get
            {
                return 999;
            }
        }

    }
}
