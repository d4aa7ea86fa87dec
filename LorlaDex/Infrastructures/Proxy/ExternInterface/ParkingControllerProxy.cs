/*
 * Turns parking-domain objects into requests for the protocol singleton, and turns the
 * controllers' replies back into domain results. Most operations build a CRequest, either through
 * a cvtProtocol converter or a hand-filled header. They route it through SendToController, then
 * read the reply with CvtCresponseToBool or by unwrapping a comResultItemStatus whose inner
 * context holds the payload. IP and master-IP changes go out as broadcasts, update notices and CPU
 * ID reads use UdpSend, and device discovery answers later through a registered callback. The only
 * shared state is the search callback and a per-device cache of the last sound text.
 */
using System;
using System.Collections.Generic;
using PRIREBEXNet = FenneTec.PRIREBEXNetParkBox;
using PRIREBEXNetBase = FenneTec.PRIREBEXNetBase;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.Utility;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.OperatorManage;
using JsonHelper = FenneTec.QuateRix.JsonHelper;
using LorlaDex.Entities.CredentialManage;
using FenneTec.PRIREBEXHead;
using FenneTec.QuateRix;
using FenneTec.PRIREBEXEntityConvert.Common;
using FenneTec.PRIREBEXEntityConvert.ParkTerminal;
using System.Collections.Concurrent;
using LorlaDex.Adapters.EntityConvert;
using LorlaDex.Adapter.Task;
using Newtonsoft.Json;

namespace LorlaDex.Infrastructures.Proxy.ExternInterface
{
    public class ParkingControllerProxy : IParkingControllerProxy, LorlaDex.UseCases.Maintainance.INotifyToParkingControllerProxy
    {
        /// <summary>
        /// Product type stamped into the hand-built headers of SetChargeStandard and
        /// GetDeviceParam; the other requests get their header from converters or head helpers.
        /// </summary>
        private const byte PRODUCT_TYPE = 0x10;
        private const ushort BROADCAST_PORT = 19027;
        /// <summary>
        /// Port assigned to requests built in this class; requests built by converters are sent
        /// without their port being touched here.
        /// </summary>
        private const ushort TCP_PORT = 8021;
        /// <summary>
        /// Last sound text sent to each device, keyed by device ID; written by the
        /// DisplayAndSoundData overload of Sound before every send and read back by
        /// TryGetSoundContent.
        /// </summary>
        ConcurrentDictionary<uint, string> _cdSound = new ConcurrentDictionary<uint, string>();
        /// <summary>
        /// Protocol object from the library's Instance() accessor; every send, broadcast and UDP
        /// call in this class goes through it.
        /// </summary>
        PRIREBEXNet.PRIREBEXNetParkBox m_protocol = PRIREBEXNet.PRIREBEXNetParkBox.Instance();
        /// <summary>
        /// Handler for the current search; SearchDevices overwrites it, and SearchDeviceCallback
        /// reads it when replies arrive, so replies to an earlier search still reach the newest
        /// handler.
        /// </summary>
        Action<List<DeviceInfo>> _searchCallback = null;
        /// <summary>
        /// Device store read by SetDevActiveList to list every parking controller.
        /// </summary>
        IDeviceInfoManager m_DeviceManager;
        public ParkingControllerProxy(IDeviceInfoManager device)
        {
            m_DeviceManager = device;

        }

        /// <summary>
        /// Starts a network search and returns the protocol's IPSearch result at once; found
        /// devices arrive later through SearchDeviceCallback, which passes them to callbackAction.
        /// Any exception during setup or the search is logged and 0 is returned.
        /// </summary>
        public int SearchDevices(Action<List<DeviceInfo>> callbackAction)
        {
            try
            {
                _searchCallback = callbackAction;
                // The hook is set on the protocol type rather than the instance, so it is
                // registered again on every search and points at this proxy's handler.
                PRIREBEXNet.PRIREBEXNetParkBox.setIPSeachProcssCallback(this.SearchDeviceCallback);
                return m_protocol.IPSearch();
            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteErrorLog(ex);
            }
            return 0;
        }

        /// <summary>
        /// Receives search replies, keeps only entries that carry machineInfo, converts each with
        /// RegDataToDeviceInfo and hands the list on. Nothing is reported when the reply list is
        /// null or empty, but a non-empty reply whose entries all lack machineInfo still reports an
        /// empty list. The head and ip arguments are not read.
        /// </summary>
        public void SearchDeviceCallback(FenneTec.QuateRix.PRIREBEX_HEAD_Para head, List<FenneTec.QuateRix.comRegData> deviceRegData, string ip)
        {
            List<DeviceInfo> result = new List<DeviceInfo>();
            if (deviceRegData != null && deviceRegData.Count > 0)
            {
                foreach (comRegData regData in deviceRegData)
                {
                    if (regData.machineInfo != null)
                    {
                        ParkingController p = RegDataToDeviceInfo(regData);
                        result.Add(p);
                    }
                }
                // Replies can arrive when no handler has been stored, so the call is skipped then.
                if (_searchCallback != null)
                {
                    _searchCallback(result);
                }
            }
        }

        /// <summary>
        /// Finds a reply entry by exact, case-sensitive MAC string; returns null when none matches.
        /// Every entry must have machineInfo set, because the predicate reads it.
        /// </summary>
        private FenneTec.QuateRix.comRegData SubDeviceMacToRegData(string Mac, List<FenneTec.QuateRix.comRegData> RegDatas)
        {
            return RegDatas.Find(r => r.machineInfo.mac == Mac);
        }
        /// <summary>
        /// Copies one search reply into a ParkingController, turning missing strings into empty
        /// strings and a missing Mac2 into a one-element array holding an empty string, so readers
        /// of the result need no null checks on those fields.
        /// </summary>
        private ParkingController RegDataToDeviceInfo(comRegData regData)
        {
            string strRespond = "";
            // The raw reply is serialized only to go into the debug log.
            regData.SerializationToBinary(out strRespond);
            EnvironmentInfo.Log.WriteDebugLog("设备搜索，回调接受到数据:" + strRespond);
            ParkingController devInfo = new ParkingController();
            if (!string.IsNullOrEmpty(regData.machineInfo.mac))
            {
                // The ID comes from the MAC: colons removed, hex digits seven to twelve kept and
                // "00" appended. Example: "00:11:22:33:44:55" becomes "001122334455", then
                // "334455", then "33445500", parsed as hex to 860116224. This assumes colon
                // separators, so that the stripped string holds twelve hex digits; GetControllerNo
                // yields the same number for such a MAC.
                devInfo.ID = UInt32.Parse(regData.machineInfo.mac.Replace(":", "").Substring(6, 6) + "00", System.Globalization.NumberStyles.HexNumber);
            }
            else
            {
                devInfo.ID = 0;
            }

            devInfo.ParentDeviceID = regData.parentId;
            devInfo.Name = regData.machineInfo.name;
            devInfo.Type = regData.machineInfo.type.ToString();
            devInfo.RegisterState = regData.registerState;
            devInfo.IP = regData.deviceIp == null ? "" : regData.deviceIp;
            devInfo.Mac = regData.machineInfo.mac == null ? "" : regData.machineInfo.mac;
            devInfo.Mac2 = regData.machineInfo.mac2 == null ? new string[] { "" } : regData.machineInfo.mac2;
            devInfo.Mask = regData.netMask == null ? "" : regData.netMask;
            devInfo.GateWay = regData.gatewayIp == null ? "" : regData.gatewayIp;
            devInfo.HardwareVersion = regData.machineInfo.hardwareVersion == null ? "" : regData.machineInfo.hardwareVersion;
            devInfo.Manufacturer = regData.machineInfo.manufacturer == null ? "" : regData.machineInfo.manufacturer;

            // With no production-date object a fixed default date string is used; when the object
            // exists but its time is null the field becomes an empty string instead.
            if (regData.machineInfo.productDate == null)
            {
                devInfo.ProductDate = "2017-01-01";
            }
            else
            {
                devInfo.ProductDate = regData.machineInfo.productDate.time == null ? "" : regData.machineInfo.productDate.time;
            }
            // SN and CPUID are copied as they are, without the null-to-empty substitution used for
            // the other strings.
            devInfo.SN = regData.machineInfo.sn;
            devInfo.SoftwareVersion = regData.machineInfo.softwareVersion == null ? "" : regData.machineInfo.softwareVersion;
            devInfo.Company = regData.machineInfo.company == null ? "" : regData.machineInfo.company;
            devInfo.Model = regData.machineInfo.model == null ? "" : regData.machineInfo.model;
            devInfo.Summary = regData.machineInfo.summary == null ? "" : regData.machineInfo.summary;
            devInfo.NamePlateDna = regData.namePlateDna == null ? "" : regData.namePlateDna;
            devInfo.CPUID = regData.cpuId;
            return devInfo;
        }

        /// <summary>
        /// Sends new network settings for a device as a broadcast rather than to its current
        /// address. Returns true only when the broadcast reply reports success for devInfo.ID; a
        /// null reply or an exception during the send gives false.
        /// </summary>
        public bool ModifyControllerIP(DeviceInfo devInfo)
        {
           
            bool result = false;
            CRequest creq = new CRequest();
            creq.HeadPara = PRIREBEXCommonHead.Head703();
            comIpParameter comIp = new comIpParameter();
            creq.Timeout = 5;
            {
                comIp.deviceIp = devInfo.IP;
                comIp.gatewayIp = devInfo.GateWay;
                // UpdateDeviceIP sends the MAC without this dash-to-colon conversion.
                comIp.mac = devInfo.Mac.Replace("-", ":");
                comIp.netMask = devInfo.Mask;
                // Type must be numeric text; this runs before the try block, so a parse failure
                // goes to the caller instead of returning false. The int is then narrowed to
                // ushort without a check, so 65536 would be sent as 0.
                comIp.type = (ushort)Convert.ToInt32(devInfo.Type);
            }
            creq.IP = devInfo.IP;
            creq.Context = comIp;
            
            try
            {
                CResponse cres = m_protocol.SendBroadCast(creq);
                if (cres != null)
                {
                    // The broadcast reply is checked against devInfo.ID, and only
                    // enmRESULT.SUCCESS counts as success.
                    short subResult = cres.CheckResponseStatus(devInfo.ID);
                    if (subResult == FenneTec.QuateRix.enmRESULT.SUCCESS)
                    {
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteErrorLog(ex);
            }
            return result;
        }

        public bool RebootDevice(ParkingController controller)
        {
            
            return true;
        }

        /// <summary>
        /// Restores the controller itself: both the identity and the target address come from
        /// deviceInfo. False covers a failed status as well as a reply without a status context.
        /// </summary>
        public bool RestoreDevice(ParkingController deviceInfo)
        {
           
            bool result = false;
            
            CRequest creq = new CRequest();
            comDeviceIdInfo ids = new comDeviceIdInfo
            {
                deviceId = deviceInfo.ID,
                deviceName = deviceInfo.Name,
                mac = deviceInfo.Mac,
            };
            creq = cvtProtocol713.cvtToRequest(ids, deviceInfo.IP);

            CResponse cres = SendToController(creq, deviceInfo);
            result = CvtCresponseToBool(cres);

            return result;
        }
        /// <summary>
        /// Overload for a device reached through a controller: the identity (ID, name, MAC) is
        /// deviceInfo's while the request goes to controller.IP.
        /// </summary>
        public bool RestoreDevice(DeviceInfo deviceInfo, ParkingController controller)
        {
            bool result = false;

            CRequest creq = new CRequest();
            comDeviceIdInfo ids = new comDeviceIdInfo
            {
                deviceId = deviceInfo.ID,
                deviceName = deviceInfo.Name,
                mac = deviceInfo.Mac,
            };
            creq = cvtProtocol713.cvtToRequest(ids, controller.IP);

            CResponse cres = SendToController(creq, controller);
            result = CvtCresponseToBool(cres);

            return result;
        }

        /// <summary>
        /// Maps the barrier choice to a remote-operate command and sends it to the controller's TCP
        /// port. Front maps to frontstart, Back to backstart and FrontAndBackGate (the default) to
        /// groupstart; any other value maps to start.
        /// </summary>
        public bool OpenGate(ParkingController controller, EnumPassBarrierOpen barrierOpen = EnumPassBarrierOpen.FrontAndBackGate)
        {
           
            enmAction action = enmAction.start;
            switch (barrierOpen)
            {
                case EnumPassBarrierOpen.Front:
                    action = enmAction.frontstart;
                    break;
                case EnumPassBarrierOpen.Back:
                    action = enmAction.backstart;
                    break;
                case EnumPassBarrierOpen.FrontAndBackGate:
                    action = enmAction.groupstart;
                    break;
                default:
                    action = enmAction.start;
                    break;
            }
            
            CRequest creq = new CRequest();
            // No IP is set on this request, so SendToController fills in controller.IP because the
            // field is still empty.
            creq.HeadPara = PRIREBEXCommonHead.Head775();
            creq.Port = TCP_PORT;
            creq.Timeout = EnvironmentInfo.SendDataTimeOut;
            // personNo and operatorNo go out empty and from is a fixed value; the command targets
            // controller.ID.
            creq.Context = new FenneTec.QuateRix.comRemoteOperate
            {
                deviceId = controller.ID,
                command = action,
                from = 5,
                personNo = "",
                operatorNo = ""
            };

            CResponse cres = SendToController(creq, controller);
            return CvtCresponseToBool(cres);
        }

        public bool NotifyAccountReceivableInfo(ParkingController controller, decimal fees)
        {
            // The amount uses decimal's current-culture formatting, so 12.50 is voiced as "12.50"
            // with a dot separator or "12,50" with a comma one.
            return this.Sound(controller, string.Format("请交费 {0} 元", fees.ToString()));
        }

        public void NotifyForbidden(ParkingController controller, EnumForbiddenReason reason)
        {
        }

        public int Capture(ParkingController controller, ref string ImgPath)
        {
            return 0;
        }

        public bool SoundWelcome(ParkingController controller, string plate)
        {
            // Plate text is followed directly by the welcome phrase and sent through the private
            // Sound helper, the same path as SoundByeBye and NotifyAccountReceivableInfo.
            return this.Sound(controller, string.Format("{0}欢迎光临", plate));
        }

        /// <summary>
        /// Sends one text as both the spoken sound and the first two LED lines; the third LED line
        /// and all LCD data stay at their defaults. No timeout is assigned, unlike the
        /// DisplayAndSoundData overload.
        /// </summary>
        bool Sound(ParkingController controller, string text)
        {
            
          
            CRequest creq = new FenneTec.QuateRix.CRequest();
            creq.HeadPara = PRIREBEXParkTerminalHead.Head83C();
            creq.IP = controller.IP;
            creq.Port = TCP_PORT;
            creq.Context = new FenneTec.PRIREBEXParkEntities.ParkTerminal.pctDisplayAndSoundData()
            {
                sound = text,
                led1DisplayData = text,
                led2DisplayData = text,
            };
            CResponse cres = this.SendToController(creq, controller);
            return CvtCresponseToBool(cres);
        }

        /// <summary>
        /// 自定义播报
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="sound"></param>
        /// <param name="led1DisplayData"></param>
        /// <param name="led2DisplayData"></param>
        /// <param name="led3DisplayData"></param>
        /// <returns></returns>
        public bool SoundCustom(ParkingController controller, string sound, string led1DisplayData = "", string led2DisplayData = "", string led3DisplayData = "")
        {
            
            // Builds the same display-and-sound request as the private helper but lets each LED
            // line differ; no LCD data is sent and the sound cache is not updated.
            CRequest creq = new FenneTec.QuateRix.CRequest();
            creq.HeadPara = PRIREBEXParkTerminalHead.Head83C();
            creq.IP = controller.IP;
            creq.Port = TCP_PORT;
            // Null LED texts become empty strings, while a null sound is passed on unchanged.
            creq.Context = new FenneTec.PRIREBEXParkEntities.ParkTerminal.pctDisplayAndSoundData()
            {
                sound = sound,
                led1DisplayData = led1DisplayData ?? "",
                led2DisplayData = led2DisplayData ?? "",
                led3DisplayData = led3DisplayData ?? ""
            };
            CResponse cres = this.SendToController(creq, controller);
            return CvtCresponseToBool(cres);
        }

        /// <summary>
        /// Full display request: sound, three LED lines, the standard LCD screen and a custom LCD
        /// text. Returns false for null data, for a failed or contextless reply, and for any
        /// exception, which is logged. LcdDisplayData and CustomLcdDisplayData must both be set,
        /// because a null one throws into that catch.
        /// </summary>
        public bool Sound(ParkingController controller, DisplayAndSoundData dasData)
        {
            try
            {
                
                if (dasData == null)
                {
                    return false;
                }
                CRequest creq = new FenneTec.QuateRix.CRequest();
                {
                    creq.HeadPara = PRIREBEXParkTerminalHead.Head83C();
                    creq.IP = controller.IP;
                    creq.Port = TCP_PORT;
                    creq.Timeout = EnvironmentInfo.SendDataTimeOut;
                    creq.Context = new FenneTec.PRIREBEXParkEntities.ParkTerminal.pctDisplayAndSoundData()
                    {
                        sound = dasData.Sound,
                        led1DisplayData = dasData.Led1DisplayData,
                        led2DisplayData = dasData.Led2DisplayData,
                        led3DisplayData = dasData.Led3DisplayData,
                        lcdDisplayData = new FenneTec.PRIREBEXParkEntities.ParkTerminal.pctLcdDisplayData()
                        {
                            changingId = (int)dasData.ChangingId,
                            uiNo = dasData.LcdDisplayData.MenuId,
                            lcdText = dasData.LcdDisplayData.LcdText,
                            carnum = dasData.LcdDisplayData.CarNum,
                            inTime = new comUtcTime(dasData.LcdDisplayData.InTime.ToString("yyyy-MM-dd HH:mm:ss")),
                            outTime = new comUtcTime(dasData.LcdDisplayData.OutTime.ToString("yyyy-MM-dd HH:mm:ss")),
                            stayTime = dasData.LcdDisplayData.StayTime,
                            needPay = dasData.LcdDisplayData.NeedPay,
                            balance = dasData.LcdDisplayData.Balance,
                            remainDays = dasData.LcdDisplayData.RemainDays,
                            realPay = dasData.LcdDisplayData.RealPay
                        },
                        customLcdDisplayData = new FenneTec.PRIREBEXParkEntities.ParkTerminal.pctCustomLcdDisplayData()
                        {
                            text = dasData.CustomLcdDisplayData.Text
                        }
                    };
                }

                string result = "";
                // The cache is updated before the send, so TryGetSoundContent reports this text
                // even when the send fails. Remove and add are two separate steps, so a concurrent
                // reader can briefly find no entry for the device.
                _cdSound.TryRemove(controller.ID, out result);
                _cdSound.TryAdd(controller.ID, dasData.Sound);
                CResponse cres = this.SendToController(creq, controller);
                return CvtCresponseToBool(cres);
            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteErrorLog(ex);
                return false;
            }
        }

        /// <summary>
        /// Returns the last cached sound text for the device. When nothing is cached TryGetValue
        /// sets the out value to null, so the initial empty string is overwritten and null is
        /// returned.
        /// </summary>
        public string TryGetSoundContent(uint deviceId)
        {
            string result = "";
            this._cdSound.TryGetValue(deviceId, out result);
            return result;
        }
        public bool SoundByeBye(ParkingController controller, string plate)
        {
            // Plate text is followed directly by the farewell phrase and sent through the private
            // Sound helper.
            return this.Sound(controller, string.Format("{0}一路顺风", plate));
        }

        /// <summary>
        /// Sets the device clock from dateTimeWeek formatted to whole seconds. Returns 0 on a
        /// success status and 1 otherwise, the opposite sense of the bool-returning methods.
        /// </summary>
        public int SetTime(ParkingController deviceInfo, DateTime dateTimeWeek)
        {

            int result = 1;
            comDeviceTime comTime = new comDeviceTime { deviceId = deviceInfo.ID, time = new comUtcTime(dateTimeWeek.ToString("yyyy-MM-dd HH:mm:ss")) };

            CRequest creq = cvtProtocol719.cvtToRequest(comTime, deviceInfo.IP);
            CResponse cres = SendToController(creq, deviceInfo);
            if (CvtCresponseToBool(cres))
            {
                result = 0;
            }
            return result;
        }
        /// <summary>
        /// Reads the device clock; returns 0 and sets dateTime when the decoded reply carries a
        /// time, otherwise returns 1 and leaves dateTime as the caller passed it. Success is judged
        /// by the decoded payload, not by the reply status.
        /// </summary>
        public int GetTime(ParkingController deviceInfo, ref DateTime dateTime)
        {
           
            int result = 1;

            

            comDeviceIdInfo comDeviceInfo = cvtParkingController.ConvertTocomDeviceIdInfo(deviceInfo);

            CRequest creq = cvtProtocol724.cvtToRequest(comDeviceInfo, deviceInfo.IP);

            // The begin and end log lines bracket the round trip, so the gap between their
            // timestamps shows how long the device took to answer.
            EnvironmentInfo.Log.WriteInfoLog("GetTime Begin:" + DateTime.Now.ToString());
            CResponse cres = SendToController(creq, deviceInfo);
            EnvironmentInfo.Log.WriteInfoLog("GetTime End:" + DateTime.Now.ToString());
            comDeviceTime deviceTime = cvtProtocol724.cvtFromResponse(cres);
            if (deviceTime != null && deviceTime.time != null)
            {
                result = 0;
                // DateTime.Parse uses the current culture; text it cannot read throws to the
                // caller, since this method has no try block.
                dateTime = DateTime.Parse(deviceTime.time.time);
            }
            else
            {
                result = 1;
            }
            
            
            return result;
        }

        /// <summary>
        /// Converts the HTTP server settings into the protocol type and sends them; returns 0 on a
        /// success status, otherwise 1.
        /// </summary>
        public int SetHttpServerParam(ParkingController deviceInfo, HTTPServerInfo serverInfo)
        {
           
            int result = 1;
          
            comHttpParam comhttpInfo = cvtHttpServerParam.ConvertTocomHttpParam(serverInfo);

            CRequest creq = cvtProtocol733.cvtToRequest(comhttpInfo, deviceInfo.IP);
            CResponse cres = SendToController(creq, deviceInfo);
            if (CvtCresponseToBool(cres))
            {
                return 0;
            }
            return result;
        }

        /// <summary>
        /// Reads the device's HTTP server settings into serverInfo; returns 0 on a success status,
        /// otherwise 1.
        /// </summary>
        public int GetHttpServerParam(ParkingController deviceInfo, ref HTTPServerInfo serverInfo)
        {
            

            int result = 1;

            

            comDeviceIdInfo comDeviceInfo = new comDeviceIdInfo
            {
                deviceId = deviceInfo.ID,
                deviceName = deviceInfo.Name,
                mac = deviceInfo.Mac
            };

            CRequest creq = cvtProtocol732.cvtToRequest(deviceInfo.IP, comDeviceInfo);
            CResponse cres = SendToController(creq, deviceInfo);
            comHttpParam httpParam = cvtProtocol732.cvtFromResponse(cres);
            // serverInfo is replaced with the converted payload before the status check, so it
            // changes even when the method returns 1.
            serverInfo = cvtHttpServerParam.ConvertToHTTPServerInfo(httpParam);
            if (CvtCresponseToBool(cres))
            {
                result = 0;
            }
            
            return result;
        }

        /// <summary>
        /// Sends the passage rules converted to the protocol's regulation type; returns 0 on a
        /// success status, otherwise 1.
        /// </summary>
        public int SetPassageRule(ParkingController deviceInfo, PassageRulesInfo priInfo)
        {
           
            int result = 1;
           
            FenneTec.PRIREBEXParkEntities.ParkTerminal.prkPassRegulation passRegulation = cvtPassageRuleInfo.ConvertToprkPassRegulation(priInfo);
                CRequest creq = cvtProtocol800.cvtToRequest(passRegulation, deviceInfo.IP);
                CResponse cres = SendToController(creq, deviceInfo);
                if (CvtCresponseToBool(cres))
                {
                    result = 0;
                }
            
            return result;
        }
        /// <summary>
        /// Merges two JSON-encoded parameter sets into one controller request: the system-wide and
        /// box sections come from boxParam, the single-terminal section from controllerParam.
        /// Returns 1 without sending when either JSON does not decode to an object; otherwise 0 on
        /// a success status and 1 on failure.
        /// </summary>
        public int SetDeviceParameter(ParkingController deviceInfo, DeviceParam boxParam, DeviceParam controllerParam)
        {
           
            int result = 1;
            
            FenneTec.PRIREBEXParkEntities.ParkBox.pbxBoxParam boxParamInfo = JsonHelper.Decode<FenneTec.PRIREBEXParkEntities.ParkBox.pbxBoxParam>(boxParam.ParamValue);
            if (boxParamInfo == null)
            {
                return result;
            }
            FenneTec.PRIREBEXParkEntities.ParkBox.prkTerminalParam terminalParamInfo = JsonHelper.Decode<FenneTec.PRIREBEXParkEntities.ParkBox.prkTerminalParam>(controllerParam.ParamValue);
            if (terminalParamInfo == null)
            {
                return result;
            }

            var controllerParamInfo = new FenneTec.PRIREBEXParkEntities.ParkTerminal.pctControllerParam()
                {
                    syscfgAll = boxParamInfo.syscfgAll,
                    syscfgBox = boxParamInfo.syscfgBox,
                    syscfgSingle = terminalParamInfo.terminalParam
                };
                CRequest creq = cvtProtocol731.cvtToRequest(controllerParamInfo, deviceInfo.IP);
                CResponse cres =  SendToController(creq, deviceInfo);
                if (CvtCresponseToBool(cres))
                {
                    result = 0;
                }
            
            return result;
        }
        /// <summary>
        /// Reads the passage rules; returns 0 and replaces priInfo when the reply decodes to a
        /// regulation, otherwise returns 1 and leaves priInfo untouched. The reply status itself is
        /// not consulted.
        /// </summary>
        public int GetPassageRule(ParkingController deviceInfo, ref PassageRulesInfo priInfo)
        {
           
            int result = 1;
           
            comDeviceIdInfo qryInfo = new comDeviceIdInfo();
            qryInfo.deviceId = deviceInfo.ID;
            qryInfo.deviceName = deviceInfo.Name;
            qryInfo.mac = deviceInfo.Mac;
                
            CRequest creq = cvtProtocol8A1.cvtToRequest(qryInfo, deviceInfo.IP);
            CResponse cres = SendToController(creq, deviceInfo);
            FenneTec.PRIREBEXParkEntities.ParkTerminal.prkPassRegulation passInfo = cvtProtocol8A1.cvtFromResponse(cres);
            if (passInfo != null)
            {
                result = 0;
                priInfo = cvtPassageRuleInfo.ConvertToPassageRulesInfo(passInfo);
            }
            else
            {
                result = 1;
            }
            
            
            return result;
        }
        /// <summary>
        /// Sends a charge standard with a header filled in field by field instead of through a head
        /// helper, using this class's product type. No IP is set, so SendToController sends it to
        /// deviceInfo.IP. Returns 0 on a success status and 1 otherwise.
        /// </summary>
        public int SetChargeStandard(ParkingController deviceInfo, FenneTec.PRIREBEXParkEntities.ParkBox.prkChargeStandardParam chargeStandard)
        {
            CRequest cre = new FenneTec.QuateRix.CRequest();
            cre.Port = TCP_PORT;
            cre.Timeout = 4;
            FenneTec.QuateRix.PRIREBEX_HEAD_Para tempPRIREBEX = new FenneTec.QuateRix.PRIREBEX_HEAD_Para();
            //赋值
            tempPRIREBEX.status = 0;
            tempPRIREBEX.crypt_mode = 0x300;
            tempPRIREBEX.func_code = 0x43;
            tempPRIREBEX.protocol_type = 0x14;
            tempPRIREBEX.producttype = PRODUCT_TYPE;
            tempPRIREBEX.cmd = 0x802;
            cre.HeadPara = tempPRIREBEX;
            cre.Context = chargeStandard;
            CResponse cres = null;

            try
            {
                cres = this.SendToController(cre, deviceInfo);

            }
            catch (Exception ex)
            {
                // A bare throw keeps the original stack trace, so any exception from the send
                // reaches the caller unchanged.
                throw;
            }

            return CvtCresponseToBool(cres) ? 0 : 1;
        }
        public int GetChargeStandard(ParkingController deviceInfo, out FenneTec.PRIREBEXParkEntities.ParkBox.prkChargeStandardParam chargeStandard)
        {
            chargeStandard = null;
            return 0;
        }
        /// <summary>
        /// Copies the ticket texts into the protocol's ticket type and sends them to the device's
        /// TCP port, with deviceInfo.IP filled in by SendToController. A null ticketParam returns
        /// 0, the success code, without sending anything.
        /// </summary>
        public int SetTicketParam(ParkingController deviceInfo, TicketParam ticketParam)
        {
            if (ticketParam == null)
            {
                return 0;
            }
            CRequest cre = new FenneTec.QuateRix.CRequest();
            cre.Port = TCP_PORT;
            cre.Timeout = 4;
            FenneTec.PRIREBEXParkEntities.ParkBox.prkTicketParam parkTicketParam = new FenneTec.PRIREBEXParkEntities.ParkBox.prkTicketParam();
            parkTicketParam.contactInfo = ticketParam.ContactInfo;
            parkTicketParam.masterTitle = ticketParam.MasterTitle;
            parkTicketParam.parkInfo = ticketParam.ParkInfo;
            parkTicketParam.slaveTitle = ticketParam.SlaveTitle;
            parkTicketParam.url = ticketParam.Url;
            parkTicketParam.welcomeInfo = ticketParam.WelcomeInfo;
            cre.Context = parkTicketParam;
            CResponse cres = null;

            try
            {
                cres = this.SendToController(cre, deviceInfo);

            }
            catch (Exception ex)
            {
                throw;
            }

            return CvtCresponseToBool(cres) ? 0 : 1;
        }
        public int GetTicketParam(ParkingController deviceInfo, out TicketParam ticketParam)
        {
            ticketParam = null;

            
            return 0;
        }
        /// <summary>
        /// Builds a full device parameter block and sends it: HTTP directories and credentials, the
        /// device identity, and two loudspeaker minute periods with their talk IDs and ports.
        /// deviceParams with its HTTPParam and LoadSpeakParam must be non-null and deviceInfo.Type
        /// must be numeric, or the exception is rethrown. Returns 0 on a success status, otherwise
        /// 1.
        /// </summary>
        public int SetDeviceParam(ParkingController deviceInfo, DeviceParams deviceParams)
        {
            CRequest cre = new FenneTec.QuateRix.CRequest();
            cre.Port = TCP_PORT;
            cre.Timeout = 4;
            CResponse cres = null;

            try
            {
                comDeviceParams deviceParamInfo = new comDeviceParams();
                deviceParamInfo.httpParam = new comHttpParam()
                {
                    adFileDir = deviceParams.HTTPParam.ADFileDir,
                    logDir = deviceParams.HTTPParam.LogDir,
                    password = deviceParams.HTTPParam.Password,
                    photoDir = deviceParams.HTTPParam.PhotoDir,
                    updateDir = deviceParams.HTTPParam.UpdateDir,
                    userName = deviceParams.HTTPParam.UserName
                };
                // The time section is sent as an empty comUtcTime.
                deviceParamInfo.timeParam = new comUtcTime();
                deviceParamInfo.systemParam = new comDeviceInfo()
                {
                    deviceType = Int32.Parse(deviceInfo.Type),
                    id = deviceInfo.ID,
                    ip = deviceInfo.IP,
                    name = deviceInfo.Name
                };
                deviceParamInfo.loudspeakerParam = new comLoudSpeakParam()
                {
                    period1 = new comMinutePeriod()
                    {
                        start = deviceParams.LoadSpeakParam.StartPeriod1,
                        end = deviceParams.LoadSpeakParam.EndPeriod1
                    },
                    period2 = new comMinutePeriod()
                    {
                        start = deviceParams.LoadSpeakParam.StartPeriod2,
                        end = deviceParams.LoadSpeakParam.EndPeriod2
                    },
                    talkId1 = deviceParams.LoadSpeakParam.TalkID1,
                    talkId2 = deviceParams.LoadSpeakParam.TalkID2,
                    talkPort1 = deviceParams.LoadSpeakParam.TalkPort1,
                    talkPort2 = deviceParams.LoadSpeakParam.TalkPort2
                };
                cre.Context = deviceParamInfo;

                cres = this.SendToController(cre, deviceInfo);

            }
            catch (Exception ex)
            {
                throw;
            }

            return CvtCresponseToBool(cres) ? 0 : 1;
        }
        /// <summary>
        /// Reads the device parameter block with a hand-built header. Returns 0 only when the
        /// reply's inner context is a comDeviceParams. A reply of any other shape leaves
        /// deviceParams null and returns 1; an exception is logged, sets deviceParams to an empty
        /// object and also returns 1.
        /// </summary>
        public int GetDeviceParam(ParkingController deviceInfo, out comDeviceParams deviceParams)
        {
            CRequest cre = new FenneTec.QuateRix.CRequest();
            cre.Port = TCP_PORT;
            cre.Timeout = 4;
            FenneTec.QuateRix.PRIREBEX_HEAD_Para tempPRIREBEX = new FenneTec.QuateRix.PRIREBEX_HEAD_Para();
            //赋值
            tempPRIREBEX.cmd = 0x730;
            tempPRIREBEX.status = 0;
            tempPRIREBEX.crypt_mode = 0x300;
            tempPRIREBEX.func_code = 0x42;
            tempPRIREBEX.protocol_type = 0x80;
            tempPRIREBEX.producttype = PRODUCT_TYPE;
            cre.HeadPara = tempPRIREBEX;

            try
            {
                CResponse cres = this.SendToController(cre, deviceInfo);
                // SendToController never returns null, so only the context chain needs conditional
                // access.
                deviceParams = (cres.Context as comResultItemStatus)?.context as comDeviceParams;
                return deviceParams != null ? 0 : 1;
            }
            catch (Exception ex)
            {
                deviceParams = new comDeviceParams();
                EnvironmentInfo.Log.WriteErrorLog(ex);
                return 1;
            }
        }
        public int SetHightimeset(ParkingController deviceInfo, FenneTec.PRIREBEXParkEntities.ParkTerminal.pctHightimeSet highTimeset)
        {
            return 0;
        }
        /// <summary>
        /// Sends the ID, IP and name of each listed device to the controller. A null or empty list
        /// still sends a list object, with its devices array left null. Returns 0 on a success
        /// status, 1 on failure or after a logged exception.
        /// </summary>
        public int SetDeviceListLoad(ParkingController deviceInfo, List<DeviceInfo> deviceInfoList)
        {
            CRequest cre = new FenneTec.QuateRix.CRequest();
            FenneTec.QuateRix.comDeviceInfo[] devices = null;
            cre.Port = TCP_PORT;
            cre.Timeout = 4;
            if (deviceInfoList != null && deviceInfoList.Count > 0)
            {
                devices = new FenneTec.QuateRix.comDeviceInfo[deviceInfoList.Count];
                int i = 0;
                foreach (DeviceInfo item in deviceInfoList)
                {
                    comDeviceInfo comDeviceInfo = new comDeviceInfo();
                    comDeviceInfo.id = item.ID;
                    comDeviceInfo.ip = item.IP;
                    comDeviceInfo.name = item.Name;
                    devices[i] = comDeviceInfo;
                    i++;
                }
            }

            FenneTec.PRIREBEXParkEntities.ParkBox.prkDeviceInfoList devList = new FenneTec.PRIREBEXParkEntities.ParkBox.prkDeviceInfoList();
            devList.devices = devices;
            cre.Context = devList;
            try
            {
                return CvtCresponseToBool(this.SendToController(cre, deviceInfo)) ? 0 : 1;

            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteErrorLog(ex);
            }
            return 1;
        }
        /// <summary>
        /// Reads the firmware customer version; returns 0 and sets cvResult when the reply result
        /// is success and the payload decodes, otherwise returns 1. cvResult is cleared first, so
        /// the caller's earlier value never survives a failure.
        /// </summary>
        public int GetCustomerVersion(ParkingController deviceInfo, ref CustomerVersion cvResult)
        {

            int result = 0;

            cvResult = null;
            comDeviceIdInfo comDeviceInfo = cvtParkingController.ConvertTocomDeviceIdInfo(deviceInfo);

            CRequest creq = cvtProtocol710.cvtToRequest(comDeviceInfo, deviceInfo.IP);
            CResponse cres = SendToController(creq, deviceInfo);
            comCustomerVersion comCusVer = cvtProtocol710.cvtFromResponse(cres);

            // cres cannot be null here: SendToController substitutes a response with Result -1
            // when the device gives none.
            if (cres.Result == FenneTec.QuateRix.enmRESULT.SUCCESS && comCusVer != null)
            {
                cvResult = cvtCustomerVersion.ConvertToCustomerVersion(comCusVer);
            }
            else
            {
                result = 1;
            }
            
            return result;

        }
        /// <summary>
        /// Turns debug mode on or off with one of two request converters chosen by the flag.
        /// Returns 0 on a success status. On failure it returns -1 and queues the serialized
        /// request in SyncDebugMode under the device ID, with 0 meaning debug on and 1 meaning off.
        /// </summary>
        public int SetDebugMode(ParkingController controller, bool debugMode)
        {
           
            comDeviceIdInfo comDeviceInfo = new comDeviceIdInfo
            {
                deviceId = controller.ID,
                deviceName = controller.Name,
                mac = controller.Mac
            };
            CRequest creq;
            if (debugMode)
            {
                creq = cvtProtocol720.cvtToRequest(comDeviceInfo, controller.IP);
            }
            else
            {
                creq = cvtProtocol725.cvtToRequest(comDeviceInfo, controller.IP);
            }

            CResponse cres = SendToController(creq, controller);
            if (CvtCresponseToBool(cres))
            {
                return 0;
            }

            //记录装态至同步表
            string strReq = "";
            // The exact request that failed is stored in serialized form.
            creq.SerializationToBinary(out strReq);
            SyncDebugMode.AddDownLoadData(strReq, controller.ID, debugMode ? 0 : 1);
            return -1;
            
        }

        /// <summary>
        /// Derives a controller number from a MAC: dashes and colons removed, the last six hex
        /// digits kept and "00" appended, then read as base 16. Example: "00-11-22-33-44-55" gives
        /// "334455", then "0x33445500", which is 860116224. Convert.ToInt32 reads base-16 text as a
        /// 32-bit two's-complement value, so kept digits starting at 8 or above give a negative
        /// number. Fewer than six digits make Substring throw.
        /// </summary>
        public int GetControllerNo(string mac)
        {
            string temp = mac.Replace("-", "").Replace(":", "");
            temp = "0x" + temp.Substring(temp.Length - 6, 6) + "00";
            return Convert.ToInt32(temp, 16);
        }

        /// <summary>
        /// Tells the device at ip that an update is available at url, sent over UDP instead of
        /// through SendToController, so there is no IP fill-in and no generic logging. Request and
        /// reply are logged as JSON. Returns false when the converter yields no request or no
        /// context.
        /// </summary>
        public bool NotifyUpdate(string ip, uint deviceId, string url)
        {
            comNeedUpdateNotify nun = new comNeedUpdateNotify
            {
                deviceId = deviceId,
                filePath = url
            };
            var req = cvtProtocol711.cvtToRequest(nun, ip);
            if (req != null && req.Context != null)
            {
               EnvironmentInfo.Log.WriteDebugLog(string.Format(" 01sendNotifyUpdate: trageIp:{0}  data:{1} ", ip, JsonConvert.SerializeObject(req)));
                var resp = m_protocol.UdpSend(req);
               EnvironmentInfo.Log.WriteDebugLog(string.Format(" 02sendNotifyUpdate: trageIp:{0}  data:{1} ", ip, JsonConvert.SerializeObject(resp)));
                return CvtCresponseToBool(resp);
            }
            return false;


        }
        /// <summary>
        /// 抓拍
        /// </summary>
        /// <param name="controller"></param>
        /// <returns></returns>
        public string RequestSnap(ParkingController controller, int channel)
        {
            // Asks the controller to capture a photo on the given channel and returns the photo
            // name from the decoded reply, or an empty string when there is none or anything
            // throws.
            try
            {
                comCapturePhotoParam param = new comCapturePhotoParam();
                param.channel = channel;
                var req = cvtProtocol760.cvtToRequest(param, controller.IP);
                var res = SendToController(req, controller);
                var photo = cvtProtocol760.cvtFromResponse(res);
                return photo == null ? "" : photo.name;
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// 远程道杆操作
        /// </summary>
        /// <param name="controller"></param>
        /// <returns></returns>
        public bool RemoteOperate(ParkingController controller, RemoteControlInfo info)
        {
            // Copies every field of info into the remote command; the device is named by
            // info.DeviceID, which may differ from controller.ID, while the request goes to
            // controller.IP. Returns false when the converter yields no request or context.
            var req = cvtProtocol775.cvtToRequest(new comRemoteOperate
            {
                command = info.Command,
                deviceId = info.DeviceID,
                from = info.From,
                operateMode = info.OperateMode,
                operatorNo = info.OperatorNO,
                personNo = info.PersonNO,
                trascationId = info.TrascationID
            }, controller.IP);
            if (req != null && req.Context != null)
            {
                var response = SendToController(req, controller);
                return CvtCresponseToBool(response);
            }
            return false;
        }

        /// <summary>
        /// Sends the same on-duty notice, with the operator and time, to each controller in list,
        /// one request each. Replies are not checked, so true only means no exception occurred. An
        /// exception stops the loop, leaving later controllers unsent, and returns false.
        /// </summary>
        public bool OperatorOnduty(OperatorInfo Op, List<ParkingController> list, DateTime OnDutyTime)
        {
           
            try
            {
                comOperatorOnduty newop = new comOperatorOnduty();
                newop.ondutyTime = new comUtcTime(OnDutyTime.ToString("yyyy-MM-dd HH:mm:ss"));
                newop.operatorName = Op.OperatorName;
                newop.operatorNo = Op.OperatorNO;
                foreach (var pc in list)
                {
                   
                    var req = cvtProtocol77A.cvtToRequest(newop, pc.IP);
                    SendToController(req, pc);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Sends PSAM card content with its authentication result and nameplate DNA. DeviceID names
        /// the device and may differ from Device.ID, while Device.IP is the target. Returns false
        /// when no request is built, on a failed status, or on any exception.
        /// </summary>
        public bool SetPSAMCardContent(ParkingController Device, uint DeviceID, int Result, string content, string DNA)
        {
            try
            {
                var info = new FenneTec.QuateRix.comPsamCardContent
                {
                    cardContent = content,
                    deviceId = DeviceID,
                    authResult = Result,
                    namePlateDna = DNA
                };
                var request = cvtProtocol609.cvtToRequest(info, Device.IP);
                if (request != null)
                {
                    var res = SendToController(request, Device);
                    return CvtCresponseToBool(res);
                }
                return false;

            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the PSAM card numbers through SendtoControllerAsy, which always readdresses the
        /// request to controller.IP. Returns null when the reply has no inner context; an inner
        /// context of another type makes the field reads throw, and the catch returns null too.
        /// </summary>
        public PsamCardNoInfo ReadPSAMCardNOInfo(ParkingController controller)
        {
            try
            {
                var request = cvtProtocol608.cvtToRequest(new comDeviceIdInfo
                {
                    deviceId = controller.ID,
                    deviceName = controller.Name,
                    mac = controller.Mac,
                }, controller.IP);
                if (request != null)
                {
                    var res = SendtoControllerAsy(request, controller);
                    if (res != null && res.Context != null)
                    {
                        var resBase = res.Context as FenneTec.QuateRix.comResultItemStatus;
                        if (resBase != null && resBase.context != null)
                        {
                            var info = resBase.context as FenneTec.QuateRix.comPsamCardNoInfo;
                            return new PsamCardNoInfo
                            {
                                AuthCardNo = info.authCardNo,
                                DeviceID = info.deviceId,
                                MainCardNo = info.mainCardNo
                            };
                        }
                    }
                }
                return null;

            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Reads the CPU ID over UDP. The converter receives no IP and the request skips
        /// SendToController, so Device.IP is never applied. Returns null when any level of the
        /// reply is missing or an exception occurs.
        /// </summary>
        public CPUIDInfo ReadCPUID(ParkingController Device)
        {
            try
            {
                var req = cvtProtocol602.cvtToRequest(new comDeviceIdInfo
                {
                    deviceId = Device.ID,
                    deviceName = Device.Name,
                    mac = Device.Mac
                });
                if (req != null)
                {
                    var reqBase = m_protocol.UdpSend(req);
                    if (reqBase != null && reqBase.Context != null)
                    {
                        var res = reqBase.Context as FenneTec.QuateRix.comResultItemStatus;
                        if (res != null && res.context != null)
                        {
                            var info = res.context as FenneTec.QuateRix.comCpuId;
                            return new CPUIDInfo
                            {
                                BluetoothAddress = info.bluetoothAddress,
                                CpuId = info.cpuId,
                                DeviceId = info.deviceId,
                                Mac = info.mac
                            };
                        }
                    }
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Sends a named signature file's content for Device.ID. Returns false when the converter
        /// yields no request or context, on a failed status, or on any exception.
        /// </summary>
        public bool SetSignFileContent(ParkingController Device, string SignName, string SignContent)
        {
            try
            {
                var req = cvtProtocol60A.cvtToRequest(new comSignFileContent
                {
                    deviceId = Device.ID,
                    signContent = SignContent,
                    signName = SignName
                }, Device.IP);
                if (req != null && req.Context != null)
                {
                    var res = SendToController(req, Device);
                    return CvtCresponseToBool(res);
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Sends only the controller's identity with the time-fetch command; the result follows
        /// CvtCresponseToBool, and exceptions map to false.
        /// </summary>
        public bool TellControllerGetTime(ParkingController Device)
        {
           
            try
            {
                var req = cvtProtocol723.cvtToRequest(new comDeviceIdInfo
                {
                    deviceId = Device.ID,
                    deviceName = Device.Name,
                    mac = Device.Mac
                }, Device.IP);
                if (req != null)
                {
                    var res = SendToController(req, Device);
                    return CvtCresponseToBool(res);
                }
                return false;

            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the controller parameter block and returns only its single-terminal section
        /// serialized to a string. Returns an empty string when the reply lacks an inner context; a
        /// context of another type or a null section throws, and the catch also returns an empty
        /// string.
        /// </summary>
        public string GetControllerParam(ParkingController Device)
        {
            try
            {
                string BackParam = "";
                var req = cvtProtocol730.cvtToRequest(Device.IP);
                var res = SendToController(req, Device);
                if (res != null && res.Context != null)
                {
                    var resBase = res.Context as FenneTec.QuateRix.comResultItemStatus;
                    if (resBase != null && resBase.context != null)
                    {
                        var controllerInfo = resBase.context as FenneTec.PRIREBEXParkEntities.ParkTerminal.pctControllerParam;
                        controllerInfo.syscfgSingle.SerializationToBinary(out BackParam);
                    }
                    return BackParam;
                }
                return BackParam;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Reads gate parameters for DeviceID through the controller, with a timeout of 10 instead
        /// of the 4 used on hand-built requests. The reply is accepted either wrapped in
        /// comResultItemStatus or as a bare pbxGateParam. Either shape is serialized, logged and
        /// returned, and an empty string comes back when neither matches.
        /// </summary>
        public string GetGateParam(uint DeviceID, ParkingController Device)
        {
            
            try
            {
                string BackParam = "";
                comDeviceIdInfo info = new comDeviceIdInfo() { deviceId = DeviceID };
                var req = cvtProtocolAA0.cvtToRequest(info, Device.IP);
          
                // The timeout is set after the converter builds the request, so it overrides the
                // converter's value.
                req.Timeout = 10;

                var res = SendToController(req, Device);
                if (res != null && res.Context != null)
                {
                    var resBase = res.Context as FenneTec.QuateRix.comResultItemStatus;
                    if (resBase != null && resBase.context != null)
                    {
                        var gateInfo = resBase.context as FenneTec.PRIREBEXParkEntities.ParkTerminal.pbxGateParam;
                        if (gateInfo != null)
                        {
                            gateInfo.SerializationToBinary(out BackParam);
                        }
                    }
                    else
                    {
                        var gateInfo = res.Context as FenneTec.PRIREBEXParkEntities.ParkTerminal.pbxGateParam;
                        if (gateInfo != null)
                        {
                            gateInfo.SerializationToBinary(out BackParam);
                        }
                    }
                }
                EnvironmentInfo.Log.WriteInfoLog("读取道闸参数，控制机返回结果：" + BackParam);
                return BackParam;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Reads LED parameters and returns the whole reply serialized, envelope included, rather
        /// than an unwrapped payload. SendToController never returns null, so when the device does
        /// not answer its substitute reply is what gets serialized.
        /// </summary>
        public string GetLEDParam(uint DeviceID, ParkingController Device)
        {
           
            try
            {
                string BackParam = "";
                comDeviceIdInfo info = new comDeviceIdInfo() { deviceId = DeviceID };
                var req = cvtProtocolAA2.cvtToRequest(info, Device.IP);
               
                var res = SendToController(req, Device);
                if (res != null)
                {
                    res.SerializationToBinary(out BackParam);
                }

                return BackParam;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Reads the IP pool the controller holds for its sub-devices and pairs it with the
        /// controller. Returns null when the reply has no inner context or on any exception,
        /// including when that context is not a comSubDeviceIpPoolInfo.
        /// </summary>
        public SubDevicesIpPool ReadSubDevicesIpPool(ParkingController controller)
        {
            try
            {
                var info = new comDeviceIdInfo()
                {
                    deviceId = controller.ID,
                    deviceName = controller.Name,
                    mac = controller.Mac,
                };
                var request = cvtProtocol70A.cvtToRequest(info, controller.IP);
                var res = SendToController(request, controller);
                if (res != null && res.Context != null)
                {
                    var resBase = res.Context as FenneTec.QuateRix.comResultItemStatus;
                    if (resBase != null && resBase.context != null)
                    {
                        var ipPoolInfo = resBase.context as FenneTec.QuateRix.comSubDeviceIpPoolInfo;
                        return new SubDevicesIpPool() { Controller = controller, IPPool = ipPoolInfo.ipList };
                    }
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        public bool UpdateDeviceName(DeviceInfo info, string IP)
        {
            try
            {
              var intent=  new comDeviceIdInfo() { deviceId = info.ID, deviceName = info.Name, mac = info.Mac };
              // A DeviceInfo holding only the IP serves as the send target, because the method
              // receives an address rather than a controller.
              var target = new DeviceInfo { IP = IP };
                var req = cvtProtocol75B.cvtToRequest(intent,IP);
                var res = SendToController(req, target);
                return CvtCresponseToBool(res);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the customer version along with nested per-device versions and sub-program
        /// versions, requiring a success result and a wrapped context. Compile times are parsed
        /// with Convert.ToDateTime in the current culture; one that is missing or unreadable makes
        /// the whole read return null through the catch.
        /// </summary>
        public CustomerVersion ReadDeviceCustomerVersion(ParkingController controller)
        {
            try
            {
              var req= cvtProtocol710.cvtToRequest(new comDeviceIdInfo() 
              { 
                 deviceId=controller.ID,
                 deviceName=controller.Name,
                 mac=controller.Mac
              },controller.IP);
              var res = SendToController(req, controller);
              if (res.Result == FenneTec.QuateRix.enmRESULT.SUCCESS && res.Context != null)
              {
                  CustomerVersion target = new CustomerVersion();
                  var resBase = res.Context as FenneTec.QuateRix.comResultItemStatus;
                  if (resBase != null && resBase.context != null)
                  {
                      var info = resBase.context as FenneTec.QuateRix.comCustomerVersion;
                      target.CompileTime = Convert.ToDateTime(info.compileTime.time);
                      target.Customer = info.customer;
                      target.DeviceID = controller.ID;
                      target.Version = info.version;
                      target.HardwareVersion = info.hardwareVersion;
                      target.Model = info.model;
                      target.OrderID = info.orderId;
                      // DeviceVersion and ProgramVersions stay null, not empty, when the reply
                      // carries no entries.
                      if (info.versions != null && info.versions.Length > 0)
                      {
                          target.DeviceVersion = new List<CustomerVersion>();
                          for (int i = 0; i < info.versions.Length; i++)
                          {
                              CustomerVersion deviceVersion = new CustomerVersion();
                              deviceVersion.CompileTime = Convert.ToDateTime(info.versions[i].compileTime.time);
                              deviceVersion.Customer = info.versions[i].customer;
                              deviceVersion.DeviceID = info.versions[i].deviceId;
                              deviceVersion.HardwareVersion = info.versions[i].hardwareVersion;
                              deviceVersion.Model = info.versions[i].model;
                              deviceVersion.OrderID = info.versions[i].orderId;
                              deviceVersion.Version = info.versions[i].version;
                              target.DeviceVersion.Add(deviceVersion);
                          }
                      }
                      if (info.subProgramVersion != null && info.subProgramVersion.Length > 0)
                      {
                          target.ProgramVersions = new List<ProgramVersion>();
                          for (int i = 0; i < info.subProgramVersion.Length; i++)
                          {
                              var programVersion = new ProgramVersion();
                              programVersion.CompileTime = Convert.ToDateTime(info.subProgramVersion[i].compileTime.time);
                              programVersion.ProgramName = info.subProgramVersion[i].programName;
                              programVersion.Version = info.subProgramVersion[i].version;
                              target.ProgramVersions.Add(programVersion);
                          }
                      }

                      return target;
                  }
              }
              return null;

            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Clears data on the controller; the enum is cast by numeric value, so EnumClearDataType
        /// and enmClearDataType must keep the same numbering.
        /// </summary>
        public bool DataClear(ParkingController controller, EnumClearDataType type)
        {
            try
            {
                CRequest request = new CRequest();
                 request= cvtProtocol714.cvtToRequest(new comClearRequest
                  {
                      deviceId = controller.ID,
                      type = (enmClearDataType)type
                  }, controller.IP);
                 var response = SendToController(request, controller);
                return CvtCresponseToBool(response);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Restarts the controller, or the device dev identifies when dev is given; either way the
        /// request goes to controller.IP. Returns false on a failed status or an exception.
        /// </summary>
        public bool RestartRemote(ParkingController controller, DeviceInfo dev = null)
        {
            try
            {
                CRequest request = new CRequest();
                if (dev == null)
                {
                    request = cvtProtocol715.cvtToRequest(new comDeviceIdInfo
                    {
                        deviceId = controller.ID,
                        deviceName = controller.Name,
                        mac = controller.Mac
                    }, controller.IP);
                }
                else
                {
                    request = cvtProtocol715.cvtToRequest(new comDeviceIdInfo
                    {
                        deviceId = dev.ID,
                        deviceName = dev.Name,
                        mac = dev.Mac
                    }, controller.IP);
                }
                var response = SendToController(request, controller);
                return CvtCresponseToBool(response);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the device clock and returns DateTime.MinValue when the reply lacks a wrapped
        /// comDeviceTime. There is no try block, so a null time or text Convert.ToDateTime cannot
        /// parse throws to the caller.
        /// </summary>
        public DateTime ReadDeviceTime(ParkingController controller)
        {
            CRequest request = new CRequest();
            var intent = new comDeviceIdInfo()
            {
                deviceId = controller.ID,
                deviceName = controller.Name,
                mac = controller.Mac,
            };
            request = cvtProtocol724.cvtToRequest(intent,controller.IP);
            var response = SendToController(request, controller);
            if (response != null && response.Context != null)
            {
                    var resBase = response.Context as FenneTec.QuateRix.comResultItemStatus;
                    if (resBase != null && resBase.context != null)
                    {
                        var target = resBase.context as FenneTec.QuateRix.comDeviceTime;
                        if (target != null)
                        {
                            return Convert.ToDateTime(target.time.time);
                        }
                    }
            }
             return DateTime.MinValue;
        }

        /// <summary>
        /// Broadcasts new network settings like ModifyControllerIP, but through cvtProtocol703. It
        /// sends the MAC unchanged and parses Type to uint outside any try block. Returns true only
        /// when the broadcast reply reports success for info.ID.
        /// </summary>
        public bool UpdateDeviceIP(DeviceInfo info)
        {
            CRequest request = new CRequest();
            var intent = new comIpParameter()
            {
                deviceIp = info.IP,
                gatewayIp = info.GateWay,
                mac = info.Mac,
                netMask = info.Mask,
                type = Convert.ToUInt32(info.Type)
            };
            request = cvtProtocol703.cvtToRequest(intent);
            var response = m_protocol.SendBroadCast(request);
            if (response == null)
            {
                return false;
            }
            var status = response.CheckResponseStatus(info.ID);
            return status == FenneTec.QuateRix.enmRESULT.SUCCESS;
        }

        /// <summary>
        /// Broadcasts the master IP a device should use, naming the device by MAC and type; Type's
        /// numeric value is cast directly to enmDeviceType. Returns true only when the reply
        /// reports success for info.ID.
        /// </summary>
        public bool UpdateDeviceMasterIP(DeviceInfo info, string MasterIP)
        {
            CRequest request = new CRequest();
            var intent = new comMasterIp()
            {
                mac = info.Mac,
                masterIp = MasterIP,
                type = (FenneTec.QuateRix.enmDeviceType)Convert.ToInt32(info.Type)
            };
            request = cvtProtocol7A2.cvtToRequest(intent);
            var response = m_protocol.SendBroadCast(request);
            if (response == null)
            {
                return false;
            }
            var status = response.CheckResponseStatus(info.ID);
            return status == FenneTec.QuateRix.enmRESULT.SUCCESS;
        }

        /// <summary>
        /// Reads the history of DeviceID through the controller; DeviceID replaces the ID in the
        /// identity, while the name and MAC stay the controller's. Missing or empty start and
        /// update times become a fixed fallback DateTime. Returns null when the reply lacks a
        /// wrapped comDeviceHistory.
        /// </summary>
        public DeviceHistoryInfo ReadDeviceHistory(ParkingController controller, uint DeviceID)
        {
            CRequest request = new CRequest();
            var intent = new comDeviceIdInfo()
            {
                deviceId = DeviceID,
                deviceName = controller.Name,
                mac = controller.Mac,
            };
            request = cvtProtocol718.cvtToRequest(intent,controller.IP);
            var response = SendToController(request, controller);
            if (response != null && response.Context != null)
            {
                var resBase = response.Context as FenneTec.QuateRix.comResultItemStatus;
                if (resBase != null && resBase.context != null)
                {
                    var target = resBase.context as FenneTec.QuateRix.comDeviceHistory;
                    if (target != null)
                    {
                        DeviceHistoryInfo info = new DeviceHistoryInfo();
                        info.CurrentCount = target.currentCount;
                        info.currentPeriod = target.currentPeriod;
                        if (target.startTime != null && !string.IsNullOrEmpty(target.startTime.time))
                        {
                            info.StartTime = Convert.ToDateTime(target.startTime.time);

                        }
                        else
                        {
                            info.StartTime = new DateTime(1970, 1, 1, 0, 0, 0);
                        }
                        info.TotalCount = target.totalCount;
                        info.TotalPeriod = target.totalPeriod;
                        info.TotalUpdateCount = target.totalUpdateCount;
                        if (target.updateTime != null && !string.IsNullOrEmpty(target.updateTime.time))
                        {
                            info.UpdateTime = Convert.ToDateTime(target.updateTime.time);
                        }
                        else
                        {
                            info.UpdateTime = new DateTime(1970, 1, 1, 0, 0, 0);
                        }
                        return info;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reads a status snapshot covering CPU, memory, storage per directory, flash, IP and
        /// server details. cpuInfo and menInfo must be present, since there is no try block and a
        /// null one throws to the caller. Storage becomes an empty list when absent, and serverType
        /// is cast by value into EnumServerType.
        /// </summary>
        public DeviceStatusSnapInfo ReadDeviceStatusSnapInfo(ParkingController controller)
        {
            CRequest request = new CRequest();
            var intent = new comDeviceIdInfo()
            {
                deviceId = controller.ID,
                deviceName = controller.Name,
                mac = controller.Mac,
            };
            request = cvtProtocol727.cvtToRequest(intent,controller.IP);
            var response = SendToController(request, controller);
            if (response != null && response.Context != null)
            {
                var resBase = response.Context as FenneTec.QuateRix.comResultItemStatus;
                if (resBase != null && resBase.context != null)
                {
                    var target = resBase.context as FenneTec.QuateRix.comDeviceStatusSnap;
                    if (target != null)
                    {
                        var snap = new DeviceStatusSnapInfo();
                        snap.CpuInfo = new CpuStatusSnapInfo { Model = target.cpuInfo.model, Nucleus = target.cpuInfo.nucleus, Percent = target.cpuInfo.percent };
                        snap.Dir = target.dir;
                        snap.FdiskInfo = new List<StorageStatusSnapInfo>();
                        if (target.fdiskInfo != null && target.fdiskInfo.Length > 0)
                        {
                            foreach (var line in target.fdiskInfo)
                            {
                                snap.FdiskInfo.Add(new StorageStatusSnapInfo { Dir = line.dir, Total = line.total, Use = line.use });
                            }
                        }
                        snap.Flash = target.flash;
                        snap.IP = target.ip;
                        snap.MenInfo = new RamStatusSnapInfo { Total = target.menInfo.total, Use = target.menInfo.use };
                        snap.Remark = target.remark;
                        snap.ServerName = target.serverName;
                        snap.ServerType = (EnumServerType)target.serverType;
                        snap.SystemType = target.systemType;
                        return snap;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// 设置断网板
        /// </summary>
        /// <param name="lstControllers"></param>
        public void SetCommunicateBlackSheet(ConcurrentDictionary<string, uint> lstControllers)
        {
            // Passes the caller's dictionary, in one call, to the protocol's black-device list
            // setter.
            m_protocol.setBlackDevsList(lstControllers);
        }

        /// <summary>
        /// Downloads a credential to a controller and returns a readable message rather than a
        /// flag. DeleteFlag is forced to 1 when the credential is in the quit state, or when its
        /// first virtual slot is the default or has StopUsing 1. A non-null but empty VirtualSlot
        /// array makes the index throw. A null request from CvtCredential yields the message asking
        /// for reconfiguration at the centre.
        /// </summary>
        public string CredentialDownLoad(CredentialInfo Info, ParkingController controller, int NeedPcDeal, bool HasPermission, int DeleteFlag = 0)
        {
            CRequest creq = null;
            if (Info.State == EnumCredentialState.QuitState)
            {
                DeleteFlag = 1;
            }
            if (Info.Owner.VirtualSlot != null)
            {
                if (Info.Owner.VirtualSlot[0].IsDefault || Info.Owner.VirtualSlot[0].StopUsing == 1)
                {
                    DeleteFlag = 1;
                }
            }
            creq = CvtCredential.ConvertToProtocol(Info, DeleteFlag, NeedPcDeal, HasPermission);
            //发送数据
            string strResult = "";
            if (creq != null)
            {
                CResponse cres = this.SendToController(creq, controller);
                bool cresResult = false;
                if (cres != null && cres.Context != null)
                {
                    // Batch replies carry one status per item and succeed only when every item
                    // succeeds; for example, statuses success, success, fail fold to false. Any
                    // other reply falls back to a single comResultItemStatus.
                    var resultList = cres.Context as comResultItemStatusList;
                    if (resultList != null && resultList.ResultItemList != null && resultList.ResultItemList.Count > 0)
                    {
                        cresResult = true;
                        foreach (var itemRes in resultList.ResultItemList)
                        {
                            cresResult = cresResult && (itemRes.status == enmRESULT.SUCCESS);
                        }
                    }
                    else
                    {
                        var comResultItemStatus = cres.Context as comResultItemStatus;
                        if (comResultItemStatus != null)
                        {
                            cresResult = (comResultItemStatus.status == enmRESULT.SUCCESS);
                        }
                    }
                }
                if (cresResult)
                {
                    // Both outcome messages name the credential number, the controller name and
                    // its IP.
                    strResult = "凭证" + Info.No + "在设备" + controller.Name + "(" + controller.IP + ")上下载成功！";
                }
                else
                {
                    strResult = "凭证" + Info.No + "在设备" + controller.Name + "(" + controller.IP + ")上下载失败！";
                }
            }
            else
            {
                strResult = "凭证" + Info.No + "缺少车场服务或套餐信息，请在中心重新配置！";
            }
            return strResult;
        }

        /// <summary>
        /// Schedules restarts for dev on the chosen weekdays within one minute period. A top-level
        /// device must be a parking controller and receives the request itself. A sub-device's
        /// request goes to its parent controller, found among all controllers from the resolved
        /// IDeviceInfoManager. False is returned when the parent is missing or a top-level device
        /// is not a controller.
        /// </summary>
        public bool SetRestartPeriod(DeviceInfo dev, WeekInfo week, MinutePeriod period)
        {
            comDevicePeriod info = new comDevicePeriod();
            info.deviceId = dev.ID;
            comMinutePeriod item = new comMinutePeriod() { start = period.Start, end = period.End };
            info.periodList = new comMinutePeriod[] { item };
            info.week = new comWeekInfo() { day0 = week.Day0, day1 = week.Day1, day2 = week.Day2, day3 = week.Day3, day4 = week.Day4, day5 = week.Day5, day6 = week.Day6 };

            var target = new DeviceInfo();
            if (dev.ParentDeviceID == 0)
            {
                if (dev.IsParkingControll)
                {
                    target.IP = dev.IP;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                var manager = EnvironmentInfo.Dependency.ResolveType<IDeviceInfoManager>();
                var controllers = manager.GetAllParkingControllers();
                target = controllers.Find(x => x.ID == dev.ParentDeviceID);
                if (target != null)
                {
                    dev = target;
                }
                else
                {
                    return false;
                }
            }

            // info.deviceId was taken from the original dev, so the request still names the
            // sub-device while going to the parent's IP.
            var req = cvtProtocol717.cvtToRequest(info, target.IP);
            var res = SendToController(req, target);
            return CvtCresponseToBool(res);
        }

        /// <summary>
        /// Asks a controller whether a credential is present and builds a message. A success status
        /// gives "downloaded" with the validity range, status label and permission; a failed status
        /// gives "not downloaded or cancelled". A reply without context gives "not downloaded or
        /// not connected", which is also what a missing device reply produces, through
        /// SendToController's substitute.
        /// </summary>
        public string QueryCredential(CredentialInfo Info, ParkingController controller)
        {
            string strResult = "";
            var info = new comCredentialBaseInfo()
            {
                credentialNo = Info.No,
                credentialType = (enmCredentialType)Info.Type
            };
            var request = cvtProtocol850.cvtToRequest(info, controller.IP);
            var response = SendToController(request, controller);
            if (response != null && response.Context != null)
            {
                bool result = CvtCresponseToBool(response);
                if (result)
                {
                    var directive = response.Context as comResultItemStatus;
                    var card = directive.context as FenneTec.PRIREBEXParkEntities.ParkTerminal.prkParkCardInfo;
                    string infos = "";
                    if (card != null)
                    {
                        string str = "";
                        // Card status codes 0 to 6 map to labels: blank card, normal, reported
                        // lost or frozen, scrapped, returned or cancelled, suspended, other.
                        // Unknown codes also read as other.
                        switch ((int)card.status)
                        {
                            case 0:
                                str = "白卡";
                                break;
                            case 1:
                                str = "正常";
                                break;
                            case 2:
                                str = "挂失（冻结）";
                                break;
                            case 3:
                                str = "报废";
                                break;
                            case 4:
                                str = "已退卡（注销）";
                                break;
                            case 5:
                                str = "暂停";
                                break;
                            case 6:
                                str = "其他";
                                break;
                            default:
                                str = "其他";
                                break;
                        }
                        if (card.hasPermission)
                        {
                            // startTime and endTime must both be set on the card; a null one
                            // throws to the caller, since this method has no try block.
                            infos = "有效时间为:" + card.startTime.time + "-" + card.endTime.time + "状态为：" + str + "，拥有权限";
                        }
                        else
                        {
                            infos = "有效时间为:" + card.startTime.time + "-" + card.endTime.time + "状态为：" + str + "，无权限";
                        }
                    }
                    strResult = "凭证" + Info.No + "在设备" + controller.Name + "(" + controller.IP + ")下载状态为：已下载！" + infos;
                }
                else
                {
                    strResult = "凭证" + Info.No + "在设备" + controller.Name + "(" + controller.IP + ")下载状态为：未下载或已注销！";
                }
            }
            else
            {
                strResult = "凭证" + Info.No + "在设备" + controller.Name + "(" + controller.IP + ")上未下载成功或与设备未建立连接！";
            }

            return strResult;

        }

        /// <summary>
        /// Sends the remaining parking-space count; returns false on a failed status or any
        /// exception.
        /// </summary>
        public bool DownLoadParkingPlace(ParkingController deviceInfo, int Place)
        {
            try
            {
                var data = new FenneTec.PRIREBEXParkEntities.ParkTerminal.prkRemainCarportInfo()
                {
                    count = Place
                };
                var req = cvtProtocol833.cvtToRequest(data, deviceInfo.IP);
                var res = SendToController(req, deviceInfo);
                return CvtCresponseToBool(res);
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Shared success test: true only when the reply context is a comResultItemStatus with
        /// status SUCCESS. A list-shaped reply, the contextless substitute from SendToController or
        /// a bare payload all give false, and the top-level Result is never looked at.
        /// </summary>
        public bool CvtCresponseToBool(CResponse cres)
        {
            if (cres != null && cres.Context != null)
            {
                var context = cres.Context as comResultItemStatus;
                if (context != null && context.status == enmRESULT.SUCCESS)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sends through the same protocol call as SendToController but always overwrites the
        /// request IP with Dev.IP and logs only the request. A null protocol reply is returned as
        /// null here rather than replaced.
        /// </summary>
        CResponse SendtoControllerAsy(CRequest Creq, DeviceInfo Dev)
        {
            Creq.IP = Dev.IP;

            CResponse Cres = new CResponse();
            String crtXML = "";
            if (Creq != null)
            {
                Cres = m_protocol.SendToController(Creq);
            }
            Creq.SerializationToBinary(out crtXML);
            EnvironmentInfo.Log.WriteDebugLog("设备：" + Dev.IP + "正在下载数据：------" + crtXML + "------------" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            return Cres;
        }

        /// <summary>
        /// 发送数据包
        /// </summary>
        /// <param name="Creq">发送数据包</param>
        /// <param name="Dev">目标设备</param>
        /// <returns>返回结果</returns>
        CResponse SendToController(CRequest Creq, DeviceInfo Dev)
        {
            // An IP already set by a converter wins; Dev.IP is only a fallback for requests built
            // without one, such as the hand-built ones and OpenGate's.
            if (string.IsNullOrEmpty(Creq.IP))
            {
                Creq.IP = Dev.IP;
            }
            

            CResponse Cres = new CResponse();
            String crtXML = "";
            if (Creq != null)
            {
                Cres = m_protocol.SendToController(Creq);
            }
            // Request and reply are serialized only for the debug log line.
            Creq.SerializationToBinary(out crtXML);
            string cresult = "";
            if (Cres != null)
            {
                Cres.SerializationToBinary(out cresult);
            }
            EnvironmentInfo.Log.WriteDebugLog("设备：" + Dev.IP + "正在下载数据：------" + crtXML + "------------结果为：" + cresult + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            // A missing reply is replaced by a CResponse with Result -1 and a description, so
            // callers can read Result and Context without a null check; the substitute has no
            // context and so fails CvtCresponseToBool.
            if (Cres == null)
            {
                Cres = new CResponse();
                Cres.Result = -1;
                Cres.ResultDescription = "返回的result为null";
            }
            return Cres;

        }

        /// <summary>
        /// Reads the charging standard; returns 0 and replaces csiInfo on a success result with a
        /// decodable payload, otherwise returns 1 with csiInfo untouched.
        /// </summary>
        public int GetChargingStandardInfo(ParkingController deviceInfo, ref ChargingStandardInfo csiInfo)
        {
            int result = 0;

            comDeviceIdInfo comDeviceInfo = cvtParkingController.ConvertTocomDeviceIdInfo(deviceInfo);

            CRequest creq = FenneTec.PRIREBEXEntityConvert.ParkBox.cvtProtocol8A5.cvtToRequest(comDeviceInfo, deviceInfo.IP);
            CResponse cres = SendToController(creq, deviceInfo);
            var csp = FenneTec.PRIREBEXEntityConvert.ParkBox.cvtProtocol8A5.cvtFromResponse(cres);

            if (cres.Result == FenneTec.QuateRix.enmRESULT.SUCCESS && csp != null)
            {
                csiInfo = cvtChargingStandardInfo.ConvertToChargingStandardInfo(csp);
            }
            else
            {
                result = 1;
            }
            

            return result;
        }

        /// <summary>
        /// Sends a charging standard; success needs a success result and a reply echoing the same
        /// fee number. Example: sending FeeNO 3 and getting back feeNo 3 returns 0, while feeNo 4
        /// returns 1. The request is built with the ParkBox converter and the reply decoded with
        /// the ParkTerminal one.
        /// </summary>
        public int SetChargingStandardInfo(ParkingController deviceInfo, ChargingStandardInfo csiInfo)
        {
            int result = 1;

            comDeviceIdInfo comDeviceInfo = cvtParkingController.ConvertTocomDeviceIdInfo(deviceInfo);
            FenneTec.PRIREBEXParkEntities.ParkTerminal.prkChargeStandardParam csp = cvtChargingStandardInfo.ConvertToprkChargeStandardParam(csiInfo);

            CRequest creq = FenneTec.PRIREBEXEntityConvert.ParkBox.cvtProtocol802.cvtToRequest(csp, deviceInfo.IP);
            CResponse cres = SendToController(creq, deviceInfo);
            FenneTec.PRIREBEXParkEntities.ParkTerminal.prkChargeStandardNo cs = FenneTec.PRIREBEXEntityConvert.ParkTerminal.cvtProtocol802.cvtFromResponse(cres);
            if (cs != null && cres.Result == FenneTec.QuateRix.enmRESULT.SUCCESS && csiInfo.FeeNO == cs.feeNo)
            {
                result = 0;
            }

            return result;
        }

        /// <summary>
        /// Reads the charge-standard seal-type parameters, treating an empty list as failure;
        /// csstpInfos is rebuilt only on success and left as passed otherwise.
        /// </summary>
        public int GetChargeStandardSealTypeParam(ParkingController deviceInfo, ref List<ChargeStandardSealTypeParam> csstpInfos)
        {
            int result = 0;

           
            comDeviceIdInfo comDeviceInfo = cvtParkingController.ConvertTocomDeviceIdInfo(deviceInfo);

            CRequest creq = FenneTec.PRIREBEXEntityConvert.ParkBox.cvtProtocol8A6.cvtToRequest(comDeviceInfo, deviceInfo.IP);
            CResponse cres = SendToController(creq, deviceInfo);
            List<FenneTec.PRIREBEXParkEntities.ParkTerminal.prkChargeStandardSealTypeParam> csstps = FenneTec.PRIREBEXEntityConvert.ParkBox.cvtProtocol8A6.cvtListFromResponse(cres);
            if (csstps != null && csstps.Count > 0 && cres.Result == FenneTec.QuateRix.enmRESULT.SUCCESS)
            {
                csstpInfos = new List<ChargeStandardSealTypeParam>();
                foreach (var csstp in csstps)
                {
                    csstpInfos.Add(cvtChargeStandardSealTypeParam.ConvertToChargeStandardSealTypeParam(csstp));
                }
            }
            else
            {
                result = 1;
            }

            return result;
        }

        /// <summary>
        /// Sends the pay link with its transaction ID, plate, amount and two payment flags; returns
        /// false on a failed status or any exception.
        /// </summary>
        public bool DownLoadPayDrcodeLink(ParkingController pc, PayDrcodeLinkInfo Info)
        {
            try
            {
                var reqPara = new FenneTec.PRIREBEXParkEntities.ParkTerminal.prkPayDrcodeLink()
                {
                   payLink=Info.PayLink,
                   transactionId=Info.TransactionID,
                   carPlate=Info.CarPlate,
                   money=Info.Money,
                   facePayFlag=Info.FacePayFlag,
                   paperMoneyFlag=Info.PaperMoneyFlag
                };
                var req = cvtProtocol834.cvtToRequest(reqPara, pc.IP);
                var res = SendToController(req, pc);
                return CvtCresponseToBool(res);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Sends each seal-type parameter as its own request in list order and stops at the first
        /// whose Result is not success; requests already sent are not undone. An empty list sends
        /// nothing and returns 0. Only Result is checked.
        /// </summary>
        public int SetChargeStandardSealTypeParam(ParkingController deviceInfo, List<ChargeStandardSealTypeParam> csstpInfos)
        {
            int result = 1;

            comDeviceIdInfo comDeviceInfo = cvtParkingController.ConvertTocomDeviceIdInfo(deviceInfo);
            List<FenneTec.PRIREBEXParkEntities.ParkBox.prkChargeStandardSealTypeParam> csstps = cvtChargeStandardSealTypeParam.ConvertToListprkChargeStandardSealTypeParam(csstpInfos);

            bool flag = true;

            foreach (FenneTec.PRIREBEXParkEntities.ParkBox.prkChargeStandardSealTypeParam csstp in csstps)
            {
                var creq = FenneTec.PRIREBEXEntityConvert.ParkBox.cvtProtocol804.cvtToRequest(csstp, deviceInfo.IP);
                var cres = SendToController(creq, deviceInfo);
                var cs = FenneTec.PRIREBEXEntityConvert.ParkBox.cvtProtocol804.cvtFromResponse(cres);
                if (cres.Result != FenneTec.QuateRix.enmRESULT.SUCCESS)
                {
                    flag = false;
                    break;
                }
            }

            if (flag)
            {
                result = 0;
            }

            return result;
        }

        /// <summary>
        /// Sends StartTime unchanged as the device time text through the same converter as SetTime,
        /// so the caller supplies it already formatted; prk.ID names the device.
        /// </summary>
        public bool SetStartUseringTime(ParkingController prk, string StartTime)
        {
            try
            {
                var req = cvtProtocol719.cvtToRequest(new comDeviceTime()
                {
                    deviceId = prk.ID,
                    time = new comUtcTime()
                    {
                        time = StartTime
                    }
                }, prk.IP);
                var res = SendToController(req, prk);
                return CvtCresponseToBool(res);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Same as the overload above, but DeviceID names the device while prk.IP is the target.
        /// </summary>
        public bool SetStartUseringTime(ParkingController prk, uint DeviceID, string StartTime)
        {
            try
            {
                var req = cvtProtocol719.cvtToRequest(new comDeviceTime()
                {
                    deviceId = DeviceID,
                    time = new comUtcTime()
                    {
                        time = StartTime
                    }
                }, prk.IP);
                var res = SendToController(req, prk);
                return CvtCresponseToBool(res);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Pushes every parking controller's IP and activation state to the protocol in one list.
        /// When the store returns no controllers nothing is pushed, so the protocol's list is not
        /// updated; exceptions are swallowed.
        /// </summary>
        public void SetDevActiveList()
        {
            try
            {
                var controllers = m_DeviceManager.GetAllParkingControllers();
                if (controllers != null && controllers.Count > 0)
                {
                    List<FenneTec.PRIREBEXNetBase.DevActiveState> ds = new List<PRIREBEXNetBase.DevActiveState>();
                    FenneTec.PRIREBEXNetBase.DevActiveState advs;
                    foreach (var dev in controllers)
                    {
                        advs = new PRIREBEXNetBase.DevActiveState();
                        advs.devIP = dev.IP;
                        advs.state = (int)dev.ActivateState;
                        ds.Add(advs);
                    }
                    m_protocol.SetDevActiveList(ds);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads the full controller parameter block and splits it: the system-wide and box
        /// sections go through cvtParkBoxParam, the single-terminal section through
        /// cvtParkingControllerParam. Replies are accepted wrapped in comResultItemStatus or bare;
        /// any other shape or an exception gives null.
        /// </summary>
        public ParkingControllerIntactParam ReadParkingControllerIntactParam(ParkingController pc)
        {
            try
            {
                var req = cvtProtocol730.cvtToRequest(pc.IP);
                var res = SendToController(req,pc);
                if (res.Context != null)
                {
                    var info = (res.Context as FenneTec.QuateRix.comResultItemStatus);
                    if (info?.context != null)
                    {
                        var cont = info.context as FenneTec.PRIREBEXParkEntities.ParkTerminal.pctControllerParam;
                        if (cont != null)
                        {
                            ParkingControllerIntactParam param = new ParkingControllerIntactParam();
                            var boxParam = new FenneTec.PRIREBEXParkEntities.ParkBox.pbxBoxParam()
                            {
                                syscfgAll = cont.syscfgAll,
                                syscfgBox = cont.syscfgBox

                            };
                            var box = cvtParkBoxParam.GetParkBoxParam(boxParam);
                            var single = cvtParkingControllerParam.ConvertToParkingControllerParam(cont.syscfgSingle);
                            param.All = box.SyscfgAll;
                            param.Box = box.SyscfgBox;
                            param.Single = single;
                            return param;
                        }
                    }
                    else
                    {
                        var cont = res.Context as FenneTec.PRIREBEXParkEntities.ParkTerminal.pctControllerParam;
                        if (cont != null)
                        {
                            ParkingControllerIntactParam param = new ParkingControllerIntactParam();
                            var boxParam = new FenneTec.PRIREBEXParkEntities.ParkBox.pbxBoxParam()
                            {
                                syscfgAll = cont.syscfgAll,
                                syscfgBox = cont.syscfgBox

                            };
                            var box = cvtParkBoxParam.GetParkBoxParam(boxParam);
                            var single = cvtParkingControllerParam.ConvertToParkingControllerParam(cont.syscfgSingle);
                            param.All = box.SyscfgAll;
                            param.Box = box.SyscfgBox;
                            param.Single = single;
                            return param;
                        }
                    }
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Sends a receipt to print: cash total, transaction ID, cash array and a copy of each
        /// print line's type and text. A null or empty printline sends an empty array. boxPrintInfo
        /// is read before the try block, so a null argument throws to the caller, while later
        /// failures return false.
        /// </summary>
        public bool DownLoadParkPrintInfo(ParkingController pc, BoxPrinterInfo boxPrintInfo)
        {
            int num = 0;
            if (boxPrintInfo.printline != null && boxPrintInfo.printline.Length > 0)
            {
                num = boxPrintInfo.printline.Length;
            }
            try
            {
                var reqPara = new FenneTec.PRIREBEXParkEntities.ParkTerminal.prkPrinterInfo()
                {
                    cashTotal = boxPrintInfo.cashTotal,
                    transactionId = boxPrintInfo.transactionId,
                    cashArray = boxPrintInfo.cashArray,
                    printline = new FenneTec.PRIREBEXParkEntities.ParkTerminal.prkPrinterLineInfo[num],
                };
                if (num > 0)
                {
                    for (int i = 0; i < num; i++)
                    {
                        reqPara.printline[i] = new FenneTec.PRIREBEXParkEntities.ParkTerminal.prkPrinterLineInfo()
                        {
                            type = boxPrintInfo.printline[i].type,
                            info = boxPrintInfo.printline[i].info
                        };
                    }
                }
                // The full payload is logged as JSON before it is sent.
                EnvironmentInfo.Log.WriteDebugLog("下发控制机前打印parkPrintInfo:" + JsonHelper.Encode<FenneTec.PRIREBEXParkEntities.ParkTerminal.prkPrinterInfo>(reqPara));
                var req = cvtProtocol87D.cvtToRequest(reqPara, pc.IP);
                var res = SendToController(req, pc);
                return CvtCresponseToBool(res);
            }
            catch
            {
                return false;
            }
        }
    }
}
