/*
 * Records vehicle entries, exits, bills and upload tasks by handing them to data managers resolved
 * from the dependency container when the object is built. The add methods turn a positive manager
 * return into true. GetRecordID makes record identifiers from the box ID under a lock, and
 * CheckCarNO validates plate text against a fixed pattern.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.Task;
using LorlaDex.Entities.Utility;

using NewG3.Framework.Helper;

namespace LorlaDex.UseCases.EnterOutManage
{
    public class UCEnterOutRecord
    {
        #region Members
        private IEnterManager m_EnterRec;
        private IOutInfoManager m_OutRec;
        private ITaskDataManager m_TaskDatamanager;
        private AbsBillManage m_BillRec;
        /// <summary>
        /// The lock belongs to the instance, so only GetRecordID calls on the same UCEnterOutRecord
        /// are serialized.
        /// </summary>
        private Object lockobj = new Object();

        private static string m_StrRegCarNo = @"^(WJ|[\u4E00-\u9FA5])[a-zA-Z]{1}[0-9A-HJ-NP-Z]{4,5}[0-9A-HJ-NP-Z\u4E00-\u9FA5]$|^WJ[0-9a-zA-Z\u4E00-\u9FA5]{2,3}[0-9A-HJ-NP-Z]{4}$";
        #endregion

        //初始化进出场记录类 并创建进出场数据操作接口
        public UCEnterOutRecord()
        {
            // All four managers are resolved once here, so their registrations must exist before
            // construction.
            m_EnterRec = EnvironmentInfo.Dependency.ResolveType<IEnterManager>();
            m_OutRec = EnvironmentInfo.Dependency.ResolveType<IOutInfoManager>();
            m_TaskDatamanager = EnvironmentInfo.Dependency.ResolveType<ITaskDataManager>();
            m_BillRec = EnvironmentInfo.Dependency.ResolveType<AbsBillManage>();
        }

        /// <summary>
        /// 添加一条入场记录
        /// </summary>
        /// <returns></returns>
        public bool AddEnterRec(EnterInfo Rec)
        {
            Boolean bReg = false;
            if (Rec != null)
            {
                // An already entered credential returns false before Add, so false can mean null
                // input, a duplicate or a failed insert.
                if (m_EnterRec.CheckEntered(Rec.Credential.Type, Rec.Credential.No))
                {
                    return bReg;
                }

                int resultValue = m_EnterRec.Add(Rec);
                if (resultValue > 0)
                {
                    bReg = true;
                }
            }
            return bReg;
        }
        /// <summary>
        /// 添加一条出场记录
        /// </summary>
        /// <param name="info">出场记录信息</param>
        /// <returns></returns>
        public bool AddOutRec(OutInfo info)
        {
            Boolean bRet = false;

            // Unlike AddEnterRec, no duplicate check is made before adding an exit.
            if (info != null)
            {
                int resultValue = m_OutRec.Add(info);
                if (resultValue > 0)
                {
                    bRet = true;
                }
            }

            return bRet;
        }
        /// <summary>
        /// 添加一条收费记录
        /// </summary>
        /// <param name="info">收费记录信息</param>
        /// <returns></returns>
        public bool AddBill(Bill info)
        {
            Boolean ret = false;

            if (info != null)
            {
                ret = m_BillRec.Add(info) > 0;
            }

            return ret;
        }
        /// <summary>
        /// 添加一条任务条目
        /// </summary>
        /// <param name="Req">出入场请求中的正文</param>
        /// <param name="BusinessType">出入场请求中的Operation属性,三个字母</param>
        /// <param name="ID">一条任务对应的ID,此ID与EnterRec和OutRec记录ID相对应</param>
        /// <param name="DataType"></param>
        /// <returns></returns>
        public int AddData(string Req, string BusinessType, string ID, int DataType)
        {
            return m_TaskDatamanager.AddData(Req, BusinessType, ID, DataType);
        }
        
        public bool SetWasGone(string EnterID)
        {
            // True only when the manager reports a positive count.
            return m_EnterRec.SetWasGone(EnterID) > 0;
        }

        /// <summary>
        /// 保存一条同步到的入场记录
        /// </summary>
        /// <param name="info">入场记录信息</param>
        /// <returns>保存成功就返回TRUE，反之FALSE</returns>
        public bool SaveSyncEnterRecord(EnterInfo info)
        {
            return m_EnterRec.SaveSyncEnterRecord(info);
        }

        /// <summary>
        /// 保存一条同步到的出场记录
        /// </summary>
        /// <param name="info">出场记录信息</param>
        /// <returns>保存成功就返回TRUE，反之FALSE</returns>
        public bool SaveSyncOutRecord(OutInfo info)
        {
            return m_OutRec.SaveSyncOutRecord(info);
        }

        /// <summary>
        /// 保存一条同步到的收费记录
        /// </summary>
        /// <param name="info">收费记录信息</param>
        /// <returns></returns>
        public bool SaveSyncChargeRecord(Bill info)
        {
            return m_BillRec.SaveSyncChargeRecord(info);
        }
        /// <summary>
        /// 获取已支付完成的收费记录
        /// </summary>
        /// <param name="EnterRecID">入场记录标识</param>
        /// <returns></returns>
        public List<Bill> GetChargeRecordByEnterID(string EnterRecID)
        {
            // Delegates to GetPaidBills, so unpaid bills for the entry are not returned.
            return m_BillRec.GetPaidBills(EnterRecID);
        }

        /// <summary>
        /// 统计未上传的记录的条数
        /// </summary>
        /// <returns></returns>
        public int ReadRecordCountNoUpload()
        {
            return m_TaskDatamanager.ReadRecordCountNoUpload();
        }

        /// <summary>
        /// 查找与车牌号相同的在场车信息
        /// </summary>
        /// <param name="plate"></param>
        /// <returns></returns>
        public List<EnterInfo> FrontBackLastIllegibilitySearch(string plate, string logo, string breed, string color, string inTime)
        {
            return m_EnterRec.FrontBackLastIllegibilitySearch(plate, logo, breed, color, inTime);
        }
        
        /// <summary>
        /// 查找在场没有车牌车辆信息
        /// </summary>
        /// <returns></returns>
        public List<EnterInfo> GetNoPlate()
        {
            return m_EnterRec.GetNoPlate();
        }

        /// <summary>
        /// 产生记录流水号
        /// </summary>
        /// <returns>入场记录唯一标识</returns>
        public string GetRecordID()
        {
            String StrRetValue = String.Empty;

            lock (lockobj)
            {
                // The box ID becomes at least eight uppercase hex digits used as the prefix, e.g.
                // 255 gives 000000FF.
                StrRetValue = StringHelper.GetUniqueId(EnvironmentInfo.BoxID.ToString("X8"));
            }

            return StrRetValue;
        }
        /// <summary>
        /// 检测车牌是否符合规则
        /// </summary>
        /// <param name="CarNO">车牌号</param>
        /// <returns>True符合，false不符合</returns>
        public static bool CheckCarNO(string CarNO)
        {
            bool RetValue = false;
            if (!string.IsNullOrEmpty(CarNO))
            {
                // Null, empty and strings of up to six characters return false without running the
                // regex; a CJK character, then A, then 12345 is seven characters and matches the
                // first form.
                if (CarNO.Length > 6)
                {
                    RetValue = Regex.IsMatch(CarNO, m_StrRegCarNo);
                }
            }
            return RetValue;
        }
    }
}
