using System;

namespace ValbeNex.Entities.PRIREBEXModel
{
    /// <summary>
    /// Mode holds an enumDirectionType name as text, not its number. SendTarget defaults to 0,
    /// which its comment names as the centre, so a request that never sets it targets the centre.
    /// ExcuteTime defaults to DateTime.MinValue, and every bool defaults to false. Value is object,
    /// so binary serialization through [Serializable] also needs whatever is stored there to be
    /// serializable.
    /// </summary>
    [Serializable]
    public class RequestArgs
    {
        /// <summary>
        /// 消息服务名称
        /// </summary>
        public string ServiceName { get; set; }

        /// <summary>
        /// 消息服务id(唯一)
        /// </summary>
        public string ServiceID { get; set; }

        /// <summary>
        /// 来源方JID
        /// </summary>
        public string FromUser { get; set; }

        /// <summary>
        /// 目标方JID
        /// </summary>
        public string ToUser { get; set; }

        /// <summary>
        /// 请求标识（用于相应请求）,GUID
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// 模式方式(允许值:Sync、Async、Receive),DirectionEnum枚举
        /// </summary>
        public string Mode { get; set; }

        /// <summary>
        /// Cron表达式，定时发送，用于定时任务
        /// </summary>
        public string Cron { get; set; }

        /// <summary>
        /// 单次执行时间，定时发送，用于定时任务
        /// </summary>
        public DateTime ExcuteTime { get; set; }

        /// <summary>
        /// 更新方法，该属类在DmAdapter里定义，根据该字段查找方法执行相应操作
        /// </summary>
        public string AdapterMethod { get; set; }

        /// <summary>
        /// 设备IP
        /// </summary>
        public string IP { get; set; }

        /// <summary>
        /// 被调用的设备类型
        /// </summary>
        public int DeviceType { get; set; }

        /// <summary>
        /// 调用方的设备类型
        /// </summary>
        public int CurrentDeviceType { get; set; }

        /// <summary>
        /// 调用方的设备ID
        /// </summary>
        public string CurrentDeviceID { get; set; }

        /// <summary>
        /// 是否自动（判断多个盒子谁来执行定时任务使用，用于自动化工作模式）
        /// </summary>
        public bool Auto { get; set; }

        /// <summary>
        /// 是否文件类型的发送
        /// </summary>
        public bool IsFile { get; set; }

        /// <summary>
        /// 上传时，是否需要从盒子转发
        /// </summary>
        public bool NeedToBox { get; set; }
        /// <summary>
        /// 是否广播
        /// </summary>
        public bool IsBroadcast{ get; set; }
        /// <summary>
        /// 是否实时发送通知
        /// </summary>
        public bool IsRealTime { get; set; }

        /// <summary>
        /// 数据（json传输）
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// 发送目标（0中心1云端）
        /// </summary>
        public int SendTarget { get; set; }
        /// <summary>
        /// 请求类型指令、事件、数据
        /// </summary>
        public string RequestType { get; set; }
    }

    /// <summary>
    /// Success and ResultCode are set separately; unset, Success is false and ResultCode is 0.
    /// RequesetParams keeps the request being answered, so its ID links the reply to that request.
    /// </summary>
    [Serializable]
    public class ResponseArgs
    {
        /// <summary>
        /// 请求返回是否成功
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// 返回码（根据该返回码判断是否成功）
        /// </summary>
        public int ResultCode { get; set; }

        /// <summary>
        /// 消息摘要（异常时显示）
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 请求原始参数
        /// </summary>
        public RequestArgs RequesetParams { get; set; }

        /// <summary>
        /// 结果
        /// </summary>
        public object Value { get; set; }
    }
}
