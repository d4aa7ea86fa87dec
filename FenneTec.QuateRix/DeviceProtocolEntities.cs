/*
 * Defines the message entities, each a [DataContract] subclass of EntityBase that converts itself
 * to and from a string by overriding SerializationToBinary and UnSerialization.
 * SerializationToBinary hands the whole instance to JsonHelper.Encode and returns the string
 * through its out parameter. UnSerialization decodes the string into a temporary instance of the
 * same type and copies its members onto the existing object, so the caller's reference is filled
 * in place. Several entities nest others: comCpuStatusSnap inside comDeviceStatusSnap, and
 * comDeviceInfo inside comDeviceParams. The decode side of those containers assigns the nested
 * objects by reference and does not copy them.
 */
namespace FenneTec.QuateRix
{
    using System;
    using System.Runtime.Serialization;

    // extend entity base class

    [DataContract, Serializable]
    public class comRemoteOperateExtend : EntityBase
    {
        /// <summary>
        /// Remote-operation record made only of ints and strings, so decoding it shares no nested
        /// objects; no range checks tie startFloor, endFloor and direction together.
        /// </summary>
        [DataMember]
        public int openCount { get; set; }
        [DataMember]
        public int personCount { get; set; }
        [DataMember]
        public string Reason { get; set; }
        [DataMember]
        public int thingCount { get; set; }
        [DataMember]
        public string thingName { get; set; }
        [DataMember]
        public int withThing { get; set; }
        [DataMember]
        public int startFloor { get; set; }
        [DataMember]
        public int endFloor { get; set; }
        [DataMember]
        public int direction { get; set; }

        /// <summary>
        /// Passes the instance itself, not a chosen subset of members, to JsonHelper.Encode;
        /// despite the method name the result is a string, and the out parameter is set on the only
        /// path, as C# requires.
        /// </summary>
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }

        /// <summary>
        /// Fills this existing object rather than returning a new one, so any holder of this
        /// reference sees the decoded values; inBuffer is taken by ref but never reassigned, so the
        /// caller's variable is left as it was.
        /// </summary>
        public override void UnSerialization(ref string inBuffer)
        {
            // Only the exact empty string is skipped, and then every member keeps its prior value;
            // a null or whitespace-only buffer is not equal to "" and goes on to Decode.
            if (inBuffer != "")
            {
                // The decoded instance is only a source to copy from; the lines below copy all
                // nine members, so adding a [DataMember] means adding a copy line here too, or the
                // new member silently keeps its old value.
                comRemoteOperateExtend tmpOut = NewG3.Framework.Helper.JsonHelper.Decode<comRemoteOperateExtend>(inBuffer);
                this.openCount = tmpOut.openCount;
                this.personCount = tmpOut.personCount;
                this.Reason = tmpOut.Reason;
                this.thingCount = tmpOut.thingCount;
                this.thingName = tmpOut.thingName;
                this.withThing = tmpOut.withThing;
                this.startFloor = tmpOut.startFloor;
                this.endFloor = tmpOut.endFloor;
                this.direction = tmpOut.direction;
            }
        }

    }
    /// <summary>
    /// Notification about a data check on one device, carrying its result and a file path;
    /// checkType, timestamp and transactionId have the same names and types as in comCheckRequest.
    /// </summary>
    [DataContract, Serializable]
    public class comCheckNotify : EntityBase
    {
        /// <summary>
        /// UInt32 covers 0 to 4294967295, so a device id cannot be negative in any entity that uses
        /// this type for it.
        /// </summary>
        [DataMember]
        public UInt32 deviceId { get; set; }

        [DataMember]
        public enmDataCheckType checkType { get; set; }

        /// <summary>
        /// Plain int; the code gives no meaning to particular result values.
        /// </summary>
        [DataMember]
        public int result { get; set; }

        [DataMember]
        public string filePath { get; set; }

        [DataMember]
        public long timestamp { get; set; }

        [DataMember]
        public string transactionId { get; set; }

        /// <summary>
        /// Same pattern as the other entities: the whole object goes to JsonHelper.Encode and the
        /// string comes back through outBuffer.
        /// </summary>
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }

        public override void UnSerialization(ref string inBuffer)
        {
            // With "" the object is left untouched; any other string, null included, reaches
            // Decode.
            if (inBuffer != "")
            {
                // All six members are copied from the decoded instance; filePath and transactionId
                // are string references, and assigning them shares the decoded strings.
                comCheckNotify tmpOut = NewG3.Framework.Helper.JsonHelper.Decode<comCheckNotify>(inBuffer);
                this.deviceId = tmpOut.deviceId;
                this.checkType = tmpOut.checkType;
                this.result = tmpOut.result;
                this.filePath = tmpOut.filePath;
                this.timestamp = tmpOut.timestamp;
                this.transactionId = tmpOut.transactionId;
            }
        }
    }

    /// <summary>
    /// Request to check data on a device, carrying the check type, a timestamp, a transaction id
    /// and an HTTP address string.
    /// </summary>
    [DataContract, Serializable]
    public class comCheckRequest : EntityBase
    {
        [DataMember]
        public UInt32 deviceId { get; set; }

        [DataMember]
        public enmDataCheckType checkType { get; set; }

        [DataMember]
        public long timestamp { get; set; }

        [DataMember]
        public string transactionId { get; set; }

        /// <summary>
        /// Stored as a free-form string; nothing here parses or validates it as an address.
        /// </summary>
        [DataMember]
        public string httpIp { get; set; }

        /// <summary>
        /// 实体序列化成一段二进制数据
        /// </summary>
        /// <param name="outBuffer">返回序列化的二进制数据</param>
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }

        /// <summary>
        /// 从字符串反序列化成实体类
        /// </summary>
        /// <param name="inBuffer">输入实体二进制数据</param>
        public override void UnSerialization(ref string inBuffer)
        {
            // Example: an empty buffer returns at once with deviceId, checkType and the rest
            // unchanged; any non-empty buffer replaces all five members.
            if (inBuffer != "")
            {
                comCheckRequest tmpOut = NewG3.Framework.Helper.JsonHelper.Decode<comCheckRequest>(inBuffer);
                this.deviceId = tmpOut.deviceId;
                this.checkType = tmpOut.checkType;
                this.timestamp = tmpOut.timestamp;
                this.transactionId = tmpOut.transactionId;
                this.httpIp = tmpOut.httpIp;
            }
        }
    }

    /// <summary>
    /// Check result carrying a UInt32 checksum; unlike comCheckNotify and comCheckRequest it has no
    /// transactionId member.
    /// </summary>
    [DataContract, Serializable]
    public class comCheckResult : EntityBase
    {

        [DataMember]
        public UInt32 deviceId { get; set; }
        [DataMember]
        public enmDataCheckType checkType { get; set; }
        [DataMember]
        public long timestamp { get; set; }
        /// <summary>
        /// Unsigned 32-bit value; how it is computed is not shown here.
        /// </summary>
        [DataMember]
        public UInt32 checkSum { get; set; }


        /// <summary>
        /// 实体序列化成一段二进制数据
        /// </summary>
        /// <param name="outBuffer">返回序列化的二进制数据</param>
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }

        /// <summary>
        /// 从字符串反序列化成实体类
        /// </summary>
        /// <param name="inBuffer">传入的二进制数据</param>
        public override void UnSerialization(ref string inBuffer)
        {
            if (inBuffer != "")
            {
                // The copy order differs from the declaration order, which has no effect because
                // each assignment sets a separate property.
                comCheckResult tmpOut = NewG3.Framework.Helper.JsonHelper.Decode<comCheckResult>(inBuffer);
                this.deviceId = tmpOut.deviceId;
                this.checkType = tmpOut.checkType;
                this.checkSum = tmpOut.checkSum;
                this.timestamp = tmpOut.timestamp;
            }
        }
    }
    /// <summary>
    /// Carries only [DataContract]. [Serializable] is not inherited from EntityBase, so unlike most
    /// siblings this type is not marked for runtime binary serialization.
    /// </summary>
    [DataContract]
    public class comCheckNewVersion : EntityBase
    {
        [DataMember]
        public UInt32 deviceId { get; set; }

        [DataMember]
        public string filePath { get; set; }

        [DataMember]
        public string versionNo { get; set; }

        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }

        /// <summary>
        /// 从字符串反序列化成实体类
        /// </summary>
        /// <param name="inBuffer"></param>
        public override void UnSerialization(ref string inBuffer)
        {
            if (inBuffer != "")
            {
                // Copies filePath, versionNo and deviceId, which are all three declared members.
                comCheckNewVersion tmpOut = NewG3.Framework.Helper.JsonHelper.Decode<comCheckNewVersion>(inBuffer);
                this.filePath = tmpOut.filePath;
                this.versionNo = tmpOut.versionNo;
                this.deviceId = tmpOut.deviceId;
            }
        }
    }

    /// <summary>
    /// Clear request naming a device and the kind of data to clear, given as an enmClearDataType
    /// value.
    /// </summary>
    [DataContract, Serializable]
    public class comClearRequest : EntityBase
    {
        [DataMember]
        public UInt32 deviceId { get; set; }

        [DataMember]
        public enmClearDataType type { get; set; }

        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }

        public override void UnSerialization(ref string inBuffer)
        {
            if (inBuffer != "")
            {
                // Both members are copied; an enum value read from the buffer is stored as given,
                // with no check here that it matches a named member.
                comClearRequest tmpOut = NewG3.Framework.Helper.JsonHelper.Decode<comClearRequest>(inBuffer);
                this.type = tmpOut.type;
                this.deviceId = tmpOut.deviceId;
            }
        }
    }

    /// <summary>
    /// CPU snapshot that appears as the cpuInfo member of comDeviceStatusSnap; percent is kept as a
    /// string, so any numeric use has to parse it.
    /// </summary>
    [DataContract, Serializable]
    public class comCpuStatusSnap : EntityBase
    {
        [DataMember]
        public string model { get; set; }
        /// <summary>
        /// Unsigned count; zero is not rejected.
        /// </summary>
        [DataMember]
        public UInt32 nucleus { get; set; }
        [DataMember]
        public string percent { get; set; }
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }

        public override void UnSerialization(ref string inBuffer)
        {
            if (inBuffer != "")
            {
                // Copies model, nucleus and percent; when this object sits inside a
                // comDeviceStatusSnap, that container's own decode replaces the whole cpuInfo
                // reference and does not call this method.
                comCpuStatusSnap tmpOut = NewG3.Framework.Helper.JsonHelper.Decode<comCpuStatusSnap>(inBuffer);
                this.model = tmpOut.model;
                this.nucleus = tmpOut.nucleus;
                this.percent = tmpOut.percent;
            }
        }
    }

    /// <summary>
    /// Credential number and type with an int precision; here credentialType is the
    /// enmCredentialType enum, while comEventInfo declares a member of the same name as a plain
    /// int.
    /// </summary>
    [DataContract, Serializable]
    public class comCredentialBaseInfo : EntityBase
    {
        [DataMember]
        public string credentialNo { get; set; }

        [DataMember]
        public enmCredentialType credentialType { get; set; }

        [DataMember]
        public int precision { get; set; }

        /// <summary>
        /// 实体序列化成一段二进制数据
        /// </summary>
        /// <param name="outBuffer">返回序列化的二进制数据</param>
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }

        /// <summary>
        /// 从字符串反序列化成实体类
        /// </summary>
        /// <param name="inBuffer">输入二进制数据</param>
        public override void UnSerialization(ref string inBuffer)
        {
            if (inBuffer != "")
            {
                // All three members are copied from the decoded instance.
                comCredentialBaseInfo tmpOut = NewG3.Framework.Helper.JsonHelper.Decode<comCredentialBaseInfo>(inBuffer);
                this.credentialNo = tmpOut.credentialNo;
                this.credentialType = tmpOut.credentialType;
                this.precision = tmpOut.precision;
            }
        }
    }
    /// <summary>
    /// Wraps a single int count; zero and negative values pass through unchanged.
    /// </summary>
    [DataContract, Serializable]
    public class comCredentialCount : EntityBase
    {
        [DataMember]
        public int credentialCount { get; set; }

        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }

        public override void UnSerialization(ref string inBuffer)
        {
            if (inBuffer != "")
            {
                // When the buffer is "", credentialCount keeps its earlier value and is not reset
                // to zero.
                comCredentialCount tmpOut = NewG3.Framework.Helper.JsonHelper.Decode<comCredentialCount>(inBuffer);
                this.credentialCount = tmpOut.credentialCount;
            }
        }
    }
    /// <summary>
    /// Version description that can nest: versions holds further comCustomerVersion objects and
    /// subProgramVersion holds comProgramVersion entries, and no depth limit is set here.
    /// </summary>
    [DataContract, Serializable]
    public class comCustomerVersion : EntityBase
    {
        /// <summary>
        /// comUtcTime reference; after decoding it is the decoded object itself, not a copy.
        /// </summary>
        [DataMember]
        public comUtcTime compileTime { get; set; }

        [DataMember]
        public string customer { get; set; }

        [DataMember]
        public UInt32 deviceId { get; set; }

        [DataMember]
        public string hardwareVersion { get; set; }

        [DataMember]
        public string model { get; set; }

        [DataMember]
        public string orderId { get; set; }

        [DataMember]
        public comProgramVersion[] subProgramVersion { get; set; }

        [DataMember]
        public String version { get; set; }

        /// <summary>
        /// The element type is this class itself, so the version data can form a tree of any depth.
        /// </summary>
        [DataMember]
        public comCustomerVersion[] versions { get; set; }

        [DataMember]
        public int readerId { get; set; }
        /// <summary>
        /// 实体序列化成一段二进制数据
        /// </summary>
        /// <param name="outBuffer">返回二进制数据</param>
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }

        /// <summary>
        /// 从字符串输入中反序列成实体类
        /// </summary>
        /// <param name="inBuffer">输入二进制数据</param>
        public override void UnSerialization(ref string inBuffer)
        {
            if (inBuffer != "")
            {
                // All ten members are copied. The two arrays are handled differently from the
                // scalars, as the checks below show.
                comCustomerVersion tmpOut = NewG3.Framework.Helper.JsonHelper.Decode<comCustomerVersion>(inBuffer);
                this.compileTime = tmpOut.compileTime;
                this.customer = tmpOut.customer;
                this.deviceId = tmpOut.deviceId;
                this.hardwareVersion = tmpOut.hardwareVersion;
                this.orderId = tmpOut.orderId;
                this.version = tmpOut.version;
                this.model = tmpOut.model;
                // A null decoded array skips this block, so the old value survives. Example:
                // this.versions holds two entries and the buffer carries none; after the call it
                // still holds two. When present, this.versions ends up as the decoded array
                // reference.
                if (tmpOut.versions != null)
                {
                    this.versions = new comCustomerVersion[tmpOut.versions.Length];
                    this.versions = tmpOut.versions;
                }
                // Same rule as versions: subProgramVersion is replaced only when the buffer
                // supplies one, otherwise the earlier array stays.
                if (tmpOut.subProgramVersion != null)
                {
                    this.subProgramVersion = new comProgramVersion[tmpOut.subProgramVersion.Length];
                    this.subProgramVersion = tmpOut.subProgramVersion;
                }
                this.readerId = tmpOut.readerId;
            }
        }
    }

    /// <summary>
    /// Debug-mode state for one device, with the state held as a plain int.
    /// </summary>
    [DataContract, Serializable]
    public class comDebugModeState : EntityBase
    {
        [DataMember]
        public UInt32 deviceId { get; set; }

        [DataMember]
        public int state { get; set; }


        /// <summary>
        /// 实体序列化成一段二进制数据
        /// </summary>
        /// <param name="outBuffer">返回二进制数据</param>
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }

        /// <summary>
        /// 从字符串反序列化成实体类
        /// </summary>
        /// <param name="inBuffer">输入实体二进制数据</param>
        public override void UnSerialization(ref string inBuffer)
        {
            if (inBuffer != "")
            {
                // state and deviceId are copied in reverse declaration order, which has no effect
                // because the two assignments are independent.
                comDebugModeState tmpOut = NewG3.Framework.Helper.JsonHelper.Decode<comDebugModeState>(inBuffer);
                this.state = tmpOut.state;
                this.deviceId = tmpOut.deviceId;
            }
        }
    }

    /// <summary>
    /// Three int settings; the code puts no ranges on enable, manual or strength.
    /// </summary>
    [DataContract, Serializable]
    public class comDenoiseConfig : EntityBase
    {
        [DataMember]
        public int enable { get; set; }

        [DataMember]
        public int manual { get; set; }

        [DataMember]
        public int strength { get; set; }

        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }

        public override void UnSerialization(ref string inBuffer)
        {
            if (inBuffer != "")
            {
                // All three settings are overwritten together; a buffer that leaves a member out
                // gets whatever value Decode gives it, not the earlier one.
                comDenoiseConfig tmpOut = NewG3.Framework.Helper.JsonHelper.Decode<comDenoiseConfig>(inBuffer);
                this.enable = tmpOut.enable;
                this.manual = tmpOut.manual;
                this.strength = tmpOut.strength;
            }
        }
    }
    /// <summary>
    /// Device history with four UInt32 counters and two comUtcTime stamps; nothing here enforces
    /// currentCount ≤ totalCount or currentPeriod ≤ totalPeriod.
    /// </summary>
    [DataContract, Serializable]
    public class comDeviceHistory : EntityBase
    {
        [DataMember]
        public UInt32 currentCount { get; set; }

        [DataMember]
        public UInt32 currentPeriod { get; set; }

        [DataMember]
        public UInt32 deviceId { get; set; }

        [DataMember]
        public comUtcTime startTime { get; set; }

        [DataMember]
        public UInt32 totalCount { get; set; }

        [DataMember]
        public UInt32 totalPeriod { get; set; }

        /// <summary>
        /// Unsigned, so its range is 0 to 4294967295; any wraparound would come from code outside
        /// this class.
        /// </summary>
        [DataMember]
        public UInt32 totalUpdateCount { get; set; }

        [DataMember]
        public comUtcTime updateTime { get; set; }


        /// <summary>
        /// 实体序列化成一段二进制数据
        /// </summary>
        /// <param name="outBuffer">返回二进制数据</param>
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }

        /// <summary>
        /// 从字符串反序列化成实体类
        /// </summary>
        /// <param name="inBuffer">输入的二进制数据</param>
        public override void UnSerialization(ref string inBuffer)
        {
            if (inBuffer != "")
            {
                // All eight members are copied; startTime and updateTime become references to the
                // decoded comUtcTime objects.
                comDeviceHistory tmpOut = NewG3.Framework.Helper.JsonHelper.Decode<comDeviceHistory>(inBuffer);
                this.currentCount = tmpOut.currentCount;
                this.currentPeriod = tmpOut.currentPeriod;
                this.deviceId = tmpOut.deviceId;
                this.startTime = tmpOut.startTime;
                this.totalCount = tmpOut.totalCount;
                this.totalPeriod = tmpOut.totalPeriod;
                this.updateTime = tmpOut.updateTime;
                this.totalUpdateCount = tmpOut.totalUpdateCount;
            }
        }
    }

    /// <summary>
    /// Device identity and server settings; the same type is used as systemParam inside
    /// comDeviceParams.
    /// </summary>
    [DataContract, Serializable]
    public class comDeviceInfo : EntityBase
    {
        /// <summary>
        /// An int here, whereas comDeviceStatus and comEventInfo use the enmDeviceType enum for
        /// their deviceType.
        /// </summary>
        [DataMember]
        public int deviceType { get; set; }

        [DataMember]
        public UInt32 id { get; set; }

        [DataMember]
        public string ip { get; set; }

        [DataMember]
        public string name { get; set; }

        [DataMember]
        public string ntpServer { get; set; }

        [DataMember]
        public string speakId { get; set; }

        [DataMember]
        public string speakServer { get; set; }
        /// <summary>
        /// 实体序列化成一个二进制数据
        /// </summary>
        /// <param name="outBuffer">返回实体序列化的二进制数据</param>
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }

        /// <summary>
        /// 从字符串反序列化成实体类
        /// </summary>
        /// <param name="inBuffer">输入二进制数据</param>
        public override void UnSerialization(ref string inBuffer)
        {
            if (inBuffer != "")
            {
                // All seven members are copied, from ip to speakId.
                comDeviceInfo tmpOut = NewG3.Framework.Helper.JsonHelper.Decode<comDeviceInfo>(inBuffer);
                this.ip = tmpOut.ip;
                this.id = tmpOut.id;
                this.deviceType = tmpOut.deviceType;
                this.name = tmpOut.name;
                this.ntpServer = tmpOut.ntpServer;
                this.speakServer = tmpOut.speakServer;
                this.speakId = tmpOut.speakId;
            }
        }
    }

    /// <summary>
    /// Container for four parameter groups. Decoding replaces each group reference as a whole
    /// instead of merging inside it.
    /// </summary>
    [DataContract, Serializable]
    public class comDeviceParams : EntityBase
    {
        [DataMember]
        public comHttpParam httpParam { get; set; }

        [DataMember]
        public comLoudSpeakParam loudspeakerParam { get; set; }

        [DataMember]
        public comDeviceInfo systemParam { get; set; }

        [DataMember]
        public comUtcTime timeParam { get; set; }
        /// <summary>
        /// 实体序列化成一段二进制数据
        /// </summary>
        /// <param name="outBuffer">返回二进制数据</param>
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }

        /// <summary>
        /// 从字符串反序列化成实体类
        /// </summary>
        /// <param name="inBuffer">输入二进制数据</param>
        public override void UnSerialization(ref string inBuffer)
        {
            if (inBuffer != "")
            {
                // Each group is assigned straight from the decoded object. A group missing from
                // the buffer therefore replaces the current group with whatever Decode left there,
                // possibly null, which differs from the null-guarded arrays of comCustomerVersion.
                comDeviceParams tmpOut = NewG3.Framework.Helper.JsonHelper.Decode<comDeviceParams>(inBuffer);
                this.httpParam = tmpOut.httpParam;
                this.loudspeakerParam = tmpOut.loudspeakerParam;
                this.systemParam = tmpOut.systemParam;
                this.timeParam = tmpOut.timeParam;
            }
        }
    }
    /// <summary>
    /// Selector holding only an enmDeviceParamType; it carries [DataContract] without
    /// [Serializable].
    /// </summary>
    [DataContract]
    public class comDeviceParamType : EntityBase
    {
        [DataMember]
        public enmDeviceParamType type { get; set; }

        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }

        public override void UnSerialization(ref string inBuffer)
        {
            if (inBuffer != "")
            {
                comDeviceParamType tmpOut = NewG3.Framework.Helper.JsonHelper.Decode<comDeviceParamType>(inBuffer);
                this.type = tmpOut.type;
            }
        }
    }
    /// <summary>
    /// Weekly schedule for a device: an array of comMinutePeriod entries together with a
    /// comWeekInfo.
    /// </summary>
    [DataContract, Serializable]
    public class comDevicePeriod : EntityBase
    {
        [DataMember]
        public UInt32 deviceId { get; set; }

        [DataMember]
        public comMinutePeriod[] periodList { get; set; }

        [DataMember]
        public comWeekInfo week { get; set; }

        /// <summary>
        /// 实体序列化成一段二进制数据
        /// </summary>
        /// <param name="outBuffer">返回二进制数据</param>
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }

        /// <summary>
        /// 从字符串反序列化成实体类
        /// </summary>
        /// <param name="inBuffer">输入二进制数据</param>
        public override void UnSerialization(ref string inBuffer)
        {
            if (inBuffer != "")
            {
                // deviceId and week are copied first; the periodList assignment that follows does
                // not depend on them.
                comDevicePeriod tmpOut = NewG3.Framework.Helper.JsonHelper.Decode<comDevicePeriod>(inBuffer);
                this.deviceId = tmpOut.deviceId;
                this.week = tmpOut.week;
                if (null == this.periodList && null != tmpOut.periodList)
                {
                    this.periodList = new comMinutePeriod[tmpOut.periodList.Length];
                }
                // Assigned whatever happens in the check above, so a decoded null clears the list.
                // Example: three periods before, a buffer without periodList, null after; callers
                // must null-check before iterating.
                this.periodList = tmpOut.periodList;
            }
        }
    }
    /// <summary>
    /// Device tree node: subDeviceId holds whole comDeviceRelation objects, each with its own id
    /// and children, not bare ids as the name might suggest.
    /// </summary>
    [DataContract, Serializable]
    public class comDeviceRelation : EntityBase
    {
        [DataMember]
        public UInt32 deviceId { get; set; }

        [DataMember]
        public comDeviceRelation[] subDeviceId { get; set; }


        /// <summary>
        /// 实体序列化成一段二进制数据
        /// </summary>
        /// <param name="outBuffer">返回二进制数据</param>
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }

        /// <summary>
        /// 从字符串反序列化成实体类
        /// </summary>
        /// <param name="inBuffer">输入二进制数据</param>
        public override void UnSerialization(ref string inBuffer)
        {
            if (inBuffer != "")
            {
                comDeviceRelation tmpOut = NewG3.Framework.Helper.JsonHelper.Decode<comDeviceRelation>(inBuffer);
                this.deviceId = tmpOut.deviceId;
                if (null == this.subDeviceId && null != tmpOut.subDeviceId)
                {
                    this.subDeviceId = new comDeviceRelation[tmpOut.subDeviceId.Length];
                }
                // Always replaced, so a leaf node decoded from the buffer drops any children this
                // object held before.
                this.subDeviceId = tmpOut.subDeviceId;
            }
        }
    }

    /// <summary>
    /// Describes moving a device from one parent id to another, with an int operateMode whose
    /// values are not interpreted here.
    /// </summary>
    [DataContract, Serializable]
    public class comDeviceRelationChange : EntityBase
    {
        [DataMember]
        public UInt32 deviceId { get; set; }

        [DataMember]
        public UInt32 fromParentId { get; set; }

        [DataMember]
        public int operateMode { get; set; }

        /// <summary>
        /// Under data-contract rules a [DataMember] without a Name uses the property name, so
        /// renaming this member also changes its contract name.
        /// </summary>
        [DataMember]
        public UInt32 toParenetId { get; set; }


        /// <summary>
        /// 实体序列化成一段二进制数据
        /// </summary>
        /// <param name="outBuffer">返回二进制数据</param>
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }

        /// <summary>
        /// 从字符串反序列化成实体类
        /// </summary>
        /// <param name="inBuffer">输入二进制数据</param>
        public override void UnSerialization(ref string inBuffer)
        {
            if (inBuffer != "")
            {
                // All four members are copied; nothing checks that fromParentId and toParenetId
                // differ.
                comDeviceRelationChange tmpOut = NewG3.Framework.Helper.JsonHelper.Decode<comDeviceRelationChange>(inBuffer);
                this.deviceId = tmpOut.deviceId;
                this.operateMode = tmpOut.operateMode;
                this.fromParentId = tmpOut.fromParentId;
                this.toParenetId = tmpOut.toParenetId;
            }
        }
    }
    /// <summary>
    /// Device status in which deviceId is a string, unlike the UInt32 ids in the other entities, so
    /// the two kinds of id cannot be compared without conversion.
    /// </summary>
    [DataContract]
    public class comDeviceStatus : EntityBase
    {
        [DataMember]
        public string deviceId { get; set; }

        [DataMember]
        public enmDeviceType deviceType { get; set; }

        [DataMember]
        public int status { get; set; }

        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }

        public override void UnSerialization(ref string inBuffer)
        {
            if (inBuffer != "")
            {
                // Copies deviceId, status and deviceType; for this class as well an empty buffer
                // leaves all three as they were.
                comDeviceStatus tmpOut = NewG3.Framework.Helper.JsonHelper.Decode<comDeviceStatus>(inBuffer);
                this.deviceId = tmpOut.deviceId;
                this.status = tmpOut.status;
                this.deviceType = tmpOut.deviceType;
            }
        }
    }

    /// <summary>
    /// Snapshot of a device: CPU info, one comStorageStatusSnap per entry in fdiskInfo, memory info
    /// in menInfo, and server and system strings.
    /// </summary>
    [DataContract, Serializable]
    public class comDeviceStatusSnap : EntityBase
    {
        [DataMember]
        public comCpuStatusSnap cpuInfo { get; set; }

        [DataMember]
        public UInt32 deviceId { get; set; }

        [DataMember]
        public string dir { get; set; }

        /// <summary>
        /// Array of storage snapshots; it can come back null from decoding, as the copy below
        /// shows.
        /// </summary>
        [DataMember]
        public comStorageStatusSnap[] fdiskInfo { get; set; }

        [DataMember]
        public UInt32 flash { get; set; }

        [DataMember]
        public string ip { get; set; }

        [DataMember]
        public comRamStatusSnap menInfo { get; set; }

        [DataMember]
        public string remark { get; set; }

        [DataMember]
        public string serverName { get; set; }

        [DataMember]
        public UInt32 serverType { get; set; }

        [DataMember]
        public string systemType { get; set; }


        /// <summary>
        /// 实体序列化成一段二进制数据
        /// </summary>
        /// <param name="outBuffer">返回序列化的二进制数据</param>
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }

        /// <summary>
        /// 从字符串反序列化成实体类
        /// </summary>
        /// <param name="inBuffer">输入实体二进制数据</param>
        public override void UnSerialization(ref string inBuffer)
        {
            if (inBuffer != "")
            {
                // All eleven members are copied; cpuInfo and menInfo become the decoded objects by
                // reference.
                comDeviceStatusSnap tmpOut = NewG3.Framework.Helper.JsonHelper.Decode<comDeviceStatusSnap>(inBuffer);
                this.dir = tmpOut.dir;
                if (tmpOut.fdiskInfo != null && this.fdiskInfo == null)
                {
                    this.fdiskInfo = new comStorageStatusSnap[tmpOut.fdiskInfo.Length];
                }
                // Assigned in every case, so after the call fdiskInfo always matches the decoded
                // value, even when that value is null.
                this.fdiskInfo = tmpOut.fdiskInfo;
                this.cpuInfo = tmpOut.cpuInfo;
                this.deviceId = tmpOut.deviceId;
                this.flash = tmpOut.flash;
                this.ip = tmpOut.ip;
                this.menInfo = tmpOut.menInfo;
                this.remark = tmpOut.remark;
                this.serverName = tmpOut.serverName;
                this.serverType = tmpOut.serverType;
                this.systemType = tmpOut.systemType;
            }
        }
    }

    /// <summary>
    /// Time reading for one device; time is a comUtcTime reference that decoding replaces as a
    /// whole.
    /// </summary>
    [DataContract, Serializable]
    public class comDeviceTime : EntityBase
    {
        [DataMember]
        public UInt32 deviceId { get; set; }

        [DataMember]
        public comUtcTime time { get; set; }

        /// <summary>
        /// 实体序列化成一段二进制数据
        /// </summary>
        /// <param name="outBuffer">返回实体实例二进制数据</param>
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }

        /// <summary>
        /// 从字符串反序列化成实体类
        /// </summary>
        /// <param name="inBuffer">输入实体二进制数据</param>
        public override void UnSerialization(ref string inBuffer)
        {
            if (inBuffer != "")
            {
                // Both members are copied; the comUtcTime object is shared with the discarded
                // temporary, which nothing else references.
                comDeviceTime tmpOut = NewG3.Framework.Helper.JsonHelper.Decode<comDeviceTime>(inBuffer);
                this.deviceId = tmpOut.deviceId;
                this.time = tmpOut.time;
            }
        }
    }
    /// <summary>
    /// Event record with credential, device, operator, media-path, vehicle and sequence data. Its
    /// decode normalises the two path arrays so they are never null afterwards.
    /// </summary>
    [DataContract, Serializable]
    public class comEventInfo : EntityBase
    {
        [DataMember]
        public string credentialNo { get; set; }

        /// <summary>
        /// An int here, while comCredentialBaseInfo uses enmCredentialType for the member of the
        /// same name.
        /// </summary>
        [DataMember]
        public int credentialType { get; set; }

        [DataMember]
        public UInt32 deviceId { get; set; }

        [DataMember]
        public string deviceName { get; set; }

        [DataMember]
        public enmDeviceType deviceType { get; set; }

        [DataMember]
        public string eventContent { get; set; }

        [DataMember]
        public string eventId { get; set; }

        [DataMember]
        public enmEventLevel eventLevel { get; set; }

        [DataMember]
        public comUtcTime eventTime { get; set; }

        [DataMember]
        public enmEventType eventType { get; set; }

        [DataMember]
        public string eventTypeName { get; set; }

        [DataMember]
        public string operatorName { get; set; }

        [DataMember]
        public string operatorNo { get; set; }

        /// <summary>
        /// Decoding never leaves this null: an absent array becomes an empty one.
        /// </summary>
        [DataMember]
        public string[] picFilePath { get; set; }

        [DataMember]
        public string remark { get; set; }

        [DataMember]
        public UInt32 sourceDeviceId { get; set; }

        [DataMember]
        public string[] videoFilePath { get; set; }

        [DataMember]
        public string transactionId { get; set; }

        [DataMember]
        public string subEventDes { get; set; }

        [DataMember]
        public string seqId { get; set; }

        [DataMember]
        public string plateNo { get; set; }

        [DataMember]
        public enmSealIdType sealId { get; set; }

        [DataMember]
        public comVehicleInfo vehicleInfo { get; set; }

        /// <summary>
        /// bool member; it takes whatever value Decode gives it, with no link checked here to
        /// plateNo or vehicleInfo.
        /// </summary>
        [DataMember]
        public bool haveCar { get; set; }

        /// <summary>
        /// 实体序列化成一段二进制数据
        /// </summary>
        /// <param name="outBuffer">返回实体序列化的二进制数据</param>
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }

        /// <summary>
        /// 从字符串反序列化成实体类
        /// </summary>
        /// <param name="inBuffer">输入二进制数据</param>
        public override void UnSerialization(ref string inBuffer)
        {
            // Operands are reversed compared with the other classes, but the string comparison has
            // the same effect: only "" is skipped.
            if ("" != inBuffer)
            {
                // All twenty-four members are copied; only picFilePath and videoFilePath get
                // special handling.
                comEventInfo tmpOut = NewG3.Framework.Helper.JsonHelper.Decode<comEventInfo>(inBuffer);
                this.credentialNo = tmpOut.credentialNo;
                this.credentialType = tmpOut.credentialType;
                this.deviceId = tmpOut.deviceId;
                this.deviceName = tmpOut.deviceName;
                this.deviceType = tmpOut.deviceType;
                this.eventContent = tmpOut.eventContent;
                this.eventId = tmpOut.eventId;
                this.eventLevel = tmpOut.eventLevel;
                this.eventTime = tmpOut.eventTime;
                this.eventType = tmpOut.eventType;
                this.eventTypeName = tmpOut.eventTypeName;
                this.operatorName = tmpOut.operatorName;
                this.operatorNo = tmpOut.operatorNo;
                this.transactionId = tmpOut.transactionId;
                // A missing path list becomes a zero-length array, so callers can read Length (0)
                // or run foreach without a null check. Example: no pictures in the buffer gives
                // picFilePath.Length == 0.
                if (tmpOut.picFilePath == null)
                {
                    this.picFilePath = new String[0];
                }
                else
                {
                    this.picFilePath = tmpOut.picFilePath;
                }
                this.remark = tmpOut.remark;
                this.sourceDeviceId = tmpOut.sourceDeviceId;
                // Same rule as picFilePath: a null video list becomes new String[0], never null.
                if (tmpOut.videoFilePath == null)
                {
                    this.videoFilePath = new String[0];
                }
                else
                {
                    this.videoFilePath = tmpOut.videoFilePath;
                }
                this.subEventDes = tmpOut.subEventDes;
                this.seqId = tmpOut.seqId;
                this.plateNo = tmpOut.plateNo;
                this.sealId = tmpOut.sealId;
                // vehicleInfo gets no such null handling and can still be null after decoding.
                this.vehicleInfo = tmpOut.vehicleInfo;
                this.haveCar = tmpOut.haveCar;
            }
        }
    }

    /// <summary>
    /// Exposure settings with two ints, compensation and shutter; no ranges or units are enforced
    /// here.
    /// </summary>
    [DataContract, Serializable]
    public class comEXPConfig : EntityBase
    {
        [DataMember]
        public int compensation { get; set; }

        [DataMember]
        public int shutter { get; set; }

        /// <summary>
        /// 实体序列化成一段二进制数据
        /// </summary>
        /// <param name="outBuffer">返回实体实例序列化的二进制数据</param>
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }

        /// <summary>
        /// 从字符串反序列化成实体类
        /// </summary>
        /// <param name="inBuffer">传入的二进制数据</param>
        public override void UnSerialization(ref string inBuffer)
        {
            if (inBuffer != "")
            {
                // Both members are copied, shutter first, which has no effect because they are
                // independent.
                comEXPConfig tmpOut = NewG3.Framework.Helper.JsonHelper.Decode<comEXPConfig>(inBuffer);
                this.shutter = tmpOut.shutter;
                this.compensation = tmpOut.compensation;
            }
        }
    }
}
