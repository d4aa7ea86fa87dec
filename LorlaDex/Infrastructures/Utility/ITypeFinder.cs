/*
 * Finds concrete classes implementing a given type across the program's own assemblies.
 * GetAssemblies first loads any LorlaDex*.dll or LorlaDex*.exe in the folder that is not yet
 * loaded, matched by simple name. FindClassesOfType then scans every type of the loaded assemblies
 * whose name starts with LorlaDex.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace LorlaDex.Infrastructures.Utility
{
    /// <summary>
    /// 在盒子的程序集里查找实现某类型的类
    /// </summary>
    public interface ITypeFinder
    {
        IEnumerable<Type> FindClassesOfType<T>();
    }

    /// <summary>
    /// 查找程序目录下 LorlaDex*.dll / LorlaDex*.exe（盒子的程序集与插件）中的类
    /// </summary>
    public class AppDomainTypeFinder : ITypeFinder
    {
        private readonly string m_folder;

        public AppDomainTypeFinder(string folder)
        {
            m_folder = folder;
        }

        public IList<Assembly> GetAssemblies()
        {
            foreach (string file in Directory.GetFiles(m_folder, "LorlaDex*.dll").Concat(Directory.GetFiles(m_folder, "LorlaDex*.exe")))
            {
                AssemblyName name = AssemblyName.GetAssemblyName(file);
                // Files whose assembly name is already in the AppDomain are skipped, so repeated
                // calls load no duplicates.
                if (!AppDomain.CurrentDomain.GetAssemblies().Any(a => a.GetName().Name == name.Name))
                {
                    Assembly.Load(name);
                }
            }
            return AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name.StartsWith("LorlaDex")).ToList();
        }

        public IEnumerable<Type> FindClassesOfType<T>()
        {
            // The result is lazy: the folder is scanned only when it is enumerated, and again on
            // each enumeration.
            return GetAssemblies().SelectMany(a => a.GetTypes())
                .Where(t => typeof(T).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract);
        }
    }
}
