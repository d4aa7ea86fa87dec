/*
 * Holds one device's id, integer type and integer status as a data contract; unlike the other
 * EntityBase types in these files, it overrides neither serialization method.
 */
using System;
using FenneTec.QuateRix;
using System.Runtime.Serialization;
using NewG3.Framework.Helper;

namespace FenneTec.Common.WebMaster
{
    [Serializable]
    [DataContract]
    public class comDeviceStatus:EntityBase
    {
        [DataMember]
        public string deviceId { set; get; }

        [DataMember]
        public int deviceType { set; get; }

        /// <summary>
        /// 状态
        /// </summary>
        [DataMember]
        public int status { set; get; }
        }
}
