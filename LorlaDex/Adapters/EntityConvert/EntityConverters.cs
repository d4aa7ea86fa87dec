/*
 * Maps between the application's entities and the device protocol types. Most parameter types go
 * through cvtParamGroup. Its ToGroup serializes an entity with camel-cased names and copies each
 * top-level JSON property into the group's Values under its name. Its FromGroup reverses this by
 * rebuilding a JSON object from Values and deserializing it. The remaining converters copy fields
 * by hand, and CvtCredential builds a complete credential download request.
 */
using FenneTec.PRIREBEXHead;
using FenneTec.PRIREBEXParkEntities;
using FenneTec.QuateRix;
using LorlaDex.Entities.CredentialManage;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.Maintainance;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using ParkBox = FenneTec.PRIREBEXParkEntities.ParkBox;
using ParkTerminal = FenneTec.PRIREBEXParkEntities.ParkTerminal;

namespace LorlaDex.Adapters.EntityConvert
{
    /// <summary>
    /// 盒子实体与设备协议参数组（按字段名的 JSON）互转：字段名用首字母小写，读回时不分大小写
    /// </summary>
    public static class cvtParamGroup
    {
        /// <summary>
        /// Only ToGroup uses this serializer, so the keys written to groups are camel-cased. For
        /// example, ConfigFilePath becomes configFilePath and SealID becomes sealID.
        /// </summary>
        private static readonly JsonSerializer m_serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver()
        });

        public static T ToGroup<T>(object entity) where T : prkParamGroup, new()
        {
            T group = new T();
            // Only top-level properties become keys. A nested object stays whole, as a JSON value
            // under its own key.
            foreach (JProperty p in JObject.FromObject(entity, m_serializer).Properties())
            {
                group.Values[p.Name] = p.Value;
            }
            return group;
        }

        public static T FromGroup<T>(prkParamGroup group)
        {
            // A null group gives default(T). Otherwise Json.NET matches keys to properties while
            // ignoring case, and any property with no matching key keeps its default value.
            return group == null ? default(T) : new JObject(group.Values.Select(v => new JProperty(v.Key, v.Value))).ToObject<T>();
        }

        public static string ToJson(prkParamGroup group)
        {
            // A null group becomes an empty string, not null.
            return group == null ? "" : JsonConvert.SerializeObject(group.Values);
        }
    }

    public static class cvtParkingController
    {
        /// <summary>
        /// device must not be null. Only the ID, name and MAC are copied.
        /// </summary>
        public static comDeviceIdInfo ConvertTocomDeviceIdInfo(DeviceInfo device)
        {
            return new comDeviceIdInfo { deviceId = device.ID, deviceName = device.Name, mac = device.Mac };
        }
    }

    public static class cvtHttpServerParam
    {
        public static comHttpParam ConvertTocomHttpParam(HTTPServerInfo info)
        {
            return new comHttpParam
            {
                adFileDir = info.ADFileDir,
                logDir = info.LogDir,
                password = info.Password,
                photoDir = info.PhotoDir,
                updateDir = info.UpdateDir,
                userName = info.UserName
            };
        }

        /// <summary>
        /// In this direction a null param gives null, whereas ConvertTocomHttpParam reads info
        /// without checking it.
        /// </summary>
        public static HTTPServerInfo ConvertToHTTPServerInfo(comHttpParam param)
        {
            return param == null ? null : new HTTPServerInfo
            {
                ADFileDir = param.adFileDir,
                LogDir = param.logDir,
                Password = param.password,
                PhotoDir = param.photoDir,
                UpdateDir = param.updateDir,
                UserName = param.userName
            };
        }
    }

    public static class cvtCustomerVersion
    {
        public static CustomerVersion ConvertToCustomerVersion(comCustomerVersion version)
        {
            // version must not be null. The method recurses into the nested versions. A missing
            // compile time becomes DateTime.MinValue, and missing version or sub-program lists
            // stay null rather than becoming empty lists.
            return new CustomerVersion
            {
                CompileTime = version.compileTime == null ? DateTime.MinValue : Convert.ToDateTime(version.compileTime.time),
                Customer = version.customer,
                DeviceID = version.deviceId,
                HardwareVersion = version.hardwareVersion,
                Model = version.model,
                OrderID = version.orderId,
                Version = version.version,
                DeviceVersion = version.versions?.Select(ConvertToCustomerVersion).ToList(),
                ProgramVersions = version.subProgramVersion?.Select(p => new ProgramVersion
                {
                    CompileTime = p.compileTime == null ? DateTime.MinValue : Convert.ToDateTime(p.compileTime.time),
                    ProgramName = p.programName,
                    Version = p.version
                }).ToList()
            };
        }
    }

    public static class cvtNeedUpdateNotify
    {
        public static NeedUpdateNotify ConvertToNeedUpdateNotify(comNeedUpdateNotify notify)
        {
            return notify == null ? null : new NeedUpdateNotify { DeviceID = notify.deviceId, FilePath = notify.filePath };
        }
    }

    public static class cvtPassageRuleInfo
    {
        /// <summary>
        /// Because of the name-based mapping, renaming a PassageRulesInfo property changes the key
        /// that is sent and the key that is read back.
        /// </summary>
        public static ParkTerminal.prkPassRegulation ConvertToprkPassRegulation(PassageRulesInfo info)
        {
            return cvtParamGroup.ToGroup<ParkTerminal.prkPassRegulation>(info);
        }

        public static PassageRulesInfo ConvertToPassageRulesInfo(ParkTerminal.prkPassRegulation regulation)
        {
            return cvtParamGroup.FromGroup<PassageRulesInfo>(regulation);
        }
    }

    public static class cvtChargingStandardInfo
    {
        public static ParkTerminal.prkChargeStandardParam ConvertToprkChargeStandardParam(ChargingStandardInfo info)
        {
            return cvtParamGroup.ToGroup<ParkTerminal.prkChargeStandardParam>(info);
        }

        public static ChargingStandardInfo ConvertToChargingStandardInfo(ParkTerminal.prkChargeStandardParam param)
        {
            return cvtParamGroup.FromGroup<ChargingStandardInfo>(param);
        }
    }

    public static class cvtChargeStandardSealTypeParam
    {
        public static ChargeStandardSealTypeParam ConvertToChargeStandardSealTypeParam(ParkTerminal.prkChargeStandardSealTypeParam param)
        {
            return cvtParamGroup.FromGroup<ChargeStandardSealTypeParam>(param);
        }

        public static List<ParkBox.prkChargeStandardSealTypeParam> ConvertToListprkChargeStandardSealTypeParam(List<ChargeStandardSealTypeParam> list)
        {
            // A null list makes Select throw. Each item becomes its own group.
            return list.Select(cvtParamGroup.ToGroup<ParkBox.prkChargeStandardSealTypeParam>).ToList();
        }
    }

    /// <summary> 盒子参数：全局与盒子两组参数的 JSON </summary>
    public class ParkBoxParam
    {
        /// <summary>
        /// This is the JSON of the syscfgAll group, or an empty string when that group was null.
        /// </summary>
        public string SyscfgAll { get; set; }

        public string SyscfgBox { get; set; }
    }

    public static class cvtParkBoxParam
    {
        /// <summary>
        /// The two groups are converted separately, so one null group empties only its own half.
        /// param itself must not be null.
        /// </summary>
        public static ParkBoxParam GetParkBoxParam(ParkBox.pbxBoxParam param)
        {
            return new ParkBoxParam { SyscfgAll = cvtParamGroup.ToJson(param.syscfgAll), SyscfgBox = cvtParamGroup.ToJson(param.syscfgBox) };
        }
    }

    public static class cvtParkingControllerParam
    {
        public static string ConvertToParkingControllerParam(prkParamGroup single)
        {
            return cvtParamGroup.ToJson(single);
        }
    }

    public static class cvtQueryDiscount
    {
        public static ParkBox.prkQueryDiscountRequest ConvertToprkQueryDiscountRequest(QueryDiscount query)
        {
            // A QueryDiscount goes out under the keys discountNo, text, credentialNo and
            // enterRecordId.
            return cvtParamGroup.ToGroup<ParkBox.prkQueryDiscountRequest>(query);
        }
    }

    public static class cvtDiscountRecord
    {
        public static Discount ConvertToDiscountRecord(ParkBox.prkDiscountRecord record)
        {
            return cvtParamGroup.FromGroup<Discount>(record);
        }
    }

    public static class CvtEnterRecord
    {
        /// <summary>
        /// Any field the record's group lacks keeps its EnterInfo default.
        /// </summary>
        public static EnterInfo ConvertToEnterInfo(ParkBox.prkParkInRecord record)
        {
            return cvtParamGroup.FromGroup<EnterInfo>(record);
        }
    }

    public static class CvtCredential
    {
        /// <summary> 凭证下载（851）：凭证号、类型、有效期、权限；状态与 850 的读法一致：1 正常，deleteFlag 为 1 时 4 已退卡（注销） </summary>
        public const ushort CredentialDownLoadCmd = 0x851;

        /// <summary>
        /// Returns null when the owner is missing or has no virtual slot. Only the first slot's
        /// start and end dates are sent, formatted as yyyy-MM-dd HH:mm:ss.
        /// </summary>
        public static CRequest ConvertToProtocol(CredentialInfo info, int deleteFlag, int needPcDeal, bool hasPermission)
        {
            VirtualSlotInfo slot = info.Owner?.VirtualSlot?.FirstOrDefault();
            if (slot == null)
            {
                return null;
            }
            // If deleteFlag is 1, status is 4 and hasPermission is false. If it is 0, status is 1
            // and hasPermission is passed through as given. Any other value, such as 2, gives
            // status 1 with hasPermission false.
            return new CRequest(PRIREBEXCommonHead.Head(CredentialDownLoadCmd), null, 0)
            {
                Context = new comParkCardInfo
                {
                    credentialNo = info.No,
                    credentialType = (enmCredentialType)info.Type,
                    ownerId = info.Owner.No,
                    needPcDeal = needPcDeal,
                    hasPermission = hasPermission && deleteFlag == 0,
                    startTime = new comUtcTime(slot.StartDate.ToString("yyyy-MM-dd HH:mm:ss")),
                    endTime = new comUtcTime(slot.EndDate.ToString("yyyy-MM-dd HH:mm:ss")),
                    status = (enmCredentialState)(deleteFlag == 1 ? 4 : 1)
                }
            };
        }
    }
}
