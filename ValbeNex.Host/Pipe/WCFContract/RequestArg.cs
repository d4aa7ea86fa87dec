/*
 * Data contract for one pipe message, serialized by WCF with its command name and content as plain
 * strings.
 */
using System.Runtime.Serialization;

namespace ValbeNex.Pipe.WCFContract
{
    /// <summary>
    /// 盒子与代理之间经管道传的消息：命令（如 "7D4"，心跳为 "PipeHeart"）与内容
    /// </summary>
    [DataContract]
    public class RequestArg
    {
        [DataMember]
        public string CMD { get; set; }

        [DataMember]
        public string Content { get; set; }
    }
}
