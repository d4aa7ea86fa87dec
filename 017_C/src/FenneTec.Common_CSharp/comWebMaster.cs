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
        public string deviceId { set; get; }

        public int deviceType { set; get; }

        /// <summary>
        /// 状态
        /// </summary>
        public int status { set; get; }
        }
}
