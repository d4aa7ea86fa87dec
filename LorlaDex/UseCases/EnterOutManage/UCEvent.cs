/*
 * Turns vehicle entry and exit records into event records: each event is saved locally, uploaded
 * through the sync proxy, and then shown to the operator as an info message. Entry and exit
 * records carry a park event type, which NeedSendEvent maps to an event type; unmapped types are
 * dropped. Other overloads take the event type and content directly. Exit records are also checked
 * against the passage rules' amount threshold. Every path ends in Save, which resolves the
 * notifier on first use.
 */
using System;
using System.Linq;
using System.Text;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.Utility;

namespace LorlaDex.UseCases.EnterOutManage
{
    public class UCEvent
    {
        /// <summary>
        /// Injected collaborators; the notifier is not set by the constructor and is resolved from
        /// the dependency container the first time Save runs.
        /// </summary>
        IEventManager m_Manager;
        IPassageRules m_passageRules;
        INotifyMsg m_Notify;
        IDeviceInfoManager m_Device;
        public UCEvent(IEventManager manager, IPassageRules passageRules, IDeviceInfoManager device)
        {
            m_Manager = manager;
            m_passageRules = passageRules;
            m_Device = device;
        }

        /// <summary>
        /// Returns only the local save result: the upload and the notification run whether or not
        /// the save succeeded.
        /// </summary>
        public bool Save(EventInfo Info)
        {
            bool isSave = m_Manager.Save(Info);
            EnvironmentInfo.Dependency.ResolveType<ISyncProxy>().UploadEvent(Info);

            StringBuilder strMsg = new StringBuilder();
            strMsg.Append("上送事件:");
            strMsg.Append(Info.EventContent);
            // A zero device ID skips the lookup, and an ID with no matching device adds no device
            // name to the message.
            if (Info.DeviceID != 0)
            {
                var device = m_Device.GetAll().Find(x => x.ID == Info.DeviceID);
                if (device != null)
                {
                    strMsg.Append( string.Format(" 设备:{0}" , device.Name));
                }
            }
            if (string.IsNullOrEmpty(Info.CredentialNo) == false)
            {
                strMsg.Append(string.Format(" 凭证号:{0}", Info.CredentialNo));
            }
            // Resolved lazily and kept in the field, so later calls reuse it; if the container
            // yields null, the message is skipped and the lookup is retried on the next call.
            if (m_Notify == null)
            {
                m_Notify = EnvironmentInfo.Dependency.ResolveType<INotifyMsg>();
            }
            if (m_Notify != null)
            {
                m_Notify.ShowMsg(EnumMsgType.Info, strMsg.ToString());
            }

            return isSave;
        }

        /// <summary>
        /// The threshold check below runs even when the park event type maps to nothing, so an exit
        /// can raise an amount warning alone.
        /// </summary>
        public void SendEnterOutEvent(OutInfo outInfo)
        {
            EnumEventType eventType;
            string content;
            if (NeedSendEvent(outInfo.EventType, out eventType, out content))
            {
                Save(GetOutEventInfo(outInfo, eventType, content));
            }

            //发送超额预警事件
            SendAlarmEvent(outInfo);
        }

        /// <summary>
        /// Bypasses both the park event type mapping and the amount check, and saves exactly the
        /// given type and content.
        /// </summary>
        public void SendEnterOutEvent(OutInfo outInfo, EnumEventType eventType, string content)
        {
            Save(GetOutEventInfo(outInfo, eventType, content));
        }

        /// <summary>
        /// Builds a warning-level event from an exit record, attaching the bill as its data; the
        /// controller and operator are dereferenced without null checks.
        /// </summary>
        EventInfo GetOutEventInfo(OutInfo outInfo, EnumEventType eventType, string content)
        {
            EventInfo eventInfo = new EventInfo()
            {
                EventID = outInfo.ID.ToString(),
                DeviceID = outInfo.ParkingController.ID,
                DeviceName = outInfo.ParkingController.Name,
                DeviceType = outInfo.ParkingController.enumDeviceType,
                EventTime = outInfo.OutTime,
                EventLevel = EnumEventLevel.Warning,
                SourceDeviceID = outInfo.ParkingController.ID,
                CredentialType = outInfo.CredentialType,
                CredentialNo = outInfo.CredentialNO,
                OperatorName = outInfo.Operator.OperatorName,
                OperatorNo = outInfo.Operator.OperatorNO,
                PicFilePath = outInfo.OutPicture,
                EventType = eventType,
                EventContent = content,
                Remark = content,
                Data = outInfo.Bill
            };

            // For cancelled charging, the content is rewritten with the operator, time, box name,
            // credential, receivable and discount (both formatted to two decimals), while Remark
            // keeps the original content.
            if (eventType == EnumEventType.CancelCharginAbnormal)//取消收费预警
            {
                eventInfo.EventContent = string.Format("操作员【{0}】于【{1}】在盒子【{2}】上对待收费的车辆【{3}】执行了取消收费操作，该车的本次应收金额【{4}】，本次优惠金额【{5}】，请注意！",
                    outInfo.Operator.OperatorName,
                    outInfo.OutTime,
                    EnvironmentInfo.BoxName,
                    outInfo.CredentialNO,
                    outInfo.Bill.AccountReceivable.ToString("0.00"),
                    outInfo.Bill.Benefit.ToString("0.00"));
            }

            return eventInfo;
        }

        /// <summary>
        /// Raises an extra warning event when the bill's receivable, scaled by 100, exceeds the
        /// configured value; missing rules or a threshold of zero or less disable the check.
        /// </summary>
        void SendAlarmEvent(OutInfo outInfo)
        {
            //超额预警
            var passageRulesInfo = m_passageRules.GetPassageRules();
            if (passageRulesInfo != null)
            {
                // Example: a receivable of 12.50 becomes 1250, which passes against a threshold of
                // 1000 but not against 1250, because the comparison is strict.
                if (outInfo.Bill.AccountReceivable * 100 > passageRulesInfo.TempCarStayViolatedMoney
                     && passageRulesInfo.TempCarStayViolatedMoney > 0)
                {
                    Save(GetOutEventInfo(outInfo, EnumEventType.TheOverrunPreWarn, "超额预警"));
                    EnvironmentInfo.Log.WriteWarnLog(string.Format("车牌:{0} 盒子上传超额预警事件给中心", outInfo.CredentialNO));
                }
            }
        }
      
        /// <summary>
        /// When a repeated entry record is supplied and the entry's type maps to an event, the
        /// event is recast as a repeated manual entry that names both entry times.
        /// </summary>
        public void SendEnterOutEvent(EnterInfo enterInfo, EnterInfo repeatRecord = null)
        {
            EnumEventType eventType;
            string content;
            if (NeedSendEvent(enterInfo.EventType, out eventType, out content))
            {
                EventInfo eventInfo = GetEnterEventInfo(enterInfo, eventType, content);

                if (repeatRecord != null)
                {
                    eventInfo.EventType = EnumEventType.RepeatInManual;
                    eventInfo.EventContent = string.Format("操作员【{0}】于【{1}】在盒子【{2}】上“人工放行”车辆【{3}】入场，与此车在【{4}】入场的记录重复，请注意！", 
                        enterInfo.Operator.OperatorName, 
                        enterInfo.EnterTime, 
                        EnvironmentInfo.BoxName,
                        enterInfo.Credential.No,
                        repeatRecord.EnterTime);

                    // Both entry pictures are kept, joined with a semicolon, and the earlier
                    // record becomes the event's data in place of the new entry.
                    eventInfo.PicFilePath = enterInfo.EnterPicturePath + ";" + repeatRecord.EnterPicturePath;
                    eventInfo.Data = repeatRecord;
                }

                Save(eventInfo);
            }
        }

        /// <summary>
        /// Saves the given type and content directly, without the mapping or any repeat handling.
        /// </summary>
        public void SendEnterOutEvent(EnterInfo enterInfo, EnumEventType eventType, string content)
        {
            Save(GetEnterEventInfo(enterInfo, eventType, content));
        }

        /// <summary>
        /// Same shape as the exit event, but credential fields come from the entry's Credential and
        /// no data object is attached.
        /// </summary>
        EventInfo GetEnterEventInfo(EnterInfo enterInfo, EnumEventType eventType, string content)
        {
            EventInfo eventInfo = new EventInfo()
            {
                EventID = enterInfo.ID.ToString(),
                DeviceID = enterInfo.ParkingController.ID,
                DeviceName = enterInfo.ParkingController.Name,
                DeviceType = enterInfo.ParkingController.enumDeviceType,
                EventTime = enterInfo.EnterTime,
                EventLevel = EnumEventLevel.Warning,
                SourceDeviceID = enterInfo.ParkingController.ID,
                CredentialType = enterInfo.Credential.Type,
                CredentialNo = enterInfo.Credential.No,
                OperatorName = enterInfo.Operator.OperatorName,
                OperatorNo = enterInfo.Operator.OperatorNO,
                PicFilePath = enterInfo.EnterPicturePath,
                EventType = eventType,
                EventContent = content,
                Remark = content
            };
            return eventInfo;
        }
        
        /// <summary>
        /// Looks up the display text and writes a log line for every call, including types that map
        /// to nothing; eight park event types map to seven event types.
        /// </summary>
        bool NeedSendEvent(EnumParkEventType prkEventType, out EnumEventType eventType, out string content)
        {
            content = m_Manager.GetEnumText(prkEventType);
            EnvironmentInfo.Log.WriteWarnLog(string.Format("盒子上传{0}事件给中心", content));
            switch (prkEventType)
            {
                // Both of these park event types map to the same timeout warning.
                case EnumParkEventType.AllowLeaveCaseOne:
                case EnumParkEventType.PreWarinEventOne:
                    {
                        eventType = EnumEventType.CarTimeOutPreWarn;
                        return true;
                    }
                case EnumParkEventType.NotPayOrValidationPassFailure:
                    {
                        eventType = EnumEventType.LeaveCaseOneUnlockOut;
                        return true;
                    }                
                case EnumParkEventType.OneSequenceOne:
                    {
                        eventType = EnumEventType.ReverseEnter;
                        return true;
                    }
                case EnumParkEventType.OneSequenceTwo:
                    {
                        eventType = EnumEventType.ReverseLeave;
                        return true;
                    }    
                case EnumParkEventType.PreWarnEnterEventOne:
                    {
                        eventType = EnumEventType.EnterPortPreWarn;
                        return true;
                    }
                case EnumParkEventType.EnterOutManaulOpen:
                    {
                        eventType = EnumEventType.ManualPermit;
                        return true;
                    }
                case EnumParkEventType.SucceedCancleCharging:
                    {
                        eventType = EnumEventType.CancelCharginAbnormal;
                        return true;
                    }
            }

            // Any other park event type sets the default type and returns false, so callers send
            // nothing for it.
            eventType = EnumEventType.默认;
            return false;
        }
    }
}
