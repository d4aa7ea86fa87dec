using Autofac;
using FenneTec.QuateRix;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.EnterOutManage.Trustee;
using LorlaDex.Entities.Utility;
using LorlaDex.UseCases.EnterOutManage;

namespace LorlaDex.Adapters.CenterService
{
    /// <summary>
    /// 中心发来的请求的适配器，按命令号注册给设备 SDK
    /// </summary>
    public class CenterServerRegistrar
    {
        public void Register(ContainerBuilder builder)
        {
            builder.RegisterType<TrusteeBussinessAdapter>().Named<PRIREBEXAdapterBase>("771");
            builder.RegisterType<RemoteOperateAdapter>().Named<PRIREBEXAdapterBase>("775");
        }
    }

    /// <summary>
    /// 远程坐席（托管）的业务：交给入口、出口用例按业务类型处理
    /// </summary>
    public class TrusteeBussinessAdapter : PRIREBEXAdapterBase
    {
        public override QuateRix Process(QuateRix request)
        {
            comTrusteeshipBizParam param = request.Context as comTrusteeshipBizParam;
            if (param == null)
            {
                return new CResponse { Result = -1, ResultDescription = "托管业务内容为空" };
            }
            TrusteeBussinessInfo info = new TrusteeBussinessInfo { BussinessType = param.businessType, Data = param.data, TrusteeNo = EnvironmentInfo.BoxID.ToString() };
            EnvironmentInfo.Dependency.ResolveType<UCRequestEnter>().ProcessTrusteeBussiness(info);
            EnvironmentInfo.Dependency.ResolveType<UCRequestOut>().ProcessTrusteeBussiness(info);
            return new CResponse { Result = (int)JSIPNTResult.JSIPNT_RET_SUCCESS, Context = new comResultItemStatus { status = enmRESULT.SUCCESS } };
        }
    }

    /// <summary>
    /// 中心远程开闸
    /// </summary>
    public class RemoteOperateAdapter : PRIREBEXAdapterBase
    {
        public override QuateRix Process(QuateRix request)
        {
            comRemoteOperate operate = request.Context as comRemoteOperate;
            bool result = operate != null && EnvironmentInfo.Dependency.ResolveType<UCRemoteOperate>().RemoteOperate(new RemoteControlInfo
            {
                Command = operate.command,
                DeviceID = operate.deviceId,
                From = operate.from,
                OperateMode = operate.operateMode,
                OperatorNO = operate.operatorNo,
                PersonNO = operate.personNo,
                TrascationID = operate.trascationId
            });
            return new CResponse { Result = result ? 0 : -1, Context = new comResultItemStatus { status = result ? enmRESULT.SUCCESS : -1 } };
        }
    }
}
