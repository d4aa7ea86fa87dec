/*
 * Acts as the client for the central web API. Each public call first probes a test endpoint with a
 * 500 ms timeout. It then POSTs the parameter object, serialized to JSON, as form field "param",
 * and maps the JSON reply's code, msg and data into a ReturnData. Some calls also send a "singn"
 * field, the MD5Lower of param joined with EnvironmentInfo.Singn. A failed probe, an empty reply
 * and a deserialization exception all become Code -1000. CenterUrl is the only shared state; it is
 * set in the constructor or by SetURL and read by every request.
 */
using System;
using System.Collections.Generic;
using FenneTec.QuateRix;
using LorlaDex.Adapters.EntityConvert;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.EnterOutManage.WebApi;
using LorlaDex.Entities.Utility;
using FenneTec.PRIREBEXParkEntities.ParkBox;

using NewG3.Framework.Extend;
using Newtonsoft.Json;
using System.Collections.Specialized;
using System.Net;

namespace LorlaDex.Infrastructures.Proxy.ExternInterface
{
    public class WebApiProxy : LorlaDex.Entities.EnterOutManage.WebApi.IWebApiProxy, IWebApi
    {
        /// <summary>
        /// Base address for every endpoint. When non-empty it ends in '/', so relative paths such
        /// as "api/parking/..." append as a path segment.
        /// </summary>
        private string CenterUrl = "";
       
        public WebApiProxy()
        {
            //从key-value配置中读取。
            ISetting setting = EnvironmentInfo.Dependency.ResolveType<ISetting>();
            // Uses the same trailing-slash rule as SetURL. An empty setting stays empty, leaving
            // every endpoint URL relative.
            CenterUrl = setting.Get("CalFeeUrl");
            if (CenterUrl.Length > 0)
            {
                if (CenterUrl[CenterUrl.Length - 1] != '/')
                    CenterUrl += "/";
            }
        }

        /// <summary>
        /// Replaces the configured base for all later calls. A value not ending in '/' gets one
        /// appended, e.g. "abc" becomes "abc/".
        /// </summary>
        public void SetURL(string url)
        {
            CenterUrl = url;
            if (CenterUrl.Length > 0)
            {
                if (CenterUrl[CenterUrl.Length - 1] != '/')
                    CenterUrl += "/";
            }
        }

        /// <summary>
        /// Returns the response body decoded as UTF-8, or "" on any exception. A genuinely empty
        /// body also yields "". Callers treat "" as "no response" without distinguishing the two.
        /// </summary>
        public string WebApiRequest(string url, string method, NameValueCollection nvc)
        {
            string result = "";
            MyWebClient client = new MyWebClient();
            DateTime beginTime = DateTime.Now;
            try
            {
                EnvironmentInfo.Log.WriteInfoLog("向中心请求webapi BeginTime:" + beginTime.ToString());
                EnvironmentInfo.Log.WriteInfoLog("向中心请求webapi url:" + url);
                
                // WebClient.UploadValues accepts only this content type or none. It encodes nvc as
                // name=value pairs joined by '&'.
                client.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                byte[] buf = client.UploadValues(url, method, nvc);
                result = System.Text.Encoding.UTF8.GetString(buf);
                EnvironmentInfo.Log.WriteInfoLog("向中心请求webapi url,返回结果:" + result);
            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteInfoLog("向中心请求webapi url,返回异常:", ex);
                result = "";
            }
            finally
            {
                // Runs on success and failure alike, so the client is always disposed and the
                // elapsed milliseconds are always logged.
                client.Dispose();
                EnvironmentInfo.Log.WriteInfoLog("向中心请求webapi EndTime:" + DateTime.Now.ToString() +" 总时间毫秒" + DateTime.Now.Subtract(beginTime).TotalMilliseconds.ToString());
            }
            return result;
        }

        /// <summary>
        /// Reachability probe called first by every public method, so each call costs an extra
        /// round trip. It returns true only for HTTP 200. Error statuses make GetResponse throw,
        /// and the catch turns them into false.
        /// </summary>
        private bool IsWebApiOnline()
        {
            try
            {
                string url = CenterUrl + "api/parking/api_test";
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                // Timeout applies to GetResponse. A center slower than 500 ms to answer the test
                // endpoint counts as offline, and the real request is skipped.
                request.Timeout = 500;
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                if (HttpStatusCode.OK == response.StatusCode)
                {
                    response.Close();
                    return true;
                }
                response.Close();
                return false;
            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteErrorLog("IsWebApiOnline Exception:", ex);
                return false;
            }
        }

        /// <summary>
        /// Sends param without a signature. The returned data is a list of prkParkInRecord, each
        /// converted by CvtEnterRecord.ConvertToEnterInfo. When data is null, result.Data stays
        /// unset; an empty list gives a SearchMatchedResult with no added entries.
        /// </summary>
        public LorlaDex.Entities.EnterOutManage.WebApi.ReturnData<LorlaDex.Entities.EnterOutManage.WebApi.SearchMatchedResult> SearchMatchedEnterRecord(LorlaDex.Entities.EnterOutManage.WebApi.SearchMatchedParameter para)
        {
            LorlaDex.Entities.EnterOutManage.WebApi.ReturnData<LorlaDex.Entities.EnterOutManage.WebApi.SearchMatchedResult> result = new LorlaDex.Entities.EnterOutManage.WebApi.ReturnData<LorlaDex.Entities.EnterOutManage.WebApi.SearchMatchedResult>();

            if (!IsWebApiOnline())
            {
                result.Code = -1000;
                result.Msg = "中心无响应";
                return result;
            }

            string url = CenterUrl + "api/parking/get_enter_record";
            string param = JsonConvert.SerializeObject(para);
            NameValueCollection nvc = new NameValueCollection();
            nvc.Add("param", param);
            string ret = WebApiRequest(url, "POST", nvc);
            if (ret == "")
            {
                result.Code = -1000;
                result.Msg = "中心无响应";
                return result;
            }

            try
            {
                // DeserializeAnonymousType uses this template only for its shape. A field missing
                // from the JSON comes back as 0 or null, not -1 or "".
                var define = new
                {
                    code = -1,
                    msg = "",
                    data = new List<prkParkInRecord>()
                };
                var obj = JsonConvert.DeserializeAnonymousType(ret, define);
                // Code and Msg are copied exactly as the center sent them. Callers must inspect
                // Code, because a successful HTTP exchange can still carry an error code.
                result.Code = obj.code;
                result.Msg = obj.msg;
                if (null != obj.data)
                {
                    result.Data = new SearchMatchedResult();
                    foreach (var item in obj.data)
                    {
                        result.Data.EnterInfos.Add(CvtEnterRecord.ConvertToEnterInfo(item));
                    }
                }
            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteErrorLog("SearchMatchedEnterRecord Deserialize Exception:", ex);
                result.Code = -1000;
                return result;
            }

            return result;

        }

        /// <summary>
        /// Same flow as SearchMatchedEnterRecord, unsigned. The deserialized list is stored
        /// directly in LstData without conversion, so its elements must match
        /// SearchMatchedPayResult's JSON shape.
        /// </summary>
        public LorlaDex.Entities.EnterOutManage.WebApi.ReturnData<LorlaDex.Entities.EnterOutManage.WebApi.SearchMatchedPayResult> SearchMatchedPayResult(LorlaDex.Entities.EnterOutManage.WebApi.SearchMatchedParameter para)
        {
            LorlaDex.Entities.EnterOutManage.WebApi.ReturnData<LorlaDex.Entities.EnterOutManage.WebApi.SearchMatchedPayResult> result = new LorlaDex.Entities.EnterOutManage.WebApi.ReturnData<LorlaDex.Entities.EnterOutManage.WebApi.SearchMatchedPayResult>();

            if (!IsWebApiOnline())
            {
                result.Code = -1000;
                result.Msg = "中心无响应";
                return result;
            }

            string url = CenterUrl + "api/parking/get_inrecord_payresult";
            string param = JsonConvert.SerializeObject(para);
            NameValueCollection nvc = new NameValueCollection();
            nvc.Add("param", param);
            string ret = WebApiRequest(url, "POST", nvc);
            if (ret == "")
            {
                result.Code = -1000;
                result.Msg = "中心无响应";
                return result;
            }

            try
            {
                var define = new
                {
                    code = -1,
                    msg = "",
                    data = new List<SearchMatchedPayResult>()
                };
                var obj = JsonConvert.DeserializeAnonymousType(ret, define);
                result.Code = obj.code;
                result.Msg = obj.msg;
                if (null != obj.data)
                {
                    result.LstData = obj.data;
                }
            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteErrorLog("SearchMatchedEnterRecord Deserialize Exception:", ex);
                result.Code = -1000;
                return result;
            }

            return result;
        }

        /// <summary>
        /// A signed request. The flat fields of data are copied one by one into a
        /// CalculateFeeResult, and the discount records are converted.
        /// </summary>
        public LorlaDex.Entities.EnterOutManage.WebApi.ReturnData<LorlaDex.Entities.EnterOutManage.WebApi.CalculateFeeResult> CalculateFees(LorlaDex.Entities.EnterOutManage.WebApi.CalculateFeeParameter para)
        {
            LorlaDex.Entities.EnterOutManage.WebApi.ReturnData<LorlaDex.Entities.EnterOutManage.WebApi.CalculateFeeResult> result = new LorlaDex.Entities.EnterOutManage.WebApi.ReturnData<LorlaDex.Entities.EnterOutManage.WebApi.CalculateFeeResult>();

            if (!IsWebApiOnline())
            {
                result.Code = -1000;
                result.Msg = "中心无响应";
                return result;
            }

            string url = CenterUrl + "api/parking/get_calc_charge";
            string param = JsonConvert.SerializeObject(para);
            NameValueCollection nvc = new NameValueCollection();
            // Because param is exactly the string sent, the digest covers the same text the server
            // receives. Serializing para again or changing settings between the two steps would
            // break the match.
            string signSource = param+ EnvironmentInfo.Singn;
            string sign = signSource.MD5Lower();
            nvc.Add("singn", sign);
            nvc.Add("param", param);
            string ret = WebApiRequest(url, "POST", nvc);
            if (ret == "")
            {
                result.Code = -1000;
                result.Msg = "中心无响应";
                return result;
            }
            try
            {
                // The enum-typed fields set the target types. Json.NET reads them from either
                // numbers or names in the JSON.
                var define = new
                {
                    code = -1,
                    msg = "",
                    data = new
                    {
                        plate = "",
                        credentialNo = "",
                        credentialType = enmCredentialType.IC,
                        chargeTempId = 0,
                        inTime = "",
                        inPictureFilePath = "",
                        sealID = "",
                        sealName = "",
                        feesTime = "",
                        accountReceivable = 0,
                        benefit = 0,
                        paid = 0,
                        charge = 0,
                        absolveMinute = 0,
                        chargeType = enmParkChargeType.OvertimeCharge,
                        discounts = new List<prkDiscountRecord>()
                    }
                };
                var obj = JsonConvert.DeserializeAnonymousType(ret, define);
                result.Code = obj.code;
                result.Msg = obj.msg;
                if (null != obj.data)
                {
                    result.Data = new CalculateFeeResult();
                    result.Data.ChargeTempId = obj.data.chargeTempId;
                    result.Data.CredentialNo = obj.data.credentialNo;
                    result.Data.CredentialType = obj.data.credentialType;
                    result.Data.SealID = obj.data.sealID;
                    result.Data.SealName = obj.data.sealName;
                    result.Data.EnterPictures = obj.data.inPictureFilePath;
                    result.Data.Plate = obj.data.plate;
                    // DateTime.Parse throws when inTime or feesTime is missing or unparsable. The
                    // catch then turns the whole result into Code -1000 even though the center
                    // answered.
                    result.Data.EnterTime = DateTime.Parse(obj.data.inTime);
                    result.Data.FeesTime = DateTime.Parse(obj.data.feesTime);
                    result.Data.AccountReceivable = obj.data.accountReceivable;
                    result.Data.Benefit = obj.data.benefit;
                    result.Data.Paid = obj.data.paid;
                    result.Data.Charge = obj.data.charge;
                    result.Data.AbsolveMinute = obj.data.absolveMinute;
                    result.Data.ChargeType = obj.data.chargeType;

                    // Each prkDiscountRecord goes through
                    // cvtDiscountRecord.ConvertToDiscountRecord. A null list adds nothing.
                    if (null != obj.data.discounts)
                    {
                        foreach (var item in obj.data.discounts)
                        {
                            result.Data.Discounts.Add(cvtDiscountRecord.ConvertToDiscountRecord(item));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteErrorLog("CalculateFees Deserialize Exception:", ex);
                result.Code = -1000;
                return result;
            }
            return result;
        }

        /// <summary>
        /// A signed request whose reply data is ignored. Only code and msg reach the caller.
        /// </summary>
        public LorlaDex.Entities.EnterOutManage.WebApi.ReturnData<string> ConfirmCharge(LorlaDex.Entities.EnterOutManage.WebApi.ConfirmChargeParameter para)
        {
            LorlaDex.Entities.EnterOutManage.WebApi.ReturnData<string> result = new LorlaDex.Entities.EnterOutManage.WebApi.ReturnData<string>();
            if (!IsWebApiOnline())
            {
                result.Code = -1000;
                result.Msg = "中心无响应";
                return result;
            }

            string url = CenterUrl + "api/parking/submit_pay";
            string param = JsonConvert.SerializeObject(para);
            NameValueCollection nvc = new NameValueCollection();
            string signSource = param+ EnvironmentInfo.Singn;
            string sign = signSource.MD5Lower();
            nvc.Add("singn", sign);
            
            nvc.Add("param", param);
            string ret = WebApiRequest(url, "POST", nvc);
            if (ret == "")
            {
                result.Code = -1000;
                result.Msg = "中心无响应";
                return result;
            }
            try
            {
                var define = new
                {
                    code = -1,
                    msg = "",
                    data = ""
                };
                var obj = JsonConvert.DeserializeAnonymousType(ret, define);
                result.Code = obj.code;
                result.Msg = obj.msg;
            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteErrorLog("ConfirmCharge Deserialize Exception:", ex);
                result.Code = -1000;
                return result;
            }

            return result;
        }

        /// <summary>
        /// Unsigned. On non-null data it builds a PaidResult field by field, with defaults applied
        /// to a few fields.
        /// </summary>
        public LorlaDex.Entities.EnterOutManage.WebApi.ReturnData<LorlaDex.Entities.EnterOutManage.WebApi.PaidResult> Paid(LorlaDex.Entities.EnterOutManage.WebApi.PaidParameter para)
        {
            LorlaDex.Entities.EnterOutManage.WebApi.ReturnData<LorlaDex.Entities.EnterOutManage.WebApi.PaidResult> result = new LorlaDex.Entities.EnterOutManage.WebApi.ReturnData<LorlaDex.Entities.EnterOutManage.WebApi.PaidResult>();
            if (!IsWebApiOnline())
            {
                result.Code = -1000;
                result.Msg = "中心无响应";
                return result;
            }

            string url = CenterUrl + "api/parking/get_enter_record_payresult";
            string param = JsonConvert.SerializeObject(para);
            NameValueCollection nvc = new NameValueCollection();
            nvc.Add("param", param);
            string ret = WebApiRequest(url, "POST", nvc);
            if (ret == "")
            {
                result.Code = -1000;
                result.Msg = "中心无响应";
                return result;
            }
            try
            {
                var define = new
                {
                    code = -1,
                    msg = "",
                    data = new
                    {
                        paid = 0,
                        derate = 0,
                        isSignatory = 0,
                        userId = "",
                        discountData = new List<string>(),
                        benefit = 0,
                        freeMoney = 0,
                        withHoldLimit = 0,
                        signatoryCode = "",
                        lastPaidTime = ""
                    }
                };
                var obj = JsonConvert.DeserializeAnonymousType(ret, define);
                result.Code = obj.code;
                result.Msg = obj.msg;
                if (null != obj.data)
                {
                    result.Data = new PaidResult();
                    result.Data.Paid = obj.data.paid;
                    result.Data.Derate = obj.data.derate;
                    result.Data.IsSignatory = obj.data.isSignatory;
                    // A null userId or lastPaidTime becomes "", so callers get a non-null string
                    // for these two fields.
                    result.Data.UserId = obj.data.userId ?? "";
                    result.Data.DiscountData = obj.data.discountData;
                    result.Data.Benefit = obj.data.benefit;
                    result.Data.FreeMoney = obj.data.freeMoney;
                    // A zero withHoldLimit, including one missing from the JSON, is replaced with
                    // 10000. For example, 0 becomes 10000, while 500 stays 500.
                    result.Data.WithHoldLimit = obj.data.withHoldLimit == 0 ? 10000 : obj.data.withHoldLimit;
                    result.Data.SignatoryCode = obj.data.signatoryCode;
                    result.Data.LastPaidTime = obj.data.lastPaidTime ?? "";
                }
            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteErrorLog("Paid Deserialize Exception:", ex);
                result.Code = -1000;
                return result;
            }
            return result;
        }

        /// <summary>
        /// A signed request. Each prkDiscount from data becomes a Coupon in LstData. A null data
        /// list leaves LstData unset.
        /// </summary>
        public LorlaDex.Entities.EnterOutManage.WebApi.ReturnData<LorlaDex.Entities.EnterOutManage.Discount> Coupons(LorlaDex.Entities.EnterOutManage.WebApi.CouponParameter para)
        {

            LorlaDex.Entities.EnterOutManage.WebApi.ReturnData<LorlaDex.Entities.EnterOutManage.Discount> result = new LorlaDex.Entities.EnterOutManage.WebApi.ReturnData<LorlaDex.Entities.EnterOutManage.Discount>();
            if (!IsWebApiOnline())
            {
                result.Code = -1000;
                result.Msg = "中心无响应";
                return result;
            }

            string url = CenterUrl + "api/parking/get_nissp_coupon";
            string param = JsonConvert.SerializeObject(para);
            NameValueCollection nvc = new NameValueCollection();
            string signSource = param+ EnvironmentInfo.Singn;
            string sign = signSource.MD5Lower();
            nvc.Add("singn", sign);
            nvc.Add("param", param);
            string ret = WebApiRequest(url, "POST", nvc);
            if (ret == "")
            {
                result.Code = -1000;
                result.Msg = "中心无响应";
                return result;
            }

            try
            {
                var define = new
                {
                    code = -1,
                    msg = "",
                    data = new List<prkDiscount>()
                };
                var obj = JsonConvert.DeserializeAnonymousType(ret, define);
                result.Code = obj.code;
                result.Msg = obj.msg;
                if (null != obj.data)
                {
                    result.LstData = new List<Discount>();
                    foreach (var item in obj.data)
                    {
                        var discount = new Coupon();
                        // The same discountNo fills both TicketNO and NO.
                        discount.TicketNO = item.discountNo;
                        discount.NO = item.discountNo;
                        // The division by 100 is done in the type of item.value, and only its
                        // result is converted to decimal.
                        discount.DiscountValue = (decimal)(item.value / 100);
                        discount.Way = item.way;
                        discount.State = item.state;
                        // Casting an int to an enum does not validate it. A type number with no
                        // matching EnumDiscountType member passes through unchanged.
                        discount.DiscountType = (EnumDiscountType)item.type;
                        result.LstData.Add(discount);
                    }
                }
            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteErrorLog("Coupons Deserialize Exception:", ex);
                result.Code = -1000;
                return result;
            }

            return result;
        }

        /// <summary>
        /// A signed request to the "api/other" path. As in ConfirmCharge, only code and msg are
        /// returned.
        /// </summary>
        public LorlaDex.Entities.EnterOutManage.WebApi.ReturnData<string> SendConfirmOpenGate(LorlaDex.Entities.EnterOutManage.WebApi.PadConfirmParameter para)
        {
            LorlaDex.Entities.EnterOutManage.WebApi.ReturnData<string> result = new LorlaDex.Entities.EnterOutManage.WebApi.ReturnData<string>();
            if (!IsWebApiOnline())
            {
                result.Code = -1000;
                result.Msg = "中心无响应";
                return result;
            }

            string url = CenterUrl + "api/other/send_confirm_opengate";
            string param = JsonConvert.SerializeObject(para);
            NameValueCollection nvc = new NameValueCollection();
            string signSource = param+ EnvironmentInfo.Singn;
            string sign = signSource.MD5Lower();
            nvc.Add("singn", sign);
            nvc.Add("param", param);
            string ret = WebApiRequest(url, "POST", nvc);
            if (ret == "")
            {
                result.Code = -1000;
                result.Msg = "中心无响应";
                return result;
            }
            
            try
            {
                var define = new
                {
                    code = -1,
                    msg = "",
                    data = ""
                };
                var obj = JsonConvert.DeserializeAnonymousType(ret, define);
                result.Code = obj.code;
                result.Msg = obj.msg;
            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteErrorLog("Coupons Deserialize Exception:", ex);
                result.Code = -1000;
                return result;
            }
            return result;
        }

        /// <summary>
        /// Returns the link string itself. An offline center, an empty reply, a non-zero code and a
        /// parse error all return "". The local ReturnData only carries values for the checks and
        /// log lines here and is never returned.
        /// </summary>
        public string GetPayQrcodeLink(LorlaDex.Entities.EnterOutManage.WebApi.GetPayQrcodeLinkParameter para)
        {
            LorlaDex.Entities.EnterOutManage.WebApi.ReturnData<string> result = new LorlaDex.Entities.EnterOutManage.WebApi.ReturnData<string>();
            if (!IsWebApiOnline())
            {
                result.Code = -1000;
                result.Msg = "中心无响应";
                return "";
            }

            string url = CenterUrl + "api/parking/get_third_payqrcode";
            string param = JsonConvert.SerializeObject(para);
            NameValueCollection nvc = new NameValueCollection();
            string signSource = param+ EnvironmentInfo.Singn;
            string sign = signSource.MD5Lower();
            nvc.Add("singn", sign);
            nvc.Add("param", param);
            string ret = WebApiRequest(url, "POST", nvc);
            if (ret == "")
            {
                result.Code = -1000;
                result.Msg = "中心无响应";
                EnvironmentInfo.Log.WriteWarnLog("GetPayQrcodeLink:中心无响应!");
                return "";
            }
            try
            {
                var define = new
                {
                    code = -1,
                    msg = "",
                    data = ""
                };
                var obj = JsonConvert.DeserializeAnonymousType(ret, define);
                result.Code = obj.code;
                result.Msg = obj.msg;
                // Code 0 is the only value treated as success. Any other code is logged as a
                // warning and ends in the final return of "".
                if (0 == result.Code)
                {
                    // data is returned as deserialized, so a reply without a data field gives null
                    // here rather than "".
                    return obj.data;
                }
                else
                {
                    EnvironmentInfo.Log.WriteWarnLog(string.Format("GetPayQrcodeLink:Code:{0},Msg:{1}", obj.code, obj.msg));
                }
            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteErrorLog("GetPayQrcodeLink Deserialize Exception:", ex);
                result.Code = -1000;
                return "";
            }

            return "";
        }
    }
}
