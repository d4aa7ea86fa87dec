/*
 * Contracts for start-up registration: each registrar adds its types to the shared
 * ContainerBuilder, Order fixes the call sequence, and the type finder lets a registrar locate the
 * implementations to register.
 */
using Autofac;
using System;
using System.Collections.Generic;

namespace ValbeNex.Entities.Core.Interface
{
    /// <summary>
    /// 依赖注册器：引擎按 Order 从小到大调用，把各层的类型注册进同一个容器
    /// </summary>
    public interface IDependencyRegistrar
    {
        void Register(ContainerBuilder builder, ITypeFinder typeFinder);

        int Order { get; }
    }

    /// <summary>
    /// 在代理的程序集里查找实现某类型的类
    /// </summary>
    public interface ITypeFinder
    {
        IEnumerable<Type> FindClassesOfType<T>();
    }
}
