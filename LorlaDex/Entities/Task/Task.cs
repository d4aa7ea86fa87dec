using System.Collections.Generic;

namespace LorlaDex.Entities.Task
{
    /// <summary>
    /// 待同步的任务：一条未能送达的报文（CRequest 的 JSON），业务类型以 "_UP" 结尾的送中心，以 "_DOWN" 结尾的下发控制机
    /// </summary>
    public class TaskData
    {
        public int ID { get; set; }

        public string Req { get; set; }

        public string BusinessType { get; set; }

        public string DataID { get; set; }

        public int DataType { get; set; }
    }

    public interface ITaskDataManager
    {
        int AddData(string req, string businessType, string id, int dataType);

        int ReadRecordCountNoUpload();

        /// <summary> 业务类型以 suffix 结尾、尚未处理的任务 </summary>
        List<TaskData> GetUnProcessedData(string suffix);

        bool SetProcessed(int id);
    }
}
