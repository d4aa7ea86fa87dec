/*
 * Holds one visitor appointment. It includes appointment and visitor identifiers, identity
 * document and credential data, contact and company, and the booking, visit start, end and leave
 * times. It also has a weekly pattern with daily start and end strings, counts, states, a car
 * number, remarks and a fromType code. comWeekInfo supplies the day flags and comUtcTime the
 * timestamps. SerializationToBinary encodes the whole record through JsonHelper. UnSerialization
 * decodes into a temporary and copies all thirty-two properties onto this instance, in an order of
 * its own.
 */
using NewG3.Framework.Helper;
using System.Runtime.Serialization;

namespace FenneTec.QuateRix
{
    /// <summary> 预约访客信息
    /// </summary>
    [DataContract]
    [System.Serializable]
    public class comVistorAppointmentInfo : EntityBase
    {
        /// <summary>
        /// 预约编号
        /// </summary>
        [DataMember]
        public string appointmentNo { get; set; }

        /// <summary>
        /// 关怀对象,车辆是物主
        /// </summary>
        [DataMember]
        public string belongings { get; set; }

        /// <summary>
        /// 预约时间
        /// </summary>
        [DataMember]
        public comUtcTime bookingTime { get; set; }

        /// <summary>
        /// 拎MIFARE卡卡面号
        /// </summary>
        [DataMember]
        public string cardFaceNo { get; set; }

        /// <summary>
        /// If（fromType == 3）：安保人员为USER 楼层，staffNo为工作证编号
        /// if（fromType == 4）：异常情况CAR 车库编号，staffNo为工作证编号
        /// 临时车牌,普通车牌
        /// </summary>
        [DataMember]
        public string carNo { get; set; }

        /// <summary>
        /// 所在单位
        /// </summary>
        [DataMember]
        public string company { get; set; }

        /// <summary>
        /// 凭证密码
        /// </summary>
        [DataMember]
        public int credentialPassword { get; set; }

        /// <summary>
        /// 凭证状态
        /// </summary>
        [DataMember]
        public enmCredentialState credentialStatus { get; set; }

        /// <summary>
        /// 证件类型
        /// </summary>
        [DataMember]
        public enmCredentialType credentialType { get; set; }

        /// <summary>
        /// 访问结束时间
        /// </summary>
        [DataMember]
        public comUtcTime endTime { get; set; }

        /// <summary>
        /// 随访人数
        /// </summary>
        [DataMember]
        public int followCount { get; set; }

        /// <summary>
        /// 证件号
        /// </summary>
        [DataMember]
        public string identityNo { get; set; }

        /// <summary>
        /// 证件类型
        /// </summary>
        [DataMember]
        public enmIdentityType identityType { get; set; }

        /// <summary>
        /// 离开时间
        /// </summary>
        [DataMember]
        public comUtcTime leaveTime { get; set; }

        /// <summary>
        /// A string identifier kept beside visitorId and identityNo; this class does not relate
        /// them to each other.
        /// </summary>
        [DataMember]
        public string personNo { get; set; }

        /// <summary>
        /// 访客照片
        /// </summary>
        [DataMember]
        public string photoPath { get; set; }

        /// <summary>
        /// 注册类型 0：远程 1：本地
        /// </summary>
        [DataMember]
        public int registerType { get; set; }

        /// <summary>
        /// 备注　余额不足
        /// </summary>
        [DataMember]
        public string remark { get; set; }

        /// <summary>
        /// 二、三代证封印标识类型 One 第一代证 Two 第二代证 Other 第三代证
        /// </summary>
        [DataMember]
        public enmSealIdType sealId { get; set; }

        /// <summary>
        /// 1 女 2 男 3 未知
        /// </summary>
        [DataMember]
        public int sex { get; set; }

        /// <summary>
        /// 访问开始时间
        /// </summary>
        [DataMember]
        public comUtcTime startTime { get; set; }

        /// <summary>
        /// 手机
        /// </summary>
        [DataMember]
        public string telephone { get; set; }

        /// <summary>
        /// 访客卡号
        /// </summary>
        [DataMember]
        public string visitorCredentialNo { get; set; }

        /// <summary>
        /// 访客编号
        /// </summary>
        [DataMember]
        public string visitorId { get; set; }

        /// <summary>
        /// Free-text name, copied as decoded with no length or format check.
        /// </summary>
        [DataMember]
        public string visitorName { get; set; }

        /// <summary>
        /// 访客状态
        /// </summary>
        [DataMember]
        public int visitorState { get; set; }

        /// <summary>
        /// 访客类型
        /// </summary>
        [DataMember]
        public int visitorType { get; set; }

        /// <summary>
        /// 访问原因
        /// </summary>
        [DataMember]
        public string visitReason { get; set; }

        /// <summary>
        /// Per-day flags held in comWeekInfo. The matching daily window comes from weekStartTime
        /// and weekEndTime, which this class stores as strings without checking that start comes
        /// before end.
        /// </summary>
        [DataMember]
        public comWeekInfo week { get; set; }

        /// <summary>
        /// 周访问终止时间 HH24:MI
        /// </summary>
        [DataMember]
        public string weekEndTime { get; set; }

        /// <summary>
        /// 周访问起始时间 HH24:MI
        /// </summary>
        [DataMember]
        public string weekStartTime { get; set; }

		/// <summary>
		/// Integer source code. The carNo comment gives the meaning for 3 and 4, and other values
		/// pass through unchanged.
		/// </summary>
		[DataMember]
		public int fromType { get; set; }	
        #region IXmlNode 成员

        /// <summary>
        /// 设置静态对象序列化与反序列化
        /// </summary>
        /// <param name=" outBuffer "></param>
        public override void SerializationToBinary(out string outBuffer)
        {
            // The nested week and time objects are encoded as part of the same string.
            outBuffer = JsonHelper.Encode(this);
        }

        /// <summary>
        /// 反序列化静态对应
        /// </summary>
        /// <param name=" inBuffer "></param>
        public override void UnSerialization(ref string inBuffer)
        {
            // An empty buffer leaves every field as it was.
            if (inBuffer != "")
            {
                // Decoding into a separate instance means this record is only touched after Decode
                // returns.
                comVistorAppointmentInfo tmp = JsonHelper.Decode<comVistorAppointmentInfo>(inBuffer);
                this.appointmentNo = tmp.appointmentNo;
                this.cardFaceNo = tmp.cardFaceNo;
                this.credentialType = tmp.credentialType;
                this.endTime = tmp.endTime;
                this.identityNo = tmp.identityNo;
                this.identityType = tmp.identityType;
                this.personNo = tmp.personNo;
                this.bookingTime = tmp.bookingTime;
                this.followCount = tmp.followCount;
                this.visitorState = tmp.visitorState;
                this.leaveTime = tmp.leaveTime;
                this.photoPath = tmp.photoPath;
                this.registerType = tmp.registerType;
                this.sealId = tmp.sealId;
                this.sex = tmp.sex;
                this.startTime = tmp.startTime;
                this.telephone = tmp.telephone;
                this.company = tmp.company;
                this.visitorCredentialNo = tmp.visitorCredentialNo;
                this.visitorId = tmp.visitorId;
                this.visitorName = tmp.visitorName;
                this.visitorType = tmp.visitorType;
                this.visitReason = tmp.visitReason;
                // week and the comUtcTime fields are taken by reference from the decoded
                // temporary, not copied deeply.
                this.week = tmp.week;
                this.weekEndTime = tmp.weekEndTime;
                this.weekStartTime = tmp.weekStartTime;
                this.belongings = tmp.belongings;
                this.remark = tmp.remark;
                this.carNo = tmp.carNo;
                this.credentialStatus = tmp.credentialStatus;
                this.credentialPassword = tmp.credentialPassword;
				// fromType is copied last. Order has no effect, since every assignment stands
				// alone.
				this.fromType = tmp.fromType;
            }
        }

        #endregion IXmlNode 成员
    }
}
