/*
 * Lists the device IDs a person may use for access control and converts that list to and from a
 * string through JsonHelper.
 */
using System.Runtime.Serialization;

namespace FenneTec.QuateRix 
{
    /// <summary>
    /// 人员的门禁权限
    /// </summary>
    [System.Serializable]
    [System.Runtime.Serialization.DataContract]
    public class comPersonDeviceRight:EntityBase
    {
        /// <summary>
        /// 设备ID列表
        /// </summary>
        [DataMember]
        public uint[] deviceIdList { get; set; }

        /// <summary>
        /// 人员号
        /// </summary>
        [DataMember]
        public string personNo { get; set; }
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }

        public override void UnSerialization(ref string inBuffer)
        {
            // Empty input leaves personNo and deviceIdList unchanged; null still reaches Decode.
            if (inBuffer != "")
            {
                comPersonDeviceRight o = NewG3.Framework.Helper.JsonHelper.Decode<comPersonDeviceRight>(inBuffer);
                this.personNo = o.personNo;
                // Whatever this branch does, deviceIdList ends up referring to the decoded
                // object's array, so the decoded array is used directly rather than copied element
                // by element.
                if (this.deviceIdList == null && o.deviceIdList != null)
                {
                    this.deviceIdList = new uint[o.deviceIdList.Length];
                }
                this.deviceIdList = o.deviceIdList;
            }
        }
    }
}
