/*
 * Builds the process-wide Autofac container and then runs startup tasks. Initialize asks the
 * ITypeFinder for every concrete IDependencyRegistrar, creates each one, sorts them by Order and
 * lets each register into one ContainerBuilder. The built container is kept in the singleton and
 * published as EnvironmentInfo.Dependency, a ContainerManager that other code resolves services
 * from. RunStartupTasks finds, sorts and executes IStartupTask classes the same way, so it belongs
 * after Initialize when the tasks resolve services.
 */
using Autofac;
using LorlaDex.Entities.Utility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorlaDex.Infrastructures.Utility
{
    /// <summary>
    /// 引擎：找到所有注册器，按 Order 注册进一个 Autofac 容器，建好容器交给 EnvironmentInfo.Dependency，再按 Order 执行启动任务
    /// </summary>
    public class DependencyManage
    {
        private static readonly DependencyManage m_instance = new DependencyManage();

        /// <summary>
        /// Null until Initialize runs, so GetIocContainer returns null before then.
        /// </summary>
        private IContainer m_container;

        public static DependencyManage Instance()
        {
            return m_instance;
        }

        public IContainer GetIocContainer()
        {
            return m_container;
        }

        public void Initialize(ITypeFinder typeFinder)
        {
            ContainerBuilder builder = new ContainerBuilder();
            // OrderBy is a stable sort, so registrars with equal Order keep the order the type
            // finder returned them in.
            foreach (IDependencyRegistrar registrar in Create<IDependencyRegistrar>(typeFinder).OrderBy(r => r.Order))
            {
                EnvironmentInfo.Log.WriteInfoLog(string.Format("注册器 {0} Order={1}", registrar.GetType().FullName, registrar.Order));
                registrar.Register(builder, typeFinder);
            }
            m_container = builder.Build();
            EnvironmentInfo.Dependency = new ContainerManager(m_container);
            EnvironmentInfo.Log.WriteInfoLog("容器已建立");
        }

        public void RunStartupTasks(ITypeFinder typeFinder)
        {
            foreach (IStartupTask task in Create<IStartupTask>(typeFinder).OrderBy(t => t.Order))
            {
                EnvironmentInfo.Log.WriteInfoLog(string.Format("启动任务 {0} Order={1}", task.GetType().FullName, task.Order));
                task.Execute();
            }
        }

        private static List<T> Create<T>(ITypeFinder typeFinder)
        {
            // Activator.CreateInstance needs a public parameterless constructor, and any registrar
            // or task without one makes this throw.
            return typeFinder.FindClassesOfType<T>().Select(t => (T)Activator.CreateInstance(t)).ToList();
        }
    }

    /// <summary>
    /// 从容器取对象
    /// </summary>
    public class ContainerManager
    {
        private readonly IContainer m_container;

        public ContainerManager(IContainer container)
        {
            m_container = container;
        }

        public T ResolveType<T>()
        {
            return m_container.Resolve<T>();
        }

        public T ResolveType<T>(string name)
        {
            return m_container.ResolveNamed<T>(name);
        }
    }
}
