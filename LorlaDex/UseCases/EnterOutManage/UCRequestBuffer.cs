/*
 * Wraps an IRequestManager and passes every call straight through to it, with arguments and
 * results unchanged: saving an entry record buffer, marking a record processed by record id or by
 * device id, and fetching unprocessed records singly, per device for plate-less entries, or as a
 * list. It holds no state except the manager reference given to the constructor. Its behaviour on
 * null, missing or duplicate records is therefore whatever the manager does.
 */
namespace LorlaDex.UseCases.EnterOutManage
{
    using System;
    using System.Collections.Generic;
    using LorlaDex.Entities.EnterOutManage;

    /// <summary>
    /// 入场缓冲记录用例
    /// </summary>
    public class UCRequestBuffer
    {
        /// <summary>
        /// Set once in the constructor with no null check, so a null manager only fails when a
        /// method is first called.
        /// </summary>
        private IRequestManager m_RequestManager;

        public UCRequestBuffer(IRequestManager requestEnterManager)
        {
            this.m_RequestManager = requestEnterManager;
        }

        /// <summary>
        /// 保存记录到数据库
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public Boolean SaveEnterRecordJson(RecordBuffer buffer)
        {
            return this.m_RequestManager.SaveRecordJson(buffer);
        }

        /// <summary>
        /// 处理标志
        /// </summary>
        /// <param name="status"></param>
        /// <param name="recordId"></param>
        public void ProcessEndingUpdateFlag(Boolean status, String recordId)
        {
            this.m_RequestManager.ProcessEndingUpdateFlag(status, recordId);
        }

        /// <summary>
        /// 获取未处理的入场行为
        /// </summary>
        /// <returns></returns>
        public RecordBuffer GetUnProcessedRecord()
        {
            return this.m_RequestManager.GetUnProcessRecord();
        }

        /// <summary>
        /// 获取未处理的无牌车入场行为
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        public RecordBuffer GetHaveNoPlateRecord(UInt32 deviceId)
        {
            return this.m_RequestManager.GetHaveNoPlateRecord(deviceId);
        }

        /// <summary>
        /// 处理无牌车入场行为
        /// </summary>
        /// <param name="status"></param>
        /// <param name="deviceid"></param>
        public void ProcessEndingUpdateFlag(Boolean status, UInt32 deviceid)
        {
            // This overload keys the update by a UInt32 device id rather than a string record id.
            // Overload resolution chooses between the two by the type of the second argument.
            this.m_RequestManager.ProcessEndingUpdateFlag(status, deviceid);
        }

        /// <summary>
        /// 获取未处理的记录集合
        /// </summary>
        /// <returns></returns>
        public List<RecordBuffer> InitUnProcessQueue()
        {
            return this.m_RequestManager.InitUnProcessQueue();
        }
    }
}
