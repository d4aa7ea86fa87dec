/*
 * Wraps a protocol timestamp as one text field; only members marked DataMember take part in
 * data-contract serialization.
 */
using System.Runtime.Serialization;

namespace FenneTec.QuateRix
{
    /// <summary>
    /// 协议时间，文本格式 yyyy-MM-dd HH:mm:ss
    /// </summary>
    [DataContract]
    public class comUtcTime
    {
        [DataMember]
        public string time { get; set; }

        public comUtcTime()
        {
        }

        public comUtcTime(string time)
        {
            this.time = time;
        }
    }
}
