/*
 * Base for protocol entities that write themselves to JSON text and fill themselves back from it;
 * subclasses may override either direction.
 */
using Newtonsoft.Json;

namespace FenneTec.QuateRix
{
    /// <summary>
    /// 协议实体基类：实体自己序列化为 JSON 文本，或从 JSON 文本还原。
    /// 多数实体自己重写；未重写的（如 comMaintainRecord）按自身属性整体序列化/还原
    /// </summary>
    public abstract class EntityBase
    {
        public virtual void SerializationToBinary(out string outBuffer)
        {
            outBuffer = JsonConvert.SerializeObject(this);
        }

        public virtual void UnSerialization(ref string inBuffer)
        {
            // An empty buffer leaves every property as it was.
            if (inBuffer != "")
            {
                JsonConvert.PopulateObject(inBuffer, this);
            }
        }
    }
}
