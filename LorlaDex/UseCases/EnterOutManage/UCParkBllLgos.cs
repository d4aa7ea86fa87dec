using System;
using LorlaDex.Entities.EnterOutManage;

namespace LorlaDex.UseCases.EnterOutManage
{
    public class UCParkBllLgos
    {


        private IParkBllLogsManager m_parkBllLogsManger;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="parkBllLogsManager">调动日志管理对象</param>
        public UCParkBllLgos(IParkBllLogsManager parkBllLogsManager)
        {
            m_parkBllLogsManger = parkBllLogsManager;
        }

        /// <summary>
        /// 获取计算信息
        /// </summary>
        /// <param name="plate">车牌号码</param>
        /// <param name="optdate">操作时间</param>
        /// <param name="type">进场还是出场</param>
        /// <returns></returns>
        public string GetLosg(string plate,DateTime  optdate , int type)
        {
            string BllLogs = "";
            switch(type)
            {
                //进场
                case 0:
                    BllLogs = m_parkBllLogsManger.GetLogs(plate, optdate, SearchParkBillLogs.Enter);
                    break;
                //出场
                case 1:
                    BllLogs = m_parkBllLogsManger.GetLogs(plate, optdate, SearchParkBillLogs.Out);
                    break;
            }
            return BllLogs;
        }
     
    }
}
