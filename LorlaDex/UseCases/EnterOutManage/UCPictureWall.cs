/*
 * Looks up entry records for a plate that may have been misread. It first expands the plate into
 * similar candidates at the given matching precision, then asks the enter manager, resolved from
 * the container at construction, for records matching any candidate.
 */
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.Utility;
using System;
using System.Collections.Generic;

namespace LorlaDex.UseCases.EnterOutManage
{
    public class UCPictureWall
    {
        IEnterManager m_EnterManager;
        public UCPictureWall()
        {
            m_EnterManager = EnvironmentInfo.Dependency.ResolveType<IEnterManager>();
        }

        /// <summary>
        /// 根据模糊匹配度 获取相近车牌
        /// </summary>
        /// <param name="carNO"></param>
        /// <param name="recognisePrecision"></param>
        /// <returns></returns>
        public List<string> GetFuzzyCarNo(string carNO, int recognisePrecision)
        {
            return FuzzyMatchHelper.GetFuzzyCarNo(carNO, recognisePrecision);
        }


        /// <summary>
        /// 模糊查询记录
        /// </summary>
        /// <param name="CarNo">车牌号码</param>
        /// <param name="enterOutType">进出类型</param>
        /// <param name="Precision">模糊匹配度</param>
        /// <param name="outTime">时间</param>
        /// <returns></returns>
        public List<EnterInfo> GetFuzzyRecord(string CarNo, int enterOutType, int Precision, DateTime outTime)
        {

            // The candidate list comes from the fuzzy-match helper, so the query's results depend
            // on how many near plates that helper returns at this precision.
            List<string> carnoList = GetFuzzyCarNo(CarNo, Precision);
            return m_EnterManager.GetFuzzyRecord(carnoList, enterOutType, outTime);
        }


        /// <summary>
        /// 根据车牌和进场时间 查询记录
        /// </summary>
        /// <param name="CarNo"></param>
        /// <param name="EnterTime"></param>
        /// <returns></returns>
        public List<EnterInfo> GetQueryRecord(string CarNo, string EnterTime)
        {
            // The entry time is passed through as a string for the manager to interpret.
            return m_EnterManager.GetRecordByCarNoAndEnterTime(CarNo, EnterTime);
        }
    }
}
