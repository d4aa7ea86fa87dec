using Autofac;

namespace LorlaDex.Infrastructures.Utility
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
    /// 启动任务：容器建好后按 Order 从小到大执行
    /// </summary>
    public interface IStartupTask
    {
        void Execute();

        int Order { get; }
    }
}
