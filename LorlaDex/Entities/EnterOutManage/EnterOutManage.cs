/*
 * Declares the data types and the manager and proxy contracts for vehicle entry and exit, with
 * almost no logic of its own. The records nest. An OutInfo carries its EnterInfo and its Bill, and
 * a Bill carries an EnterInfo, Discounts, a PayMent and a SetMeal. EnterInfo and OutInfo share
 * DisplayAndSoundData, RecordFlags and OperatorInfo. Several of these types are filled or read by
 * name through the parameter-group converters, so their property names act as keys. The only
 * behaviour is the watermark text, the system-event enum text and OutInfo's default of sending the
 * open-gate command.
 */
using FenneTec.QuateRix;
using LorlaDex.Entities.CredentialManage;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.OperatorManage;
using System;
using System.Collections.Generic;

namespace LorlaDex.Entities.EnterOutManage
{
    /// <summary>
    /// This is an abstract class rather than an interface. All eleven members are abstract, so a
    /// subclass must supply every one of them.
    /// </summary>
    public abstract class AbsBillManage
    {
        public abstract int Add(Bill bill);
        public abstract void AddTempBill(Bill bill);
        /// <summary>
        /// Takes the entry record, the exit time and the discounts to apply, and returns the new
        /// Bill. The discounts arrive as an array, while Bill.Discounts is a List.
        /// </summary>
        public abstract Bill CreateBill(EnterInfo enterInfo, DateTime outTime, Discount[] discounts);
        /// <summary>
        /// Keyed by an entry record ID string. The result has the same List&lt;string&gt; shape as
        /// OutInfo.ChargeIdList.
        /// </summary>
        public abstract List<string> GetChargeIdList(string enterId);
        public abstract int GetFreeMinutes(int setMealId);
        public abstract List<Bill> GetPaidBills(string enterId);
        public abstract void SaveBill(Bill bill);
        public abstract bool SaveSyncChargeRecord(Bill bill);
        public abstract bool TraceCloudBill(Bill bill);
        public abstract bool TraceLocalBill(Bill bill);
        public abstract Bill UpdateBill(Bill bill);
    }

    /// <summary>
    /// Holds an area's remaining space count together with download and update timestamps and a
    /// flag for immediate download. IAreaParkingPlaceManager reads and updates it.
    /// </summary>
    public class AreaParkingPlaceInfo
    {
        public DateTime DownLoadTime { get; set; }
        public bool NeedDownLoadImmediately { get; set; }
        public DateTime UpdateTime { get; set; }
        public Area AreaInfo { get; set; }
        public int RemainParkingPlace { get; set; }
    }

    /// <summary>
    /// A slimmer form with only the area and its remaining count. It is the type that the
    /// parking-place-changed callback receives.
    /// </summary>
    public class AreaParkingPlaceStatisticsInfo
    {
        public int RemainParkingPlace { get; set; }
        public Area AreaInfo { get; set; }
    }

    /// <summary>
    /// The reply to IRequstAuthenticationProxy.RequestAuthentication. TimeStamp and TransactionId
    /// are strings, matching the fields of the same names on RequestAuthentication.
    /// </summary>
    public class AuthenticationResult
    {
        public string Message { get; set; }
        public int OpenFlag { get; set; }
        public int Status { get; set; }
        public string TimeStamp { get; set; }
        public string TransactionId { get; set; }
    }

    /// <summary>
    /// The charge record for one stay. Every money field here is a decimal. It keeps the EnterInfo
    /// it came from, plus its Discounts, Payment and SetMeal.
    /// </summary>
    public class Bill
    {
        public decimal AccountReceivable { get; set; }
        public decimal AllBenefit { get; set; }
        public decimal AllPaid { get; set; }
        public string AppUserId { get; set; }
        public decimal Benefit { get; set; }
        public EnumBillType BillType { get; set; }
        public string ChargeDetails { get; set; }
        public uint ChargeDeviceID { get; set; }
        public EnumParkChargeType ChargeType { get; set; }
        public string CredentialNo { get; set; }
        public decimal Derate { get; set; }
        public List<Discount> Discounts { get; set; }
        public EnterInfo EnterInfo { get; set; }
        public bool IsDefaultBill { get; set; }
        public bool IsTrustee { get; set; }
        /// <summary>
        /// The type is spelled PayMent, while the property is spelled Payment.
        /// </summary>
        public PayMent Payment { get; set; }
        public decimal ReplaceDeduct { get; set; }
        public int SignatoryCode { get; set; }
        /// <summary>
        /// This is a decimal here but an int on WithHoldInfo. An explicit cast from decimal to int
        /// truncates toward zero, so 12.5 becomes 12.
        /// </summary>
        public decimal WithHoldLimit { get; set; }
        public decimal AllFreeMoney { get; set; }
        public DateTime CreateTime { get; set; }
        public EnumCredentialType CredentialType { get; set; }
        public decimal Fees { get; set; }
        public DateTime FeesTime { get; set; }
        public decimal FreeMoney { get; set; }
        public decimal Paid { get; set; }
        public string Remark { get; set; }
        public SetMealInfo SetMeal { get; set; }
        public string VoucherPicPath { get; set; }
        public string ID { get; set; }
    }

    /// <summary>
    /// Passed to IParkingControllerProxy.DownLoadParkPrintInfo. It uses lower-case property names,
    /// the totals are strings rather than numbers, and the body is an array of typed lines.
    /// </summary>
    public class BoxPrinterInfo
    {
        public string[] cashArray { get; set; }
        public string cashTotal { get; set; }
        public string transactionId { get; set; }
        public BoxPrinterLineInfo[] printline { get; set; }
    }

    /// <summary>
    /// Has no members, so an instance passed to or returned by ISyncProxy carries no fields.
    /// </summary>
    public class CarNoInfo
    {
    }

    /// <summary>
    /// Has no members. ISyncProxy.ChangeQrcodeRequest sends it and receives a ChangeQrcodeResponse.
    /// </summary>
    public class ChangeQrcodeRequest
    {
    }

    public class ChangeQrcodeResponse
    {
        public string orderNo { get; set; }
        public int result { get; set; }
        public string oddUrl { get; set; }
    }

    /// <summary>
    /// Converted to and from device parameter groups by name, so SealID travels under the key
    /// sealID. Renaming it changes that key.
    /// </summary>
    public class ChargeStandardSealTypeParam
    {
        public int SealID { get; set; }
    }

    /// <summary>
    /// Also travels through the parameter groups, under the keys configFilePath and feeNO.
    /// </summary>
    public class ChargingStandardInfo
    {
        public string ConfigFilePath { get; set; }
        public string FeeNO { get; set; }
    }

    /// <summary>
    /// Check takes this same type and also returns it, so one object holds both the inputs and the
    /// Result, Reason and rule fields.
    /// </summary>
    public class CheckValidationState
    {
        public CredentialInfo Credential { get; set; }
        public string CredentialNo { get; set; }
        public EnumCredentialType CredentialType { get; set; }
        public int EnterOutType { get; set; }
        public EnumCheckValidationReason enumReason { get; set; }
        public DateTime EventTime { get; set; }
        public string Information { get; set; }
        public bool IsManual { get; set; }
        public bool IsSoltFullAllowEnter { get; set; }
        public bool IsVisitor { get; set; }
        public EnumParkEventType ParkEventType { get; set; }
        public ParkingController ParkingController { get; set; }
        public Vehicle PassVehicle { get; set; }
        public PlaceShareInfo PlaceShareInfo { get; set; }
        public string Reason { get; set; }
        public EnumCheckValidationResult Result { get; set; }
        public PassageRulesInfo RuleInfo { get; set; }
        public SetMealInfo SetMealResult { get; set; }
        public VisitorInfo Visitor { get; set; }
    }

    /// <summary>
    /// Has no members, so IDiscountManager.AddCloudDiscount receives no fields through it.
    /// </summary>
    public class CloudDiscount
    {
    }

    /// <summary>
    /// The base class of Coupon. It is filled from a device discount record by matching names while
    /// ignoring case, so fields missing from the record keep their defaults.
    /// </summary>
    public class Discount
    {
        public decimal DiscountValue { get; set; }
        public string Remark { get; set; }
        public int State { get; set; }
        public string TicketNO { get; set; }
        public CredentialInfo Credential { get; set; }
        public EnumDiscountType DiscountType { get; set; }
    }

    public class DiscountPolicy
    {
    }

    /// <summary>
    /// A display and sound payload with three LED text lines, sound fields, two forms of LCD data
    /// and the fee figures. IParkingControllerProxy.Sound takes it whole, whereas SoundCustom takes
    /// the sound and LED lines as separate strings.
    /// </summary>
    public class DisplayAndSoundData
    {
        public decimal AccountReceivable { get; set; }
        public EnumSound ChangingId { get; set; }
        public string DefaultSound { get; set; }
        public int EnterOutType { get; set; }
        public DateTime EnterTime { get; set; }
        public bool IsLcdDefaultMsg { get; set; }
        public string Led1DisplayData { get; set; }
        public string Led2DisplayData { get; set; }
        public string Led3DisplayData { get; set; }
        public DateTime OutTime { get; set; }
        public string Plate { get; set; }
        public string Sound { get; set; }
        /// <summary>
        /// Free-text LCD content, kept next to the structured LcdDisplayData and the
        /// IsLcdDefaultMsg flag.
        /// </summary>
        public CustomLcdDisplayData CustomLcdDisplayData { get; set; }
        public LcdDisplayData LcdDisplayData { get; set; }
        public int SealId { get; set; }
        public int AbsolveMinute { get; set; }
        public decimal Benefit { get; set; }
        public decimal Derate { get; set; }
        public decimal Fees { get; set; }
        public VirtualSlotInfo VirtualSlot { get; set; }
    }

    /// <summary>
    /// The entry record. CvtEnterRecord fills it from a park-in record group by name, so only
    /// properties whose names match a key, ignoring case, are set. Renaming a property, including
    /// misspelt ones such as IsOnlineReqeust, changes which key it is read from.
    /// </summary>
    public class EnterInfo
    {
        public uint BoxID { get; set; }
        public CredentialInfo Credential { get; set; }
        public int CredibleDegree { get; set; }
        public int DataSource { get; set; }
        public DisplayAndSoundData DisplayAndSoundData { get; set; }
        public int EnterOutType { get; set; }
        public string EnterPicturePath { get; set; }
        public DateTime EnterTime { get; set; }
        public EnumParkEventType EventType { get; set; }
        public string ID { get; set; }
        public bool IsBookSlot { get; set; }
        public bool IsManual { get; set; }
        /// <summary>
        /// An int flag, separate from the OnlineCalcState object at the end of the class.
        /// </summary>
        public int IsOnlineCalc { get; set; }
        public bool IsVisitor { get; set; }
        public string Logo { get; set; }
        public bool NeedSendValidationResult { get; set; }
        public string OriginalPlate { get; set; }
        public ParkingController ParkingController { get; set; }
        public PlaceShareInfo PlaceShareInfo { get; set; }
        public string Plate { get; set; }
        public int PlateColor { get; set; }
        public string Remark { get; set; }
        public SetMealInfo SetMeal { get; set; }
        public bool SoundFlag { get; set; }
        public double TempTotalSeconds { get; set; }
        public string VehicleColor { get; set; }
        public string VisitorAppointmentNo { get; set; }
        public WithHoldInfo WithHold { get; set; }
        public DateTime FeesEndTime { get; set; }
        public RecordFlags Flags { get; set; }
        public bool IsOnlineReqeust { get; set; }
        public OperatorInfo Operator { get; set; }
        public OnlineCalcState OnlineCalcState { get; set; }
    }

    /// <summary>
    /// Saved by IEventManager.Save and sent by ISyncProxy.UploadEvent. Data is an untyped object.
    /// DeviceID and SourceDeviceID are kept as separate values.
    /// </summary>
    public class EventInfo
    {
        public string CredentialNo { get; set; }
        public object Data { get; set; }
        public uint DeviceID { get; set; }
        public string EventContent { get; set; }
        public EnumEventLevel EventLevel { get; set; }
        public EnumEventType EventType { get; set; }
        public string Remark { get; set; }
        public EnumCredentialType CredentialType { get; set; }
        public string DeviceName { get; set; }
        public string EventID { get; set; }
        public DateTime EventTime { get; set; }
        public string PicFilePath { get; set; }
        public uint SourceDeviceID { get; set; }
        public string OperatorName { get; set; }
        public string OperatorNo { get; set; }
        public enumDeviceType DeviceType { get; set; }
    }

    /// <summary>
    /// The request of ISyncProxy.FacePayRequest. It is answered by FacePayReply, and both carry an
    /// OrderNo.
    /// </summary>
    public class FacePayRequest
    {
        public string CarNO { get; set; }
        public int PayType { get; set; }
        public string AuthCode { get; set; }
        public string OrderNo { get; set; }
    }

    /// <summary>
    /// SetParkingPlaceChangedCallback takes an Action that receives the statistics type, rather
    /// than exposing an event.
    /// </summary>
    public interface IAreaParkingPlaceManager
    {
        List<AreaParkingPlaceInfo> GetAllAreaParkingPlaceInfo();
        List<AreaParkingPlaceStatisticsInfo> GetAllStatistics();
        AreaParkingPlaceInfo GetAreaParkingPlaceByDeviceID(uint id);
        List<uint> GetDeviceIDByPlaceArea(string text);
        List<ParkingController> GetScheduleAreaDevice();
        AreaParkingPlaceStatisticsInfo GetStatisticsByAreaNO(string text);
        bool UpdateAreaParkingPlace(AreaParkingPlaceInfo areaParkingPlaceInfo);
        bool UpdateParkingPlaceStatistics(AreaParkingPlaceStatisticsInfo areaParkingPlaceStatisticsInfo);
        void SetParkingPlaceChangedCallback(Action<AreaParkingPlaceStatisticsInfo> areaParkingPlaceStatisticsInfo);
        bool CheckIsScheduleArea(string text);
    }

    public interface IChargingStandardManager
    {
        bool DeleteChargingStandard(ChargingStandardInfo chargingStandardInfo);
        bool DeleteChargingStandardParam(ChargeStandardSealTypeParam chargeStandardSealTypeParam);
        ChargingStandardInfo Get();
        bool SaveChargingStandard(ChargingStandardInfo chargingStandardInfo);
        bool SaveChargingStandardParam(ChargeStandardSealTypeParam chargeStandardSealTypeParam);
        bool SaveMonthCardChargingStandard(MonthDelayParam monthDelayParam);
        List<ChargeStandardSealTypeParam> GetParam();
    }

    /// <summary>
    /// Check takes the state and returns it, and Next holds another ICheckValidationManager, so
    /// instances can be linked into a chain.
    /// </summary>
    public interface ICheckValidationManager
    {
        CheckValidationState Check(CheckValidationState checkValidationState);
        ICheckValidationManager Next { get; set; }
    }

    /// <summary>
    /// Has no members.
    /// </summary>
    public interface ICouponManager
    {
    }

    public interface IDiscountManager
    {
        int AddCloudDiscount(CloudDiscount cloudDiscount);
    }

    public interface IDiscountPolicyManager
    {
        List<DiscountPolicy> GetAllPolicy();
    }

    /// <summary>
    /// Takes the query together with the discount to use, and returns an int.
    /// </summary>
    public interface IDiscountProxy
    {
        int UseCloudDiscount(QueryDiscount qryDiscount, Discount discount);
    }

    /// <summary>
    /// Handles the basic display and sound entries, plus card and holiday extensions. The two
    /// extension Delete methods take no key.
    /// </summary>
    public interface IDisplayAndSoundDataManager
    {
        int AddBasicData(DisplayAndSoundData displayAndSoundData);
        int AddExtendCard(OfflineDisplayAndSoundDataExtendCard offlineDisplayAndSoundDataExtendCard);
        int AddExtendHoliday(OfflineDisplayAndSoundDataExtendHoliday offlineDisplayAndSoundDataExtendHoliday);
        int DeleteExtendCard();
        int DeleteExtendHoliday();
        List<DisplayAndSoundData> GetAllBasicData(bool flag);
        List<OfflineDisplayAndSoundDataExtendCard> GetAllExtendCard();
        List<OfflineDisplayAndSoundDataExtendHoliday> GetAllExtendHoliday();
    }

    /// <summary>
    /// Get has three overloads: by plate, by credential type and number, and by type, number, entry
    /// type and time. GetCenterOrDb has the same parameters as the last one.
    /// </summary>
    public interface IEnterManager
    {
        int Add(EnterInfo enterInfo);
        bool CheckEntered(EnumCredentialType enumCredentialType, string text);
        List<EnterInfo> FrontBackLastIllegibilitySearch(string text, string text2, string text3, string text4, string text5);
        EnterInfo Get(EnumCredentialType enumCredentialType, string text, EnumDeviceEntryType enumDeviceEntryType, DateTime time);
        EnterInfo GetCenterOrDb(EnumCredentialType enumCredentialType, string text, EnumDeviceEntryType enumDeviceEntryType, DateTime time);
        EnterInfo GetEnterInfoByRecID(string text);
        List<EnterInfo> GetFuzzyRecord(List<string> texts, int value, DateTime time);
        List<EnterInfo> GetNoPlate();
        List<EnterInfo> GetRecordByCarNoAndEnterTime(string text, string text2);
        bool SaveSyncEnterRecord(EnterInfo enterInfo);
        /// <summary>
        /// Marks by a single string here. The overload below marks by credential number, entry type
        /// and exit time instead.
        /// </summary>
        int SetWasGone(string text);
        int SetWasGone(string credentialNo, int entryType, DateTime outTime);
        EnterInfo Get(string plate);
        EnterInfo Get(EnumCredentialType type, string no);
        bool UpdateOnlineCalc(OnlineCalcState onlineCalcState);
        bool UpdateWithHoldInfo(WithHoldInfo withHoldInfo);
        EnterInfo GetSmallInEnterInfo(EnumCredentialType enumCredentialType, string text, DateTime time);
        int IsMonthOut(int value, string text, DateTime time);
        OnlineCalcState GetOnlineCalcStateByInID(string enterId);
    }

    public interface IEventManager
    {
        string GetEnumText(EnumParkEventType enumParkEventType);
        bool Save(EventInfo eventInfo);
    }

    public interface IInPortInfoManager
    {
        void Add(InPortInfo inPortInfo);
        /// <summary>
        /// Returns void and takes a reference-type argument, so any result can only come back
        /// through that object's properties.
        /// </summary>
        void GetInPortInfo(InPortInfo inPortInfo);
        void Update(InPortInfo inPortInfo);
    }

    public interface INotMotorVehicle
    {
        int Save(NotMotorVehiclePassInfo notMotorVehiclePassInfo);
    }

    public interface IOutInfoManager
    {
        int Add(OutInfo outInfo);
        bool SaveSyncOutRecord(OutInfo outInfo);
        OutInfo GetOutInfoByEnterId(string text);
        OutInfo GetOutInfoByPersonId(int value, DateTime time, DateTime time2);
        bool IsOut(string text);
        bool IsOutByPlate(string text, string text2, DateTime time);
    }

    public interface IParkBllLogsManager
    {
        void AddLog(string text, string text2, int value);
        void DeleteLog();
        string GetLogs(string plate, DateTime date, SearchParkBillLogs type);
    }

    public interface IParkInfoManager
    {
        string GetQRCodeUrl(string text);
    }

    /// <summary>
    /// Capture and the two charge-standard getters return an int code and pass their data back
    /// through ref parameters. C# requires those variables to be assigned before the call.
    /// </summary>
    public interface IParkingControllerProxy
    {
        int Capture(ParkingController controller, ref string ImgPath);
        int GetChargeStandardSealTypeParam(ParkingController deviceInfo, ref List<ChargeStandardSealTypeParam> csstpInfos);
        int GetChargingStandardInfo(ParkingController deviceInfo, ref ChargingStandardInfo csiInfo);
        /// <summary>
        /// Without an explicit argument, both the front and back gates are requested.
        /// </summary>
        bool OpenGate(ParkingController controller, EnumPassBarrierOpen barrierOpen = EnumPassBarrierOpen.FrontAndBackGate);
        bool RemoteOperate(ParkingController controller, RemoteControlInfo info);
        string RequestSnap(ParkingController controller, int channel);
        bool Sound(ParkingController controller, DisplayAndSoundData dasData);
        string TryGetSoundContent(uint deviceId);
        bool DownLoadParkPrintInfo(ParkingController pc, BoxPrinterInfo boxPrintInfo);
        bool DownLoadPayDrcodeLink(ParkingController pc, PayDrcodeLinkInfo Info);
        void SetDevActiveList();
        bool DownLoadParkingPlace(ParkingController deviceInfo, int Place);

        bool SoundWelcome(ParkingController controller, string plate);
        bool SoundByeBye(ParkingController controller, string plate);
        /// <summary>
        /// The three LED lines default to empty strings, so a sound can be sent without any text.
        /// </summary>
        bool SoundCustom(ParkingController controller, string sound, string led1DisplayData = "", string led2DisplayData = "", string led3DisplayData = "");
        bool NotifyAccountReceivableInfo(ParkingController controller, decimal fees);
        int SetDebugMode(ParkingController controller, bool debugMode);
    }

    public interface IPayTypeManager
    {
        List<PayTypeInfo> GetSupportPayTypes();
    }

    public interface IPictureProcessManager
    {
        List<ProcessImage> GetAllUnPrintImg();
        List<ProcessImage> GetUnProcessImg(string text, int value);
        /// <summary>
        /// Returns a list of ProcessImage rather than a count.
        /// </summary>
        List<ProcessImage> Add(ProcessImage processImage);
        void Delete(ProcessImage processImage);
        void DeleteTryTimesOver10();
        void Update(int value, int value2, string text, string text2);
    }

    public interface IPlaceShareManager
    {
        bool AddPlaceShare(PlaceShareInfo placeShareInfo);
        List<PlaceShareInfo> GetAllPlaceShareInfo();
        bool UpdatePlaceShare(PlaceShareInfo placeShareInfo);
        PlaceShareInfo GetByShareOrderID(string text);
        void IsEnterBeforStartTime(EnterInfo enterInfo);
    }

    /// <summary>
    /// Has no members.
    /// </summary>
    public interface IReceiptPrinter
    {
    }

    /// <summary>
    /// Stores requests as RecordBuffer JSON. ProcessEndingUpdateFlag is overloaded by a string or
    /// by a device ID.
    /// </summary>
    public interface IRequestManager
    {
        RecordBuffer GetHaveNoPlateRecord(uint id);
        RecordBuffer GetUnProcessRecord();
        List<RecordBuffer> InitUnProcessQueue();
        bool SaveRecordJson(RecordBuffer recordBuffer);
        void DeleteRecord();
        void ProcessEndingUpdateFlag(bool flag, string text);
        void ProcessEndingUpdateFlag(bool status, uint deviceId);
    }

    /// <summary>
    /// Keyed by a ulong ID. The records are plain JSON strings rather than RecordBuffer objects.
    /// </summary>
    public interface IRequestOutManager
    {
        List<string> GetListUnProcessRecord();
        bool SaveOutRecordJson(ulong id, string text);
        void ProcessEndingUpdateFlag(bool flag, ulong id);
    }

    public interface IRequstAuthenticationProxy
    {
        AuthenticationResult RequestAuthentication(RequestAuthentication request);
    }

    public interface ISlotBookManager
    {
        bool Add(SlotBook slotBook);
        List<SlotBook> GetSlotBook();
        SlotBook JudgeIsSlotBookCar(string text);
        bool UpdateStatus(SlotBook slotBook);
    }

    public interface ISyncProxy
    {
        CarNoInfo GetCarNoInfo(string text);
        bool UpdateCarNoInfo(CarNoInfo carNoInfo);
        PayResult OnlineBillPayRequest(UploadOrderParam uploadOrderParam);
        void ApplyParkLotToCenter(InPortInfo inPortInfo);
        FacePayReply FacePayRequest(FacePayRequest facePayRequest);
        void NotifyLockCarOut(NotifyLockCarOut notifyLockCarOut);
        /// <summary>
        /// Returns one AreaRemainInfo per area for the given device.
        /// </summary>
        List<AreaRemainInfo> AreaParkingPlaceRequest(uint deviceId);
        ChangeQrcodeResponse ChangeQrcodeRequest(ChangeQrcodeRequest request);
        OnlineCalcSupport CheckSupportOnlineCalc(string credentialNo);
        void UploadEvent(EventInfo eventInfo);
    }

    public interface ISystemEvent
    {
        bool Save(SystemEventInfo systemEventInfo);
    }

    public interface IVideoSourceManager
    {
        void AddVideoSource(List<VideoSource> videoSources);
        List<VideoSource> GetVideoSource();
    }

    /// <summary>
    /// Both methods return a bool for success, and each takes the whole VideoSource.
    /// </summary>
    public interface IVideoSourceProxy
    {
        bool CloseVideoSource(VideoSource source);
        bool OpenVideoSource(VideoSource source);
    }

    /// <summary>
    /// Stored and updated by IInPortInfoManager, and also sent by ISyncProxy.ApplyParkLotToCenter.
    /// </summary>
    public class InPortInfo
    {
        public string CredentialNo { get; set; }
        public EnumCredentialType CredentialType { get; set; }
        public uint DeviceId { get; set; }
        public EnumInPortStatus Status { get; set; }
        public DateTime EventTime { get; set; }
    }

    /// <summary>
    /// Has no members, so SaveMonthCardChargingStandard receives no fields through it.
    /// </summary>
    public class MonthDelayParam
    {
    }

    public class NotMotorVehiclePassInfo
    {
        public DataSource DataSource { get; set; }
        public string ID { get; set; }
        public ParkingController ParkingController { get; set; }
        public DateTime PassTime { get; set; }
        public string PicPath { get; set; }
        public OperatorInfo Operator { get; set; }
    }

    /// <summary>
    /// The card extension of the offline display and sound data, keyed by SealId.
    /// </summary>
    public class OfflineDisplayAndSoundDataExtendCard
    {
        public bool NeedCarNum { get; set; }
        public bool NeedHello { get; set; }
        public string SealNamePlay { get; set; }
        public string Title { get; set; }
        public int SealId { get; set; }
    }

    /// <summary>
    /// The holiday extension. It has a greeting text and a start and end DateTime.
    /// </summary>
    public class OfflineDisplayAndSoundDataExtendHoliday
    {
        public string Hello { get; set; }
        public DateTime EndDateDtm { get; set; }
        public DateTime StartDateDtm { get; set; }
    }

    /// <summary>
    /// Saved through IEnterManager.UpdateOnlineCalc and read back by GetOnlineCalcStateByInID. It
    /// is the exit-side counterpart of OnlineCalcSupport's entry texts.
    /// </summary>
    public class OnlineCalcState
    {
        /// <summary> 入场记录号 </summary>
        public string RecordId { get; set; }
        public DateTime EndTime { get; set; }
        public int OnlineCalcType { get; set; }
        public string OutSoundText { get; set; }
        public string SoftText { get; set; }
        public string[] OutScreenText { get; set; }
    }

    /// <summary>
    /// The exit record. It carries the entry record and the Bill, and its amounts are decimals like
    /// Bill's.
    /// </summary>
    public class OutInfo
    {
        public decimal AccountReceivable { get; set; }
        public decimal AllBenefit { get; set; }
        public decimal AllCharge { get; set; }
        public decimal AllDerate { get; set; }
        public Bill Bill { get; set; }
        public uint BoxID { get; set; }
        public decimal CompareFailProcessCharge { get; set; }
        public enumCompareFailMode CompareFailProcessMode { get; set; }
        public CredentialInfo Credential { get; set; }
        public string CredentialNO { get; set; }
        public EnumCredentialType CredentialType { get; set; }
        public int CredibleDegree { get; set; }
        public DisplayAndSoundData DisplayAndSoundData { get; set; }
        public EnterInfo EnterInfo { get; set; }
        public int EnterOutType { get; set; }
        public EnumPlateColor EumPlateColor { get; set; }
        public EnumParkEventType EventType { get; set; }
        public string ID { get; set; }
        public bool IsLock { get; set; }
        public bool IsManual { get; set; }
        /// <summary> 开闸时是否向控制机发开闸命令；代码只在取消时置 false，故默认发 </summary>
        public bool IsNeedSendOpenGateCmd { get; set; } = true;
        public bool IsOnlineReqeust { get; set; }
        public string Logo { get; set; }
        public bool NeedSendValidationResult { get; set; }
        public string OriginalPlate { get; set; }
        public string OutPicture { get; set; }
        public DateTime OutTime { get; set; }
        public ParkingController ParkingController { get; set; }
        public string Plate { get; set; }
        public int PlateColor { get; set; }
        public string Remark { get; set; }
        public SetMealInfo SetMeal { get; set; }
        public bool SoundFlag { get; set; }
        public string VehicleColor { get; set; }
        public decimal AllFreeMoney { get; set; }
        public RecordFlags Flags { get; set; }
        public OperatorInfo Operator { get; set; }
        /// <summary>
        /// Has the same shape as the result of AbsBillManage.GetChargeIdList.
        /// </summary>
        public List<string> ChargeIdList { get; set; }
    }

    /// <summary>
    /// Passed to IParkingControllerProxy.DownLoadPayDrcodeLink. Money is an int here, while Bill
    /// keeps its amounts as decimals.
    /// </summary>
    public class PayDrcodeLinkInfo
    {
        public string CarPlate { get; set; }
        public int FacePayFlag { get; set; }
        public int Money { get; set; }
        public int PaperMoneyFlag { get; set; }
        public string PayLink { get; set; }
        public string TransactionID { get; set; }
    }

    public class PayMent
    {
        public decimal ActualPaid { get; set; }
        public decimal Exchange { get; set; }
        public PayTypeInfo PayType { get; set; }
        public DateTime PayTime { get; set; }
        public OperatorInfo Cashier { get; set; }
    }

    /// <summary>
    /// Shared by PayMent and IPayTypeManager.GetSupportPayTypes.
    /// </summary>
    public class PayTypeInfo
    {
        public string Description { get; set; }
        public int ID { get; set; }
        public string Name { get; set; }
        public bool WitholdFlag { get; set; }
        public bool IsCloudPay { get; set; }
    }

    /// <summary>
    /// Dates and times are held in separate DateTime fields, and BufferMinutes is a plain int.
    /// </summary>
    public class PlaceShareInfo
    {
        public int BufferMinutes { get; set; }
        public DateTime CalcFreeStartTime { get; set; }
        public DateTime EndDate { get; set; }
        public DateTime EndTime { get; set; }
        public enumPlaceShareEvent PlaceShareEvent { get; set; }
        public bool PlaceShareFlag { get; set; }
        public string ShareOrderID { get; set; }
        public int ShareRule { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime StartDate { get; set; }
    }

    /// <summary>
    /// StartTime is a string rather than a DateTime.
    /// </summary>
    public class QueryCarportResponse
    {
        public string StartTime { get; set; }
        public string ImgPlatePath { get; set; }
        public string RecordId { get; set; }
    }

    /// <summary>
    /// ToGroup sends it under the camel-cased keys of these four properties.
    /// </summary>
    public class QueryDiscount
    {
        public string DiscountNo { get; set; }
        public string Text { get; set; }
        public string CredentialNo { get; set; }
        public string EnterRecordId { get; set; }
    }

    public class ReceiptInfo
    {
    }

    /// <summary>
    /// RecordId, DeviceId and Plate sit next to the raw JSON, so a record can be looked up without
    /// parsing it.
    /// </summary>
    public class RecordBuffer
    {
        public string RecordId { get; set; }
        public uint DeviceId { get; set; }
        public string Plate { get; set; }
        /// <summary> 请求的 JSON </summary>
        public string Json { get; set; }
    }

    /// <summary>
    /// Passed to IParkingControllerProxy.RemoteOperate. Command uses the protocol enum, and
    /// TrascationID keeps its spelling.
    /// </summary>
    public class RemoteControlInfo
    {
        public enmAction Command { get; set; }
        public uint DeviceID { get; set; }
        public int From { get; set; }
        public int OperateMode { get; set; }
        public string OperatorNO { get; set; }
        public string PersonNO { get; set; }
        public string TrascationID { get; set; }
    }

    /// <summary>
    /// CredentialType is an int here, while most other types use EnumCredentialType.
    /// </summary>
    public class RequestAuthentication
    {
        public string CarNo { get; set; }
        public string CredentialNo { get; set; }
        public string DeviceName { get; set; }
        public DateTime EventTime { get; set; }
        public string PictureFilePath { get; set; }
        public int PlateColor { get; set; }
        public string TimeStamp { get; set; }
        public string TransactionId { get; set; }
        public uint DeviceId { get; set; }
        public int CredentialType { get; set; }
    }

    /// <summary>
    /// Added, listed and updated through ISlotBookManager. JudgeIsSlotBookCar returns one of these
    /// records, looked up by a string.
    /// </summary>
    public class SlotBook
    {
        public int ID { get; set; }
        public string Plate { get; set; }
        public int Status { get; set; }
    }

    public class SystemEventInfo
    {
        public string CredentialNo { get; set; }
        public uint DeviceID { get; set; }

        public EnumSystemEventType EventType { get; set; }

        /// <summary>
        /// Gives the enum member's name. A value with no named member comes out as its number.
        /// </summary>
        public string CvtEnumSystemEventTypeTostring()
        {
            return EventType.ToString();
        }
    }

    /// <summary>
    /// CamreaIp and IPAddress are separate strings, and DisplayHandler is a raw IntPtr window
    /// handle.
    /// </summary>
    public class VideoSource
    {
        public string CamreaIp { get; set; }
        public int Channel { get; set; }
        public IntPtr DisplayHandler { get; set; }
        public int DisplayIndex { get; set; }
        public string IPAddress { get; set; }
        public int LoginID { get; set; }
        public string Name { get; set; }
        public uint MasterID { get; set; }
    }

    /// <summary>
    /// WithHoldLimit is an int here, so Bill's decimal limit must be converted to fit it.
    /// </summary>
    public class WithHoldInfo
    {
        public string CarNo { get; set; }
        public int IsSignatory { get; set; }
        public string RecordId { get; set; }
        public int SignatoryCode { get; set; }
        public string UserId { get; set; }
        public int WithHoldLimit { get; set; }
    }

    /// <summary>
    /// Listed by IPictureProcessManager. TryTimes and Status are plain ints.
    /// </summary>
    public class ProcessImage
    {
        public string PicPath { get; set; }
        public string RecordId { get; set; }
        public int Status { get; set; }
        public int TryTimes { get; set; }
        public string WaterString { get; set; }
    }

    /// <summary>
    /// Every flag here is an int rather than a bool.
    /// </summary>
    public class RecordFlags
    {
        public int ExtendFlag { get; set; }
        public int OfflineFlag { get; set; }
        public int TrusteeFlag { get; set; }
        public int OnlineCalcType { get; set; }
    }

    /// <summary>
    /// Sent by ISyncProxy.NotifyLockCarOut. It carries both a person number and an operator number.
    /// </summary>
    public class NotifyLockCarOut
    {
        public uint DeviceId { get; set; }
        public int NotifyType { get; set; }
        public string PersonNo { get; set; }
        public string Plate { get; set; }
        public string OperatorNo { get; set; }
        public DateTime Time { get; set; }
    }

    /// <summary>
    /// An area number together with the devices that belong to it.
    /// </summary>
    public class Area
    {
        public string No { get; set; }
        public List<DeviceInfo> Devices { get; set; }
    }

    public class WatermarkBaseInfo
    {
        public string CredentialNO { get; set; }
        public DateTime EventTime { get; set; }
        public string Logo { get; set; }
        public string OperatorName { get; set; }
        public string ParkingControllerName { get; set; }
        public string Plate { get; set; }
        public int PlateColor { get; set; }

        /// <summary> 图片水印文字 </summary>
        public string ToWatermarkString()
        {
            // Null fields print as empty text. The time uses a four-digit year and a 24-hour
            // clock. A PlateColor with no enmPlateColor member prints as its number, so 99 shows
            // as "99".
            return string.Format("车牌:{0} 凭证:{1} 车道:{2} 操作员:{3} 时间:{4:yyyy-MM-dd HH:mm:ss} 车标:{5} 颜色:{6}",
                Plate, CredentialNO, ParkingControllerName, OperatorName, EventTime, Logo, (enmPlateColor)PlateColor);
        }
    }

    /// <summary>
    /// The fees are ints, while the minute counts are strings.
    /// </summary>
    public class UploadOrderParam
    {
        public int ChargeType { get; set; }
        public DateTime CreateTime { get; set; }
        public string CredentialNo { get; set; }
        public EnumCredentialType CredentialType { get; set; }
        public int CurType { get; set; }
        public int DeductFee { get; set; }
        public string Desc { get; set; }
        public int DiscountFee { get; set; }
        public DateTime EndTime { get; set; }
        public string FreeMinute { get; set; }
        public string GoodsTitle { get; set; }
        public int OtherFee { get; set; }
        public string PartNer { get; set; }
        public string PolicyMinute { get; set; }
        public int ServiceFee { get; set; }
        public int ServiceFeeTime { get; set; }
        public DateTime StartTime { get; set; }
        public string SurplusMinute { get; set; }
        public int TotalFee { get; set; }
        public int TransportFee { get; set; }
        public Vehicle VehicleInfo { get; set; }
        public string OrderNo { get; set; }
    }

    /// <summary>
    /// Money values and the remaining days are strings, formatted before they are stored here.
    /// </summary>
    public class LcdDisplayData
    {
        public string Balance { get; set; }
        public string CarNum { get; set; }
        public DateTime InTime { get; set; }
        public string LcdText { get; set; }
        public int MenuId { get; set; }
        public DateTime OutTime { get; set; }
        public string RealPay { get; set; }
        public string RemainDays { get; set; }
        public string StayTime { get; set; }
        public string NeedPay { get; set; }
    }

    public class CustomLcdDisplayData
    {
        public string Text { get; set; }
    }

    public class PayResult
    {
        public int PayType { get; set; }
        public string Status { get; set; }
        public string OrderNo { get; set; }
    }

    /// <summary>
    /// Answers FacePayRequest. Result is an int code, and PayTime is a string.
    /// </summary>
    public class FacePayReply
    {
        public int payTypeId { get; set; }
        public int Result { get; set; }
        public string Msg { get; set; }
        public string OrderNo { get; set; }
        public string PayTime { get; set; }
    }

    /// <summary>
    /// Extends Discount with NO and Way, so a Coupon can go wherever a Discount is expected.
    /// </summary>
    public class Coupon : Discount
    {
        public string NO { get; set; }
        public int Way { get; set; }
    }


    public class BoxPrinterLineInfo
    {
        public string info { get; set; }
        public int type { get; set; }
    }

    /// <summary>
    /// AreaNo is a string, as are the area numbers that IAreaParkingPlaceManager takes.
    /// </summary>
    public class AreaRemainInfo
    {
        public string AreaNo { get; set; }
        public int AreaRemainParkingPlace { get; set; }
    }

    /// <summary>
    /// Carries the entry-side texts and a CanEnter flag. OnlineCalcState holds the matching exit
    /// texts.
    /// </summary>
    public class OnlineCalcSupport
    {
        public bool CanEnter { get; set; }
        public string InSoundText { get; set; }
        public string SoftText { get; set; }
        public string[] InScreenText { get; set; }
    }
}
