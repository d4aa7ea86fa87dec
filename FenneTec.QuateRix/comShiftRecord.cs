/*
 * Records a shift handover between an outgoing and an incoming operator. It holds on and off duty
 * times, cash amounts as floats, lock amounts, counts of visitor cards and card reminders, a
 * remark and a shift type. It travels as JSON through JsonHelper. Decoding parses into a temporary
 * instance and copies all seventeen properties onto this object, and an exact empty buffer leaves
 * them unchanged.
 */
using NewG3.Framework.Helper;
using System.Runtime.Serialization;
using System;

namespace FenneTec.QuateRix
{
    [Serializable]
    [DataContract]
    public class comShiftRecord : EntityBase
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
                comShiftRecord aobj = JsonHelper.Decode<comShiftRecord>(inBuffer);

                // Copies run in groups: outgoing operator, incoming operator, cash figures, then
                // times and lock figures, then card counts. Every property is covered, so a new
                // one needs a line here too.
                this.oldOperateName = aobj.oldOperateName;
                this.oldOperateNo = aobj.oldOperateNo;

                this.carryOnOperateName = aobj.carryOnOperateName;
                this.carryOnOperateNo = aobj.carryOnOperateNo;

                // The cash figures are copied as independent values. Nothing here derives
                // factReceivableCash from accountReceivableCash, benefitCash or changeCash, so
                // callers must keep them consistent themselves.
                this.accountReceivableCash = aobj.accountReceivableCash;
                this.benefitCash = aobj.benefitCash;
                this.freeMoney = aobj.freeMoney;
                this.changeCash = aobj.changeCash;
                this.factReceivableCash = aobj.factReceivableCash;

                // offDutyTime is not checked against onDutyTime, so an end before the start is
                // kept as received.
                this.offDutyTime = aobj.offDutyTime;
                this.onDutyTime = aobj.onDutyTime;
                this.receiveLockCash = aobj.receiveLockCash;
                this.shiftLockCash = aobj.shiftLockCash;
                this.remark = aobj.remark;
                // shiftType is copied as an int, with no check against the four documented values.
                this.shiftType = aobj.shiftType;

                // Both counts are plain ints with no lower bound here.
                this.visitorCardCount = aobj.visitorCardCount;
                this.cardRemindCount = aobj.cardRemindCount;
            }
        }

        /// <summary>
        /// 应收
        /// </summary>
        [DataMember]
        public float accountReceivableCash { get; set; }

        /// <summary>
        /// 优惠额
        /// </summary>
        [DataMember]
        public float benefitCash { get; set; }

        /// <summary>
        /// 本班优惠额
        /// </summary>
        [DataMember]
        public float freeMoney { get; set; }

        /// <summary>
        /// 卡过期提示数量
        /// </summary>
        [DataMember]
        public int cardRemindCount { get; set; }

        /// <summary>
        /// 接班操作员名称
        /// </summary>
        [DataMember]
        public string carryOnOperateName { get; set; }

        /// <summary>
        /// 接班操作员编码
        /// </summary>
        [DataMember]
        public string carryOnOperateNo { get; set; }

        /// <summary>
        /// 找零
        /// </summary>
        [DataMember]
        public float changeCash { get; set; }

        /// <summary>
        /// 实收
        /// </summary>
        [DataMember]
        public float factReceivableCash { get; set; }

        /// <summary>
        /// 下班时间
        /// </summary>
        [DataMember]
        public comUtcTime offDutyTime { get; set; }

        /// <summary>
        /// 交班操作员姓名
        /// </summary>
        [DataMember]
        public string oldOperateName { get; set; }

        /// <summary>
        /// 交班操作员编码
        /// </summary>
        [DataMember]
        public string oldOperateNo { get; set; }

        /// <summary>
        /// 上班时间
        /// </summary>
        [DataMember]
        public comUtcTime onDutyTime { get; set; }

        /// <summary>
        /// 收锁
        /// </summary>
        [DataMember]
        public float receiveLockCash { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string remark { get; set; }

        /// <summary>
        /// 交锁
        /// </summary>
        [DataMember]
        public float shiftLockCash { get; set; }

        /// <summary>
        /// 交接班类型，0表示换班，1表示备用金，2表示找零，3表示直接交接班
        /// </summary>
        [DataMember]
        public int shiftType { get; set; }

        /// <summary>
        /// 访客卡数量
        /// </summary>
        [DataMember]
        public int visitorCardCount { get; set; }
    }
}
