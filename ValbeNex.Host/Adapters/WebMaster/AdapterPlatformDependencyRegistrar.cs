using System;
using Autofac;
using BraroLix.Framework.Prirebex;
using FenneTec.QuateRix;
using NewG3.Framework.Helper;
using ValbeNex.Entities.Core.Interface;
using ValbeNex.Entities.CMD;
using ValbeNex.Adapters.WebMaster.Down;
using ValbeNex.Adapters.WebMaster.Upload;

namespace ValbeNex.Adapters.WebMaster
{
    /// <summary>
    /// 注册网管下发和上传适配器
    /// </summary>
    public class AdapterPlatformDependencyRegistrar : IDependencyRegistrar
    {
        /// <summary>
        /// Register services and interfaces
        /// </summary>
        /// <param name="builder">Container builder</param>
        /// <param name="typeFinder">Type finder</param>
        public void Register(ContainerBuilder builder, ITypeFinder typeFinder)
        {
            #region 下发--处理各种请求

            //下发--下发阈值通知
            builder.RegisterType<DownThresholdConfigAdapter>().As<PRIREBEXAdapterBase>()
                .Named<PRIREBEXAdapterBase>(CommCmd.Down.DownThresholdConfig);

            //下发--盒子升级通知
            builder.RegisterType<DownLorlaDexUpdateAdapter>().As<PRIREBEXAdapterBase>()
                .Named<PRIREBEXAdapterBase>(CommCmd.Down.DownLorlaDexUpdate);

            //下发--盒子重启通知
            builder.RegisterType<DownLorlaDexRestartAdapter>().As<PRIREBEXAdapterBase>()
                .Named<PRIREBEXAdapterBase>(CommCmd.Down.DownLorlaDexRestart);

            #endregion
            #region 上传--上传各种消息

            //上传--上传节点信息
            builder.RegisterType<UploadBusinessNodeAdapter>().As<IWork>()
                .Named<IWork>(CommCmd.Upload.uploadBussinessNode);

            //上传--网络、软硬件异常事件记录
            builder.RegisterType<UploadNetworkEventAdapter>().As<IWork>()
                .Named<IWork>(CommCmd.Upload.uploadNetworkEvent);

            //上传--获取盒子的阈值
            builder.RegisterType<UploadThresholdRequestAdapter>().As<IWork>()
                .Named<IWork>(CommCmd.Upload.uploadThresholdRequest);

            //上传--上传运行状态
            builder.RegisterType<UploadStatusAdapter>().As<IWork>()
                .Named<IWork>(PrirebexCmd.CommondCmd.Head7D7.ToString());

            //上传--上报版本更新信息
            builder.RegisterType<UploadVersionUpdateInfoAdapter>().As<IWork>()
                .Named<IWork>(CommCmd.Upload.uploadVersionUpdateInfo);

            #endregion
            #region 下发--快照

            //下发--下发获取快照指令
            builder.RegisterType<DownEquipmentSnapshotAdapter>().As<PRIREBEXAdapterBase>()
                .Named<PRIREBEXAdapterBase>(CommCmd.Down.DownEquipmentSnapshot);

            #endregion

        }

        /// <summary>
        /// Gets order of this dependency registrar implementation
        /// </summary>
        public int Order{get{return 0;}}
    }
}
