/*
 * Web API contract for fee, payment, coupon and matched-record calls. Each IWebApiProxy method
 * takes one parameter object. Apart from the QR link, each answers with ReturnData, whose Code and
 * Msg travel with a single Data item or an LstData list. Several parameter classes declare no
 * members.
 */
using FenneTec.QuateRix;
using System;
using System.Collections.Generic;

namespace LorlaDex.Entities.EnterOutManage.WebApi
{
    public interface IWebApi
    {
    }

    public interface IWebApiProxy
    {
        /// <summary>
        /// Types are fully qualified, so a same-named type in another imported namespace cannot be
        /// picked instead.
        /// </summary>
        LorlaDex.Entities.EnterOutManage.WebApi.ReturnData<LorlaDex.Entities.EnterOutManage.Discount> Coupons(LorlaDex.Entities.EnterOutManage.WebApi.CouponParameter para);
        /// <summary>
        /// Returns the link as a plain string rather than a ReturnData envelope.
        /// </summary>
        string GetPayQrcodeLink(LorlaDex.Entities.EnterOutManage.WebApi.GetPayQrcodeLinkParameter para);
        LorlaDex.Entities.EnterOutManage.WebApi.ReturnData<LorlaDex.Entities.EnterOutManage.WebApi.SearchMatchedResult> SearchMatchedEnterRecord(LorlaDex.Entities.EnterOutManage.WebApi.SearchMatchedParameter para);
        LorlaDex.Entities.EnterOutManage.WebApi.ReturnData<LorlaDex.Entities.EnterOutManage.WebApi.SearchMatchedPayResult> SearchMatchedPayResult(LorlaDex.Entities.EnterOutManage.WebApi.SearchMatchedParameter para);
        LorlaDex.Entities.EnterOutManage.WebApi.ReturnData<string> SendConfirmOpenGate(LorlaDex.Entities.EnterOutManage.WebApi.PadConfirmParameter para);
    }

    public class SearchMatchedPayResult
    {
        /// <summary>
        /// Holds one already converted entry record and stays null unless set.
        /// </summary>
        public EnterInfo ConvertToEnterInfo { get; set; }
    }

    public class SearchMatchedParameter
    {
        /// <summary>
        /// All fields but SearchType are strings, so the caller must format the out time itself.
        /// </summary>
        public string IoType { get; set; }
        public string Plate { get; set; }
        public int SearchType { get; set; }
        public string OutTime { get; set; }
    }

    /// <summary>
    /// Money is decimal here but int in GetPayQrcodeLinkParameter and CouponParameter, so code
    /// moving amounts between them must keep one unit.
    /// </summary>
    public class CalculateFeeResult
    {
        public int AbsolveMinute { get; set; }
        public decimal AccountReceivable { get; set; }
        public decimal Benefit { get; set; }
        public decimal Charge { get; set; }
        public int ChargeTempId { get; set; }
        public string CredentialNo { get; set; }
        public enmCredentialType CredentialType { get; set; }
        public string EnterPictures { get; set; }
        public DateTime EnterTime { get; set; }
        public DateTime FeesTime { get; set; }
        public decimal Paid { get; set; }
        public string Plate { get; set; }
        public string SealID { get; set; }
        public string SealName { get; set; }
        public enmParkChargeType ChargeType { get; set; }
        /// <summary>
        /// Initialised empty so callers can add discounts without a null check.
        /// </summary>
        public List<Discount> Discounts { get; set; } = new List<Discount>();
    }

    public class CalculateFeeParameter
    {
    }

    public class ConfirmChargeParameter
    {
    }

    public class PaidResult
    {
        public decimal Benefit { get; set; }
        public decimal Derate { get; set; }
        /// <summary>
        /// DiscountData is a list of strings and LastPaidTime is a string rather than a DateTime.
        /// </summary>
        public List<string> DiscountData { get; set; }
        public decimal FreeMoney { get; set; }
        public int IsSignatory { get; set; }
        public string LastPaidTime { get; set; }
        public decimal Paid { get; set; }
        public string SignatoryCode { get; set; }
        public string UserId { get; set; }
        public int WithHoldLimit { get; set; }
    }

    public class PaidParameter
    {
    }

    public class CouponParameter
    {
        public int serviceFee { get; set; }
        public int serviceFeeTime { get; set; }
        public string carNo { get; set; }
        public string recordId { get; set; }
        public string orderNo { get; set; }
    }

    public class PadConfirmParameter
    {
        public string CredentialNo { get; set; }
        public string EnterPicture { get; set; }
        public string EnterRecordId { get; set; }
        public DateTime EnterTime { get; set; }
        public string IP { get; set; }
        public string Plate { get; set; }
        public string EnterDeviceId { get; set; }
        public string EnterDeviceName { get; set; }
        public string SetMealName { get; set; }
    }

    public class GetPayQrcodeLinkParameter
    {
        public int charge { get; set; }
        public int chargeTotal { get; set; }
        public int discountAmount { get; set; }
        public int paid { get; set; }
        public string chargeDeviceID { get; set; }
        public string enterRecordId { get; set; }
        public string outRecordId { get; set; }
        public string plateNumber { get; set; }
        public string orderNo { get; set; }
    }

    /// <summary>
    /// Data and LstData are independent, so a reader must check whichever one the call fills.
    /// </summary>
    public class ReturnData<T>
    {
        public int Code { get; set; }
        public string Msg { get; set; }
        public T Data { get; set; }
        public List<T> LstData { get; set; }
    }

    public class SearchMatchedResult
    {
        /// <summary>
        /// Empty by default, so a result without records iterates without a null check.
        /// </summary>
        public List<EnterInfo> EnterInfos { get; set; } = new List<EnterInfo>();
    }

}
