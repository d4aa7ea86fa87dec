/*
 * Registers the single main window instance in the container under every view interface the use
 * cases resolve, so they all share one form.
 */
using Autofac;
using LorlaDex.Infrastructures.Utility;
using LorlaDex.UseCases.EnterOutManage;
using LorlaDex.UseCases.EnterOutManage.IView;

namespace LorlaDex.Infrastructures.View.Main
{
    /// <summary>
    /// 主窗口作为用例要的各界面（消息通知 "lorladex" 等）
    /// </summary>
    public class ViewDependencyRegistrar : IDependencyRegistrar
    {
        public void Register(ContainerBuilder builder, ITypeFinder typeFinder)
        {
            // Program.MainWindow must already be set when the container is built, or the instance
            // registered here is null.
            builder.RegisterInstance(Program.MainWindow).Named<INotifyMsg>("lorladex").As<INotifyMsg>()
                .As<INotifyWhenTrustee>().As<INotifyMessage>().As<IShowServerStatus>().As<IShowParkingPlaceView>()
                .As<IDeviceMonitorView>().As<IVideoView>().As<IChargeView>().As<IViewTrustee>().As<IViewCancelTrustee>();
        }

        public int Order
        {
            get { return 3; }
        }
    }
}
