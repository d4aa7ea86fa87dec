namespace FenneTec.QuateRix 
{
    /// <summary>
    /// 维护记录对象
    /// </summary>
    [System.Serializable]
    [System.Runtime.Serialization.DataContract]
    public class comMaintainRecord : FenneTec.QuateRix.EntityBase
    {
        /// <summary>
        /// 设备编号
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string equipId { get; set; }

        /// <summary>
        /// 事件编码
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public FenneTec.enmMaintainType eventCode { get; set; }

        /// <summary>
        /// 事件内容
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string eventContent { get; set; }

        /// <summary>
        /// 事件等级
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public FenneTec.enmMaintainLevel eventLevel { get; set; }

        /// <summary>
        /// 事件名称
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string eventName { get; set; }

        /// <summary>
        /// 发生时间
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public FenneTec.QuateRix.comUtcTime happenTime { get; set; }

        /// <summary>
        /// 维护记录ID
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string recordId { get; set; }
    }
}
