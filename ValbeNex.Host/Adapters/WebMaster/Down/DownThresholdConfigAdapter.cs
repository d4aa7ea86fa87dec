/*
 * Applies one threshold setting pushed down from the server. The paramType selects one of seven
 * keys, and the value is written to the Threshold section of the INI file through
 * EnvironmentInfo.iNIOperator and mirrored into its Settingini indexer. A status object is then
 * returned in the reply. UploadThresholdRequestAdapter applies server-supplied thresholds with the
 * same key mapping.
 */
using System;
using Autofac;
using FenneTec.QuateRix;
using NewG3.Framework.Helper;
using ValbeNex.Entities.Common;

namespace ValbeNex.Adapters.WebMaster.Down
{
    public class DownThresholdConfigAdapter:PRIREBEXAdapterBase
    {
        public override QuateRix Process(QuateRix request)
        {
            // When Context is not a comThresholdConfig, this response is returned with neither
            // Result nor Context set.
            CResponse response = new CResponse();
            try
            {
                LogHelper.Debug("接收到网管服务端信息");
                var model = request.Context as comThresholdConfig;
                if (model != null)
                {
                    // The setting is stored before the reply is built, so an exception while
                    // writing leaves Result at 20039 and no status object.
                    UpdateThreshold(model);
                    comResultItemStatus reComResultItemStatus = new comResultItemStatus();
                    // 20299 is used both as the status inside the object and as response.Result.
                    // Here the object travels in Context, not as JSON in ContextNew.
                    reComResultItemStatus.status = 20299;
                    reComResultItemStatus.context = null;
                    response.Context = reComResultItemStatus;
                    response.Result = reComResultItemStatus.status;
                }
            }
            catch (Exception exception)
            {
                response.Result = 20039;
                LogHelper.Error("DownThresholdConfigAdapter.Process\n" + exception.ToString());
            }

            return response;
        }

        private void UpdateThreshold(comThresholdConfig comThresholdConfigModel)
        {
            // Each case writes the value twice: once to the file under section "Threshold" with a
            // key named after the enum member, and once to Settingini under the same key. Code
            // reading either place then sees the new value, so any change to a key must be made in
            // both calls.
            switch (comThresholdConfigModel.paramType)
            {
                case enmThresholdType.CPU_UTILIZATION:
                    EnvironmentInfo.iNIOperator.Update("Threshold", "CPU_UTILIZATION",
                        comThresholdConfigModel.value.ToString());
                    EnvironmentInfo.iNIOperator.Settingini["CPU_UTILIZATION"] =
                        comThresholdConfigModel.value.ToString();
                    break;
                case enmThresholdType.RAM_UTILIZATION:
                    EnvironmentInfo.iNIOperator.Update("Threshold", "RAM_UTILIZATION",
                        comThresholdConfigModel.value.ToString());
                    EnvironmentInfo.iNIOperator.Settingini["RAM_UTILIZATION"] =
                        comThresholdConfigModel.value.ToString();
                    break;
                case enmThresholdType.DISK_WILL_FULL:
                    EnvironmentInfo.iNIOperator.Update("Threshold", "DISK_WILL_FULL",
                        comThresholdConfigModel.value.ToString());
                    EnvironmentInfo.iNIOperator.Settingini["DISK_WILL_FULL"] =
                        comThresholdConfigModel.value.ToString();
                    break;
                case enmThresholdType.DISK_FULL:
                    EnvironmentInfo.iNIOperator.Update("Threshold", "DISK_FULL",
                        comThresholdConfigModel.value.ToString());
                    EnvironmentInfo.iNIOperator.Settingini["DISK_FULL"] =
                        comThresholdConfigModel.value.ToString();
                    break;
                case enmThresholdType.LOG_WILL_FULL:
                    EnvironmentInfo.iNIOperator.Update("Threshold", "LOG_WILL_FULL",
                        comThresholdConfigModel.value.ToString());
                    EnvironmentInfo.iNIOperator.Settingini["LOG_WILL_FULL"] =
                        comThresholdConfigModel.value.ToString();
                    break;
                case enmThresholdType.LOG_FULL:
                    EnvironmentInfo.iNIOperator.Update("Threshold", "LOG_FULL",
                        comThresholdConfigModel.value.ToString());
                    EnvironmentInfo.iNIOperator.Settingini["LOG_FULL"] = comThresholdConfigModel.value.ToString();
                    break;
                case enmThresholdType.LOG_LEVEL:
                    EnvironmentInfo.iNIOperator.Update("Threshold", "LOG_LEVEL",
                        comThresholdConfigModel.value.ToString());
                    EnvironmentInfo.iNIOperator.Settingini["LOG_LEVEL"] =
                        comThresholdConfigModel.value.ToString();
                    break;
                // An unlisted paramType changes nothing, yet Process still answers 20299.
                default:
                    break;
            }
        }
    }
}
