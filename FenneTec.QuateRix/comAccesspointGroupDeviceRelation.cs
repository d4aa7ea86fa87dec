/*
 * Links one area Guid to one device Guid and round-trips the pair through a string:
 * SerializationToBinary encodes the whole object with JsonHelper, and UnSerialization decodes into
 * a temporary and copies both ids onto this instance.
 */
using System;
using System.Runtime.Serialization;
using FenneTec.QuateRix;
using NewG3.Framework.Helper;

namespace FenneTec.QuateRix
{
    [DataContract]
    public class comAccesspointGroupDeviceRelation : EntityBase
    {
        /// <summary>
        /// 区域Id
        /// </summary>
        [DataMember]
        public Guid areaId { set; get; }

        /// <summary>
        /// 设备Id
        /// </summary>
        [DataMember]
        public Guid deviceId { set; get; }

        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = JsonHelper.Encode<comAccesspointGroupDeviceRelation>(this);
        }
        public override void UnSerialization(ref string inBuffer)
        {
            // An empty buffer leaves both ids as they were; any other buffer overwrites both with
            // whatever the decoded object holds.
            if (inBuffer != "")
            {
                comAccesspointGroupDeviceRelation tmpData = JsonHelper.Decode<comAccesspointGroupDeviceRelation>(inBuffer);

                this.areaId = tmpData.areaId;
                this.deviceId = tmpData.deviceId;
            }
        }
    }
}
