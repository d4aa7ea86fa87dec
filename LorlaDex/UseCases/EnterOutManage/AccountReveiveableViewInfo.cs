/*
 * Holds one vehicle's exit-charging state: credential and plate, entry and fee times, charged,
 * discounted, receivable and paid amounts, capture pictures, devices and operator. In the
 * cloud-pay waiter in this document it is the unit of work. Start skips waiting when EnterFlag is
 * set. The no-car countdown runs when EnableConfirmBtn is false. The object returned by the
 * payment-judging delegate replaces the waited one once its AccountReceivable is 0. Most members
 * are plain holders; the exceptions are OperatorNo, which shares its value with OperatorId, and
 * TheReceivable, which is computed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using LorlaDex.Entities.CredentialManage;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.EnterOutManage;

namespace LorlaDex.UseCases.EnterOutManage
{
    /// <summary>
    /// Because the class carries [DataContract], DataContractSerializer writes only members marked
    /// [DataMember]. EnterRecordId, TicketNO, Discounts, OutInfo and everything from IsFuzzyMatch
    /// down are left out on that path. [Serializable] lets binary serialization take all fields,
    /// including the backing fields below.
    /// </summary>
    [Serializable]
    [DataContract]
    public class AccountReveiveableViewInfo
    {
        #region Common Infos
        /// <summary>
        /// 凭证号
        /// </summary>
        [DataMember]
        public string CredentialNo { get; set; }
        /// <summary>
        /// 凭证类型
        /// </summary>
        [DataMember]
        public EnumCredentialType CredentialType { get; set; }
        /// <summary>
        /// 车牌
        /// </summary>
        [DataMember]
        public string Plate { get; set; }
        /// <summary>
        /// 是否锁单
        /// </summary>
        [DataMember]
        public bool IsLock { get; set; }
        /// <summary>
        /// 是否0元，0元则自动开闸
        /// </summary>
        [DataMember]
        public bool IsCalcFeeZero { get; set; }
        #endregion

        #region Fees Calcuation

        /// <summary>
        /// 入场时间
        /// </summary>
        [DataMember]
        public DateTime EnterTime { get; set; }
        /// <summary>
        /// 计费时间
        /// </summary>
        [DataMember]
        public DateTime FeesTime { get; set; }
        /// <summary>
        /// 停车套餐
        /// </summary>
        [DataMember]
        public SetMealInfo SetMeal { get; set; }

        /// <summary>
        /// 应收
        /// </summary>
        [DataMember]
        public Decimal Fees { get; set; }

        /// <summary>
        /// 优惠
        /// </summary>
        [DataMember]
        public Decimal Benefit { get; set; }
        /// <summary>
        /// 实收
        /// </summary>
        [DataMember]
        public Decimal AccountReceivable { get; set; }
        /// <summary>
        /// 已付
        /// </summary>
        [DataMember]
        public Decimal Paid { get; set; }
        /// <summary>
        /// 停车时长
        /// </summary>
        [DataMember]
        public string StayTimes { get; set; }
        /// <summary>
        /// 停车任务表中Id
        /// </summary>
        [DataMember]
        public string TaskID { get; set; }
        /// <summary>
        /// 停车记录表中入场Id
        /// </summary>
        public string EnterRecordId { get; set; }
        /// <summary>
        /// 进场抓拍图片
        /// </summary>
        [DataMember]
        public List<string> EnterPicture { get; set; }
        /// <summary>
        /// 出场抓拍图片
        /// </summary>
        [DataMember]
        public List<string> OutPicture { get; set; }
        /// <summary>
        /// 入场设备
        /// </summary>
        [DataMember]
        public DeviceInfo EnterDevice { get; set; }
        /// <summary>
        /// 出场设备
        /// </summary>
        [DataMember]
        public DeviceInfo OutDevice { get; set; }
        /// <summary>
        /// 是否城P（整天P，或减掉优惠时间在多一小时为整天P）
        /// </summary>
        [DataMember]
        public bool EnterFlag { get; set; }
        /// <summary>
        /// 小票号
        /// </summary>
        public string TicketNO { get; set; }
        /// <summary>
        /// 优惠信息
        /// </summary>
        public List<Discount> Discounts { get; set; }
        /// <summary>
        /// 停车任务状态
        /// </summary>
        [DataMember]
        public int Status { get; set; }
        /// <summary>
        /// 减免的金额
        /// </summary>
        public OutInfo OutInfo { get; set; }
        #region 模糊匹配功能
        /// <summary>
        /// 是否模糊匹配
        /// </summary>
        private bool _isFuzzyMatch = false;
        /// <summary>
        /// Explicit backing field with the same behaviour as an auto-property; a new instance
        /// starts with fuzzy matching off.
        /// </summary>
        public bool IsFuzzyMatch
        {
            set { _isFuzzyMatch = value; }
            get { return _isFuzzyMatch; }
        }
        #endregion
        #region 固定金额停车
        /// <summary>
        /// 是否固定了金额
        /// </summary>
        private bool _fixCharge = false;
        /// <summary>
        /// Starts false, so an instance is not treated as fixed-charge unless something sets it.
        /// </summary>
        public bool IsFixCharge
        {
            set { _fixCharge = value; }
            get { return _fixCharge; }
        }
        #endregion
        #region
        /// <summary>
        /// 是否可点支付
        /// </summary>
        private bool _enableConfirmBtn = true;
        /// <summary>
        /// Starts true for every new instance. The cloud-pay waiter runs its no-car countdown when
        /// this is false, even outside unmanned mode.
        /// </summary>
        public bool EnableConfirmBtn
        {
            set { _enableConfirmBtn = value; }
            get { return _enableConfirmBtn; }
        }
        #endregion
        #region 操作员资料
        /// <summary>
        /// 操作员工号
        /// </summary>
        [DataMember]
        public string OperatorNo
        {
            // OperatorNo has no storage of its own, so setting either name changes the other. Both
            // are data members, so the same value is written twice when serialized.
            get { return OperatorId; }
            set { OperatorId = value; }
        }
        /// <summary>
        /// 操作员编号
        /// </summary>
        [DataMember]
        public string OperatorId { get; set; }
        #endregion

        public bool OrgConfigConfirmOpenGate { get; set; }
        public string CaptureImageUrl { get; set; }

        /// <summary>
        /// 最终剩余还应收金额
        /// </summary>
        public decimal TheReceivable
        {
            // Only Fees and Paid are used; Benefit and AccountReceivable do not enter the result.
            get
            {
                // Negative or zero differences are clamped. Fees 15 and Paid 5 give 10; Fees 15
                // and Paid 20 give 0 rather than -5.
                if (this.Fees - this.Paid > 0)
                {
                    return this.Fees - this.Paid;
                }
                return 0;
            }
        }
        //应付金额减为0时打印小票逻辑优化
        /// <summary>
        /// 计费详情
        /// </summary>
        public string ChargeDetails { get; set; }
        /// <summary>
        /// 免费原因（已购车位+包月+夏）
        /// </summary>
        public string FreeReason { get; set; }

        public bool IsAlreadyProcess { get; set; }

        /// <summary>
        /// 停车事件类型
        /// </summary>
        public EnumParkEventType EventType { get; set; }
        #endregion
    }
}
