/*
 * Carries out a remote gate command sent to a device. It finds the parking controller by ID and
 * asks the controller proxy to perform the operation. Only when the proxy reports success does it
 * record the pass through the entry or exit flow, chosen by the device's direction.
 */
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.OperatorManage;
using LorlaDex.Entities.Maintainance;
using LorlaDex.UseCases.EnterOutManage;

namespace LorlaDex.UseCases.EnterOutManage
{
    public class UCRemoteOperate
    {
        IParkingControllerProxy m_Proxy;
        IDeviceInfoManager m_Manager;
        IOperator m_OP;
        IEnterManager m_Enter;
        IOutInfoManager m_Out;
        UCRequestEnter m_UCEnter;
        UCRequestOut m_UCOut;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="proxy">停车场控制机的代理</param>
        /// <param name="manager">设备管理关于入场出场的代理</param>
        /// <param name="OP">操作员信息</param>
        /// <param name="enter">远程控制进车</param>
        /// <param name="ucout">远程控制出车</param>
        public UCRemoteOperate(IParkingControllerProxy proxy, IDeviceInfoManager manager, IOperator OP, UCRequestEnter enter, UCRequestOut ucout)
        {
            m_Proxy = proxy;
            m_Manager = manager;
            m_OP = OP;
            m_UCEnter = enter;
            m_UCOut = ucout;
        }

        /// <summary>
        /// 进出场远程控制
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public bool RemoteOperate(RemoteControlInfo info)
        {
            // The full controller list is fetched and searched on each call; an unknown device ID
            // returns false without contacting the proxy.
            ParkingController pc = m_Manager.GetAllParkingControllers().Find(x => x.ID == info.DeviceID);
            if (pc != null)
            {
                bool bResult = m_Proxy.RemoteOperate(pc, info);
                if (bResult)
                {
                    // Devices typed as entry or as both entry and exit go through the entry flow;
                    // every other type goes through the exit flow.
                    if (pc.EnterOutType == EnumDeviceEntryType.Enter || pc.EnterOutType == EnumDeviceEntryType.BothEnterOut)
                        this.m_UCEnter.RemoteOperateEnter(info, pc);
                    else
                        this.m_UCOut.RemoteOperateOut(info, pc);
                }
                return bResult;
            }
            return false;
        }
    }
}
