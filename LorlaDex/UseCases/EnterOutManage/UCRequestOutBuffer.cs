/*
 * Passes exit-record calls straight through to an IRequestOutManager: saving a record's JSON under
 * a numeric record id, marking that record processed, and listing unprocessed records as strings.
 * It keeps no state besides the manager reference. Results, including the Boolean from
 * SaveOutRecordJson, come entirely from the manager.
 */
using System;
namespace LorlaDex.UseCases.EnterOutManage
{
    using System.Collections.Generic;
    using LorlaDex.Entities.EnterOutManage;

    /// <summary>
    /// 出场记录用例
    /// </summary>
    public class UCRequestOutBuffer
    {
        private IRequestOutManager m_RequestOutManager;

        public UCRequestOutBuffer(IRequestOutManager requestOutManager)
        {
            this.m_RequestOutManager = requestOutManager;
        }

        /// <summary>
        /// 保存到数据库
        /// </summary>
        /// <param name="recordId"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        public Boolean SaveOutRecordJson(UInt64 recordId, String json)
        {
            return this.m_RequestOutManager.SaveOutRecordJson(recordId, json);
        }

        /// <summary>
        /// 处理标志
        /// </summary>
        /// <param name="status"></param>
        /// <param name="recordId"></param>
        public void ProcessEndingUpdateFlag(Boolean status, UInt64 recordId)
        {
            // Exit records are keyed by UInt64 ids, unlike the string record ids used for entry
            // buffers.
            this.m_RequestOutManager.ProcessEndingUpdateFlag(status, recordId);
        }

        /// <summary>
        /// 获取未处理的消息
        /// </summary>
        /// <returns></returns>
        public List<string> GetListUnProcessRecord()
        {
            return this.m_RequestOutManager.GetListUnProcessRecord();
        }
    }
}
