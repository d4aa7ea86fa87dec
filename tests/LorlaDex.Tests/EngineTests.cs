/*
 * Checks the startup engine: registrars and startup tasks found by a type finder run in ascending
 * Order, with all registrars before any task. It also checks that EnvironmentInfo.Dependency
 * resolves from the same container the engine builds. A second test scans the real assemblies
 * beside the test binaries for registrars and startup tasks.
 */
using Autofac;
using LorlaDex.Entities.Utility;
using LorlaDex.Infrastructures.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace LorlaDex.Tests
{
    [Collection("Dependency")]
    public class EngineTests
    {
        /// <summary>
        /// A static record of the calls made by the registrars and tasks below, which the engine
        /// creates itself.
        /// </summary>
        internal static readonly List<string> Calls = new List<string>();

        public class LateRegistrar : IDependencyRegistrar
        {
            public void Register(ContainerBuilder builder, ITypeFinder typeFinder)
            {
                Calls.Add("registrar 2");
                builder.RegisterInstance("late").Named<string>("late");
            }
            public int Order { get { return 2; } }
        }

        public class EarlyRegistrar : IDependencyRegistrar
        {
            public void Register(ContainerBuilder builder, ITypeFinder typeFinder)
            {
                Calls.Add("registrar 1");
                builder.RegisterType<List<int>>().SingleInstance();
            }
            public int Order { get { return 1; } }
        }

        public class LateTask : IStartupTask
        {
            public void Execute() { Calls.Add("task 5"); }
            public int Order { get { return 5; } }
        }

        public class EarlyTask : IStartupTask
        {
            /// <summary>
            /// Resolving the named string that LateRegistrar registered shows the container is
            /// built before any task runs.
            /// </summary>
            public void Execute() { Calls.Add("task 0 " + EnvironmentInfo.Dependency.ResolveType<string>("late")); }
            public int Order { get { return 0; } }
        }

        private class TestTypeFinder : ITypeFinder
        {
            public IEnumerable<Type> FindClassesOfType<T>()
            {
                // The late types are listed first, so the asserted order comes from sorting by
                // Order rather than from the order of discovery.
                return new[] { typeof(LateRegistrar), typeof(EarlyRegistrar), typeof(LateTask), typeof(EarlyTask) }.Where(t => typeof(T).IsAssignableFrom(t));
            }
        }

        [Fact]
        public void EngineRunsRegistrarsAndThenStartupTasksByOrder()
        {
            ITypeFinder typeFinder = new TestTypeFinder();
            DependencyManage.Instance().Initialize(typeFinder);
            DependencyManage.Instance().RunStartupTasks(typeFinder);

            Assert.Equal(new[] { "registrar 1", "registrar 2", "task 0 late", "task 5" }, Calls);
            // Because of SingleInstance, both resolutions return the same object only if both go
            // through one container.
            Assert.Same(EnvironmentInfo.Dependency.ResolveType<List<int>>(), DependencyManage.Instance().GetIocContainer().Resolve<List<int>>());
            // The engine logs each registrar with its nested type name (outer+inner) and its
            // Order.
            Assert.Contains("EngineTests+EarlyRegistrar Order=1", File.ReadAllText(EnvironmentInfo.Log.LogFile));
        }

        [Fact]
        public void TypeFinderFindsTheRegistrarsAndStartupTasksOfTheBoxAssemblies()
        {
            ITypeFinder typeFinder = new AppDomainTypeFinder(AppDomain.CurrentDomain.BaseDirectory);
            List<string> registrars = typeFinder.FindClassesOfType<IDependencyRegistrar>().Select(t => t.FullName).ToList();
            Assert.Contains("LorlaDex.UseCases.Extend.ExtendDBRegistrar", registrars);
            Assert.Contains("LorlaDex.Infrastructures.Proxy.ExternInterface.DependencyRegistrar", registrars);
            Assert.Contains("LorlaDex.Infrastructures.Proxy.ExternInterface.CommunicationManager", typeFinder.FindClassesOfType<IStartupTask>().Select(t => t.FullName));
        }
    }
}
