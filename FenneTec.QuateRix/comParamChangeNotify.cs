/*
 * Carries a numeric change type code and its text description, and converts the notice to and from
 * a string through JsonHelper.
 */
using System;
using System.Runtime.Serialization;

namespace FenneTec.QuateRix 
{
    /// <summary>
    /// 通知通行模块的参数修改事件
    /// </summary>
    [Serializable]
    [DataContract]
    public class comParamChangeNotify : EntityBase
    {
        /// <summary>
        /// 修改类型
        /// </summary>
        [DataMember]
        public int changeType { get; set; }

        /// <summary>
        /// 修改类型描述
        /// </summary>
        [DataMember]
        public string changeTypeDes { get; set; }
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }
        public override void UnSerialization(ref string inBuffer)
        {
            // Empty input keeps both fields; otherwise changeType and changeTypeDes are taken
            // together, so the code and its description stay in step.
            if (inBuffer != "")
            {
                comParamChangeNotify o = NewG3.Framework.Helper.JsonHelper.Decode<comParamChangeNotify>(inBuffer);
                this.changeType = o.changeType;
                this.changeTypeDes = o.changeTypeDes;
            }
        }
    }
}
