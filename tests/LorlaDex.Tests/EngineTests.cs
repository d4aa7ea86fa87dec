using Autofac;
using LorlaDex.Entities.Utility;
using LorlaDex.Infrastructures.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace LorlaDex.Tests
{
    public class EngineTests
    {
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
            public void Execute() { Calls.Add("task 0 " + EnvironmentInfo.Dependency.ResolveType<string>("late")); }
            public int Order { get { return 0; } }
        }

        [Fact]
        public void EngineFindsRegistrarsInTheBoxAssembliesAndRunsThemAndTheStartupTasksByOrder()
        {
            ITypeFinder typeFinder = new AppDomainTypeFinder(AppDomain.CurrentDomain.BaseDirectory);
            DependencyManage.Instance().Initialize(typeFinder);
            DependencyManage.Instance().RunStartupTasks(typeFinder);

            Assert.Equal(new[] { "registrar 1", "registrar 2", "task 0 late", "task 5" }, Calls);
            Assert.Same(EnvironmentInfo.Dependency.ResolveType<List<int>>(), DependencyManage.Instance().GetIocContainer().Resolve<List<int>>());
            string log = File.ReadAllText(EnvironmentInfo.Log.LogFile);
            Assert.Contains("LorlaDex.UseCases.Extend.ExtendDBRegistrar Order=999", log);
            Assert.Contains("LorlaDex.Adapters.Extend.ExtendAdapterRegistrar Order=999", log);
            Assert.Contains("LorlaDex.Adapters.Extend.ExtendUserCaseRegistrar Order=999", log);
        }
    }
}
