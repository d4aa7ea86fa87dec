/*
 * Looks up the stored calculation logs for a plate at a given operation time, choosing either the
 * entry log or the exit log.
 */
using System;
using LorlaDex.Entities.EnterOutManage;

namespace LorlaDex.UseCases.EnterOutManage
{
    public class UCParkBllLogs
    {


        private IParkBllLogsManager m_parkBllLogsManager;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="parkBllLogsManager">调动日志管理对象</param>
        public UCParkBllLogs(IParkBllLogsManager parkBllLogsManager)
        {
            m_parkBllLogsManager = parkBllLogsManager;
        }

        /// <summary>
        /// 获取计算信息
        /// </summary>
        /// <param name="plate">车牌号码</param>
        /// <param name="optdate">操作时间</param>
        /// <param name="type">进场还是出场</param>
        /// <returns></returns>
        public string GetLogs(string plate,DateTime  optdate , int type)
        {
            string BllLogs = "";
            // Type 0 reads the entry log and type 1 the exit log; any other value skips the lookup
            // and returns the empty string.
            switch(type)
            {
                //进场
                case 0:
                    BllLogs = m_parkBllLogsManager.GetLogs(plate, optdate, SearchParkBillLogs.Enter);
                    break;
                //出场
                case 1:
                    BllLogs = m_parkBllLogsManager.GetLogs(plate, optdate, SearchParkBillLogs.Out);
                    break;
            }
            return BllLogs;
        }
     
    }
}
