/*
 * Records one business node event. It holds item and sequence ids, an entry/exit type, the device
 * that reported it, the credential presented, the vehicle record, the node type and name, a time
 * string and a remark. It round-trips through JsonHelper like the other entities.
 * SerializationToBinary encodes the object. UnSerialization decodes into a temporary and copies
 * all twelve properties back, in an order that differs from the declarations but covers each one.
 */
using NewG3.Framework.Helper;
using System;
using System.Runtime.Serialization;

namespace FenneTec.QuateRix
{
    /// <summary>
    /// The class carries both the data-contract and the [Serializable] markings, so either .NET
    /// serializer can handle it alongside the JsonHelper methods below.
    /// </summary>
    [DataContract]
    [Serializable]
    public class comBizNodeInfo : EntityBase
    {

        [DataMember]
        public string itemId { get; set; }
        [DataMember]
        public string seqId { get; set; }
        [DataMember]
        public int entryExitType { get; set; }
        [DataMember]
        public UInt32 deviceId { get; set; }
        [DataMember]
        public string deviceName { get; set; }
        [DataMember]
        public enmCredentialType credentialType { get; set; }
        [DataMember]
        public string credentialNo { get; set; }
        [DataMember]
        public comVehicleInfo vehicleInfo { get; set; } 
        [DataMember]
        public enmBizNodeType nodeType { get; set; }
        [DataMember]
        public string nodeName { get; set; }
        /// <summary>
        /// Time is kept as a string, so this class enforces no format on it.
        /// </summary>
        [DataMember]
        public string time { get; set; }
        [DataMember]
        public string remark { get; set; }

       /// <summary>
        /// 设置静态对象序列化与反序列化
        /// </summary>
        /// <param name=" outBuffer "></param>
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = JsonHelper.Encode(this);
        }

        /// <summary>
        /// 反序列化静态对应
        /// </summary>
        /// <param name=" inBuffer "></param>
        public override void UnSerialization(ref string inBuffer)
        {
			// An empty buffer leaves the node unchanged.
			if (inBuffer != "")
			{
				comBizNodeInfo tmp = JsonHelper.Decode<comBizNodeInfo>(inBuffer);
				this.itemId = tmp.itemId;
				this.credentialNo = tmp.credentialNo;
				this.credentialType = tmp.credentialType;
				this.deviceId = tmp.deviceId;
				this.remark = tmp.remark;
				this.time = tmp.time;
				this.nodeName = tmp.nodeName;
				this.nodeType = tmp.nodeType;
				this.seqId = tmp.seqId;
				this.deviceName = tmp.deviceName;
				this.entryExitType = tmp.entryExitType;
				// The nested vehicle object is taken by reference from the decoded temporary, not
				// copied field by field.
				this.vehicleInfo = tmp.vehicleInfo;
			}
        }
    }
}
