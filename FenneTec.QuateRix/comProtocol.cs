/*
 * Data shapes for the device protocol: device identity, reply status items, nameplate and
 * registration data from a device search, requests to change a device or host IP, PSAM card
 * content and numbers, CPU identifiers, signature files, a sub-device IP pool and threshold
 * settings. The classes hold no logic. Every class except comMachineInfo derives from EntityBase,
 * and comMachineInfo appears as a property of comRegData. Only comThresholdConfig is marked for
 * data-contract serialization, so under DataContractSerializer it writes just its three DataMember
 * properties. The other classes have no attribute, so that serializer would write all of their
 * public read-write properties.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace FenneTec.QuateRix
{
    // 设备协议的其余实体

    /// <summary> 设备标识 </summary>
    public class comDeviceIdInfo : EntityBase
    {
        public uint deviceId { get; set; }
        public string deviceName { get; set; }
        public string mac { get; set; }
    }

    /// <summary> 应答结果项：状态、说明、内容 </summary>
    public class comResultItemStatus : EntityBase
    {
        public int status { get; set; }
        public string message { get; set; }
        /// <summary>
        /// Typed as object, so the runtime type of whatever is stored decides what a serializer
        /// writes, and a receiver cannot learn its shape from this class.
        /// </summary>
        public object context { get; set; }
    }

    /// <summary> 多条应答结果 </summary>
    public class comResultItemStatusList : EntityBase
    {
        /// <summary>
        /// Has no initializer, so it stays null until a caller assigns a list.
        /// </summary>
        public List<comResultItemStatus> ResultItemList { get; set; }
    }

    /// <summary> 设备铭牌信息 </summary>
    public class comMachineInfo
    {
        public string mac { get; set; }
        public string[] mac2 { get; set; }
        public string name { get; set; }
        public int type { get; set; }
        public string sn { get; set; }
        public string hardwareVersion { get; set; }
        public string softwareVersion { get; set; }
        public string manufacturer { get; set; }
        public comUtcTime productDate { get; set; }
        public string company { get; set; }
        public string model { get; set; }
        public string summary { get; set; }
    }

    /// <summary> 设备搜索应答的注册信息 </summary>
    public class comRegData : EntityBase
    {
        public comMachineInfo machineInfo { get; set; }
        public uint parentId { get; set; }
        public int registerState { get; set; }
        public string deviceIp { get; set; }
        public string netMask { get; set; }
        public string gatewayIp { get; set; }
        public string namePlateDna { get; set; }
        public string cpuId { get; set; }
    }

    /// <summary> 修改设备 IP </summary>
    public class comIpParameter : EntityBase
    {
        public string deviceIp { get; set; }
        public string gatewayIp { get; set; }
        public string mac { get; set; }
        public string netMask { get; set; }
        /// <summary>
        /// A raw uint here, whereas comMasterIp types its own type field as enmDeviceType.
        /// </summary>
        public uint type { get; set; }
    }

    /// <summary> 修改设备主机 IP </summary>
    public class comMasterIp : EntityBase
    {
        public string mac { get; set; }
        public string masterIp { get; set; }
        /// <summary>
        /// enmDeviceType declares no named members, so any value is carried only as its number.
        /// </summary>
        public enmDeviceType type { get; set; }
    }

    /// <summary> PSAM 卡认证内容 </summary>
    public class comPsamCardContent : EntityBase
    {
        public string cardContent { get; set; }
        public uint deviceId { get; set; }
        public int authResult { get; set; }
        public string namePlateDna { get; set; }
    }

    /// <summary> PSAM 卡号 </summary>
    public class comPsamCardNoInfo : EntityBase
    {
        public string authCardNo { get; set; }
        public uint deviceId { get; set; }
        public string mainCardNo { get; set; }
    }

    /// <summary> 设备 CPU 标识 </summary>
    public class comCpuId : EntityBase
    {
        public string bluetoothAddress { get; set; }
        public string cpuId { get; set; }
        public uint deviceId { get; set; }
        public string mac { get; set; }
    }

    /// <summary> 签名文件 </summary>
    public class comSignFileContent : EntityBase
    {
        public uint deviceId { get; set; }
        public string signName { get; set; }
        public string signContent { get; set; }
    }

    /// <summary> 子设备 IP 池 </summary>
    public class comSubDeviceIpPoolInfo : EntityBase
    {
        /// <summary>
        /// Null until assigned, like ResultItemList.
        /// </summary>
        public List<string> ipList { get; set; }
    }

    /// <summary> 阈值配置 </summary>
    [DataContract]
    public class comThresholdConfig : EntityBase
    {
        /// <summary>
        /// Under data-contract serialization, a property added to this class is skipped unless it
        /// also carries DataMember.
        /// </summary>
        [DataMember]
        public enmThresholdType paramType { get; set; }
        [DataMember]
        public int value { get; set; }
        [DataMember]
        public string serverType { get; set; }
    }
}
