using Autofac;
using LorlaDex.Infrastructures.Utility;
using System.Linq.Expressions;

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
