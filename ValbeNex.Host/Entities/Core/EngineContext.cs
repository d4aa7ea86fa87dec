/*
 * Builds one Autofac container at start-up and exposes it through the static Current. Initialize
 * asks the type finder for every concrete IDependencyRegistrar, creates each one, sorts them by
 * Order and lets each register into the same builder before the container is built.
 * AppDomainTypeFinder first loads the matching ValbeNex assemblies from its folder, then scans
 * every loaded assembly whose name starts with ValbeNex. Current is null until Initialize runs,
 * and a second call replaces it.
 */
using Autofac;
using NewG3.Framework.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ValbeNex.Entities.Core.Interface;

namespace ValbeNex.Entities.Core
{
    /// <summary>
    /// 引擎：找到所有注册器，按 Order 注册进一个 Autofac 容器并建好容器，此后从这里取对象
    /// </summary>
    public class EngineContext
    {
        private static EngineContext m_current;

        private readonly IContainer m_container;

        private EngineContext(IContainer container)
        {
            m_container = container;
        }

        public static EngineContext Current
        {
            get { return m_current; }
        }

        public IContainer Container
        {
            get { return m_container; }
        }

        public static EngineContext Initialize(ITypeFinder typeFinder)
        {
            ContainerBuilder builder = new ContainerBuilder();
            // Activator.CreateInstance needs a public parameterless constructor; OrderBy is
            // stable, so equal Orders keep finder order, and in Autofac a later registration of
            // the same service wins over an earlier one.
            foreach (IDependencyRegistrar registrar in typeFinder.FindClassesOfType<IDependencyRegistrar>()
                .Select(t => (IDependencyRegistrar)Activator.CreateInstance(t)).OrderBy(r => r.Order))
            {
                LogHelper.Info(string.Format("注册器 {0} Order={1}", registrar.GetType().FullName, registrar.Order));
                registrar.Register(builder, typeFinder);
            }
            m_current = new EngineContext(builder.Build());
            return m_current;
        }

        public T Resolve<T>()
        {
            return m_container.Resolve<T>();
        }

        /// <summary>
        /// ResolveNamed throws if nothing is registered under that name.
        /// </summary>
        public T Resolve<T>(string name)
        {
            return m_container.ResolveNamed<T>(name);
        }
    }

    /// <summary>
    /// 查找程序目录下 ValbeNex*.dll / ValbeNex*.exe 中的类
    /// </summary>
    public class AppDomainTypeFinder : ITypeFinder
    {
        private readonly string m_folder;

        public AppDomainTypeFinder(string folder)
        {
            m_folder = folder;
        }

        public IEnumerable<Type> FindClassesOfType<T>()
        {
            // Assemblies already loaded under the same simple name are skipped, so none is loaded
            // twice.
            foreach (string file in Directory.GetFiles(m_folder, "ValbeNex*.dll").Concat(Directory.GetFiles(m_folder, "ValbeNex*.exe")))
            {
                AssemblyName name = AssemblyName.GetAssemblyName(file);
                if (!AppDomain.CurrentDomain.GetAssemblies().Any(a => a.GetName().Name == name.Name))
                {
                    Assembly.Load(name);
                }
            }
            // The query is lazy and runs when the caller enumerates it; it keeps only concrete
            // classes that can be assigned to T.
            return AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name.StartsWith("ValbeNex"))
                .SelectMany(a => a.GetTypes())
                .Where(t => typeof(T).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract);
        }
    }
}
