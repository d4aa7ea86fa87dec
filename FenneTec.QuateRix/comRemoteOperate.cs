/*
 * A remote command message: an enmAction command aimed at a device and its parent, with the
 * source, mode, operator, target person, credential, transaction id, sequence id, an extension
 * object and a webbox flag. It is encoded whole through JsonHelper.Encode. It is decoded by
 * parsing into a temporary instance whose thirteen properties are copied onto this one, so a
 * caller's reference sees the new command. An exact empty buffer skips decoding and keeps the
 * current values.
 */
using NewG3.Framework.Helper;
using System.Runtime.Serialization;
using System;

namespace FenneTec.QuateRix
{
    [DataContract]
    [Serializable]
    public class comRemoteOperate : EntityBase
    {
        /// <summary>
        /// 通讯对象序列化
        /// </summary>
        /// <param name="outBuffer"></param>
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = JsonHelper.Encode(this);
        }

        /// <summary>
        /// 对象反序列化
        /// </summary>
        /// <param name="inBuffer"></param>
        public override void UnSerialization(ref string inBuffer)
        {
            if (!string.Equals("", inBuffer))
            {
                // Every property is copied, including parentId at the end and the extend object. A
                // new property needs its own line here, or it keeps its previous value.
                comRemoteOperate aobj = JsonHelper.Decode<comRemoteOperate>(inBuffer);
                this.command = aobj.command;
                this.deviceId = aobj.deviceId;
                this.from = aobj.from;
                this.operatorNo = aobj.operatorNo;
                this.operatorName = aobj.operatorName;
                this.personNo = aobj.personNo;
                this.trascationId = aobj.trascationId;
                this.operateMode = aobj.operateMode;
                this.isWebboxMode = aobj.isWebboxMode;
                this.credentialNo = aobj.credentialNo;
                this.extend = aobj.extend;
                this.seqId = aobj.seqId;
                this.parentId = aobj.parentId;

            }
        }


        /// <summary>
        /// 操作指令
        /// </summary>
        [DataMember]
        public enmAction command
        {
            get;
            set;
        }

        /// <summary>
        /// 设备编码
        /// </summary>
        [DataMember]
        public uint deviceId
        {
            get;
            set;
        }

        /// <summary>
        /// 父设备的编码
        /// </summary>
        [DataMember]
        public uint parentId
        {
            get;
            set;
        }

        /// <summary>
        /// 命令来源
        /// </summary>
        [DataMember]
        public int from
        {
            // Plain int; unlike command it has no enum type, and no value is checked here.
            get;
            set;
        }

        /// <summary>
        /// 操作模式
        /// </summary>
        [DataMember]
        public int operateMode { get; set; }

        /// <summary>
        /// 操作员编码
        /// </summary>
        [DataMember]
        public string operatorNo
        {
            get;
            set;
        }

        /// <summary>
        /// 操作员名称
        /// </summary>
        [DataMember]
        public string operatorName
        {
            get;
            set;
        }

        /// <summary>
        /// 操作目标人的编码
        /// </summary>
        [DataMember]
        public string personNo
        {
            get;
            set;
        }

        /// <summary>
        /// 交易号
        /// </summary>
        [DataMember]
        public string trascationId
        {
            // Kept as a string and copied unchanged; nothing here generates or checks it.
            get;
            set;
        }
        /// <summary>
        /// Explicit backing field for isWebboxMode, starting at false. The property reads and
        /// writes it with no further logic.
        /// </summary>
        bool _isWebboxMode = false;
        /// <summary>
        /// is webbox command
        /// </summary>
        [DataMember]
        public bool isWebboxMode
        {
            get { return _isWebboxMode; }
            set { _isWebboxMode = value; }
        }

        /// <summary>
        /// 凭证编号
        /// </summary>
        [DataMember]
        public string credentialNo { get; set; }

        /// <summary>
        /// 扩展
        /// </summary>
        [DataMember]
        public comRemoteOperateExtend extend { get; set; }

        /// <summary>
        /// 序列ID
        /// </summary>
        [DataMember]
        public string seqId { get; set; }
    }
}
