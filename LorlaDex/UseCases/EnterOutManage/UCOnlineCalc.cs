/*
 * Forwards an updated real-time billing state to the enter manager and returns that manager's
 * success flag unchanged, adding no checks of its own.
 */
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.Task;
using LorlaDex.Entities.Utility;

namespace LorlaDex.UseCases.EnterOutManage
{
    /// <summary>
    /// 实时计费流程
    /// </summary>
    public class UCOnlineCalc
    {
        private IEnterManager m_Manager;
        public UCOnlineCalc(IEnterManager manager)
        {
            m_Manager = manager;
        }

        /// <summary>
        /// 更新实时统计的值
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        public bool UpdateOnlineCalcState(OnlineCalcState state)
        {
            return m_Manager.UpdateOnlineCalc(state);
        }
    }
}
