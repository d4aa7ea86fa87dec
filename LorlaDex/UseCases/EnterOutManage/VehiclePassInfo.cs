/*
 * Carries one vehicle passage event through entry and exit handling. It holds the values to be
 * saved (credential, controller, vehicle, set meal, event time, picture, operator, serial number,
 * visitor, person, record id and gate status) and recognition details such as event type, offline
 * and manual flags, trustee flag and confidence. Further fields hold charge totals, entry time, a
 * sound id and a share order number. Every member is a plain get/set holder.
 */
using System;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.CredentialManage;
using LorlaDex.Entities.EnterOutManage;

namespace LorlaDex.UseCases.EnterOutManage
{
    public class VehiclePassInfo
    {
        /// <summary>
        /// The explicit backing fields here and below behave like auto-properties and all start
        /// false.
        /// </summary>
        private bool _soundFlag = false;

        #region for save
        public EnumCredentialType CredentialType { get; set; }
        public string CredentialNo { get; set; }
        public ParkingController Controller { get; set; }
        public Vehicle Vehicle { get; set; }
        /// <summary>
        /// Set separately from SetMealInfo; nothing in this class keeps the index and the info in
        /// step.
        /// </summary>
        public int SetMealIndex{ get; set; }
        public SetMealInfo SetMealInfo { get; set; }
        /// <summary>
        /// 通过时间
        /// </summary>
        public DateTime EventTime { get; set; }
        public string PicturePath { get; set; }
        public string OperatorNo { get; set; }
        public string SerialNo { get; set; }
        /// <summary>
        /// 是否访客
        /// </summary>
        public bool IsVisitor { get; set; }

        /// <summary>
        /// 当时预约访客信息记录
        /// </summary>
        public VisitorAppointmentInfo Visitor { get; set; }

        public string EnterRecordID{ get; set; }
        /// <summary>
        /// 是否人员
        /// </summary>
        public PersonnelInfo Person { get; set; }

        //口令标志 1 出场有效卡 1 出场无效卡 1 出场无记录 
        //        0 进场有效卡 0 进场无效卡 0 进场无记录
        /// <summary>
        /// 出入场类型
        /// </summary>
        public int EnterOutType { get; set; }

        public EnumOpenGateStatus OpenGateStatus { get; set; }

        #endregion

        #region for post plate recognizetion result

        /// <summary>
        /// 停车事件类型
        /// </summary>
        public EnumParkEventType ParkEventType { get; set; }
        /// <summary>
        /// 海思才有
        /// </summary>
        public int ExtendFlag { get; set; }
        public int OfflineFlag { get; set; }
        public bool SoundFlag
        {
            get { return _soundFlag; }
            set { _soundFlag = value; }
        }
        public bool IsManual { get; set; }
        public int TrusteeFlag { get; set; }
        /// <summary>
        /// 可信度
        /// </summary>
        public int CredibleDegree { get; set; }
        #endregion

        /// <summary>
        /// These four amounts are independent fields; nothing here derives one from another, so
        /// callers must fill each of them.
        /// </summary>
        public decimal AllDerate { get; set; }
        public decimal AllBenefit { get; set; }
        public decimal AccountReceivable { get; set; }
        public decimal AllCharge { get; set; }
        public DateTime EnterTime { get; set; }
        public EnumSound ChangingId { get; set; }
        public string ShareOrderNo { get; set; }

        private bool _IsSoltFullAllowEnter;
        public bool IsSoltFullAllowEnter
        {
            get { return _IsSoltFullAllowEnter; }
            set { _IsSoltFullAllowEnter = value; }
        }
        private bool _isBookSlot;
        public bool IsBookSlot
        {
            get { return _isBookSlot; }
            set { _isBookSlot = value; }
        }
        private bool _needSendValidationResult;
        public bool NeedSendValidationResult
        {
            get { return _needSendValidationResult; }
            set { _needSendValidationResult = value; }
        }
    }
}
