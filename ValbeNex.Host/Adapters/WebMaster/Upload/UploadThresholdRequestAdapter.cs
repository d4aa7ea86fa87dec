/*
 * Sends a threshold request with a 7D5 head, and in ClientCallBack applies the thresholds returned
 * in the reply. Each comThresholdConfig entry whose serverType equals
 * ConstantHelper.EquipmentType0701 is written to the INI Threshold section and to Settingini,
 * using the same key mapping as DownThresholdConfigAdapter. ConvertDataToServer only wraps
 * args.Value; all state changes happen in the callback.
 */
using System;
using System.Collections.Generic;
using FenneTec.QuateRix;
using NewG3.Framework.Helper;
using ValbeNex.Entities.Common;
using ValbeNex.Entities.Core;
using ValbeNex.Entities.PRIREBEXModel;
using ValbeNex.Entities.Model;

namespace ValbeNex.Adapters.WebMaster.Upload
{
    public class UploadThresholdRequestAdapter : BaseWork
    {
        public override RequestArgs ConvertDataToServer(RequestArgs args)
        {
            PRIREBEX_HEAD_Para head = FenneTec.PRIREBEXHead.PRIREBEXCommonHead.Head7D5();
            CRequest request = new CRequest(head, args.IP, 8026);
            request.Context = args.Value;
            args.Value = request;
            return args;
        }

        public override ResponseArgs ClientCallBack(CResponse response)
        {
            try
            {
                ResponseArgs re = new ResponseArgs();
                // When the reply Context is not a comResultItemStatus, an empty ResponseArgs is
                // returned and nothing is changed.
                var comResultItemStatus = response.Context as comResultItemStatus;
                if (comResultItemStatus != null)
                {
                    // If context is not a List<EntityBase>, list is null and the foreach throws;
                    // the catch logs it and null is returned. Entries applied before a failure
                    // stay applied.
                    var list = comResultItemStatus.context as List<EntityBase>;
                    foreach (var item in list)
                    {
                        // This is a direct cast, so an entry of another EntityBase type throws
                        // InvalidCastException and the remaining entries are not processed.
                        var comThresholdConfigModel = (comThresholdConfig)item;
                        // Entries with any other serverType are skipped silently.
                        if (comThresholdConfigModel.serverType == ConstantHelper.EquipmentType0701)
                        {
                            UpdateThreshold(comThresholdConfigModel);
                        }
                    }
                }
                // Success returns an empty ResponseArgs; null comes back only after a caught
                // exception.
                return re;
            }
            catch (Exception exception)
            {
                LogHelper.Error("UploadThresholdRequestAdapter.ClientCallBack\n" + exception.ToString());
            }
            return null;
        }

        private void UpdateThreshold(comThresholdConfig comThresholdConfigModel)
        {
            // Maps paramType to the INI key of the same name, writing the file first and then
            // Settingini; an unlisted paramType changes nothing. Entries are applied in list
            // order, so a later entry with the same paramType overwrites an earlier one.
            switch (comThresholdConfigModel.paramType)
            {
                case enmThresholdType.CPU_UTILIZATION:
                    EnvironmentInfo.iNIOperator.Update("Threshold", "CPU_UTILIZATION", comThresholdConfigModel.value.ToString());
                    EnvironmentInfo.iNIOperator.Settingini["CPU_UTILIZATION"] = comThresholdConfigModel.value.ToString();
                    break;

                case enmThresholdType.RAM_UTILIZATION:
                    EnvironmentInfo.iNIOperator.Update("Threshold", "RAM_UTILIZATION", comThresholdConfigModel.value.ToString());
                    EnvironmentInfo.iNIOperator.Settingini["RAM_UTILIZATION"] = comThresholdConfigModel.value.ToString();
                    break;

                case enmThresholdType.DISK_WILL_FULL:
                    EnvironmentInfo.iNIOperator.Update("Threshold", "DISK_WILL_FULL", comThresholdConfigModel.value.ToString());
                    EnvironmentInfo.iNIOperator.Settingini["DISK_WILL_FULL"] = comThresholdConfigModel.value.ToString();
                    break;

                case enmThresholdType.DISK_FULL:
                    EnvironmentInfo.iNIOperator.Update("Threshold", "DISK_FULL", comThresholdConfigModel.value.ToString());
                    EnvironmentInfo.iNIOperator.Settingini["DISK_FULL"] = comThresholdConfigModel.value.ToString();
                    break;

                case enmThresholdType.LOG_WILL_FULL:
                    EnvironmentInfo.iNIOperator.Update("Threshold", "LOG_WILL_FULL", comThresholdConfigModel.value.ToString());
                    EnvironmentInfo.iNIOperator.Settingini["LOG_WILL_FULL"] = comThresholdConfigModel.value.ToString();
                    break;

                case enmThresholdType.LOG_FULL:
                    EnvironmentInfo.iNIOperator.Update("Threshold", "LOG_FULL", comThresholdConfigModel.value.ToString());
                    EnvironmentInfo.iNIOperator.Settingini["LOG_FULL"] = comThresholdConfigModel.value.ToString();
                    break;

                case enmThresholdType.LOG_LEVEL:
                    EnvironmentInfo.iNIOperator.Update("Threshold", "LOG_LEVEL", comThresholdConfigModel.value.ToString());
                    EnvironmentInfo.iNIOperator.Settingini["LOG_LEVEL"] = comThresholdConfigModel.value.ToString();
                    break;

                default:
                    break;
            }
        }
    }
}
