/*
 * Registers this layer's proxies with Autofac as single instances and then runs the PRIREBEX
 * library registrars against the same builder. Because each RegisterType call is its own
 * registration, registering a type twice yields two separate singletons. For example, resolving
 * IParkingControllerProxy and ParkingControllerProxy gives different objects.
 */
namespace LorlaDex.Infrastructures.Proxy.ExternInterface
{
    using Autofac;
    using FenneTec.PRIREBEXGate;
    using FenneTec.PRIREBEXLed;
    using FenneTec.PRIREBEXParkEntities;
    using LorlaDex.Entities.EnterOutManage;
    using LorlaDex.Entities.EnterOutManage.Trustee;
    using LorlaDex.Entities.EnterOutManage.WebApi;
    using LorlaDex.Infrastructures.Utility;
    using LorlaDex.UseCases.Maintainance;
    using LorlaDex.UseCases.Task;

    public class DependencyRegistrar : IDependencyRegistrar
    {
        public void Register(ContainerBuilder builder, ITypeFinder typeFinder)
        {
            // One registration exposes both interfaces, so IParkingControllerProxy and
            // INotifyToParkingControllerProxy resolve to the same instance.
            builder.RegisterType<ParkingControllerProxy>().As<IParkingControllerProxy>()
                .As<INotifyToParkingControllerProxy>().SingleInstance();
            builder.RegisterType<WebApiProxy>().As<IWebApiProxy>().SingleInstance();
            builder.RegisterType<SyncProxy>().As<ISyncProxy>().SingleInstance();
            // This is a separate registration, so IWebApi resolves to a different WebApiProxy
            // instance than IWebApiProxy does.
            builder.RegisterType<WebApiProxy>().As<IWebApi>().SingleInstance();
            builder.RegisterType<ReceiptPrinter>().As<IReceiptPrinter>().SingleInstance();
            builder.RegisterType<ParkingControllerProxy>().As<ParkingControllerProxy>().SingleInstance();
            builder.RegisterType<VideoSourceProxy>().As<IVideoSourceProxy>().SingleInstance();
            builder.RegisterType<NotifyToCenterProxy>().As<INotifyToCenterProxy>().SingleInstance();
            builder.RegisterType<TrusteeProxy>().As<ITrusteeProxy>().SingleInstance();
            builder.RegisterType<DiscountProxy>().As<IDiscountProxy>().SingleInstance();
            builder.RegisterType<UpdateServiceProxy>().As<IUpdateServiceProxy>().SingleInstance();
            builder.RegisterType<UploadFilesProxy>().As<IUploadFileProxy>().SingleInstance();
            builder.RegisterType<RequestAuthenticationProxy>().As<IRequstAuthenticationProxy>().SingleInstance();
            //不是在框架配置使用，必须实例化，否则线程出异常
            builder.RegisterType<UCUploadLogs>().As<UCUploadLogs>().SingleInstance();

            //介体初始化
            new EntityFromCenterServerRegistrar(builder);
            // These objects are discarded straight away, so only the registrations their
            // constructors make on the builder have any effect.
            new ParkBoxDenpendencyRegistrar(builder);
            new ParkTerminalDenpendencyRegistrar(builder);
            new PRIREBEXGeteDependencyRegistrar(builder);
            new PRIREBEXLedDenpendencyRegistrar(builder);
        }

        public int Order
        {
            get
            {
                return 1;
            }
        }
    }
}
