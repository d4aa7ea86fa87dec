/*
 * Carries one temperature reading for a device plus two image URL strings, and is nested inside
 * comAuthResult; its two overrides turn it into a string with JsonHelper and fill an existing
 * instance back from one.
 */
using System;
using System.Runtime.Serialization;
using FenneTec.QuateRix;

namespace FenneTec.Common
{
    [Serializable]
    [DataContract]
    public class TemperatureInfo : EntityBase
    {
        #region 属性
        [DataMember]
        public string devId { get; set; }

        [DataMember]
        public double temperature { get; set; }

        [DataMember]
        public string visibleLightImageUrl { get; set; }

        [DataMember]
        public string thermalImageryUrl { get; set; }
        #endregion

        /// <summary>
        /// Despite the name, the result is the string returned by JsonHelper.Encode for this whole
        /// object.
        /// </summary>
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = JsonHelper.Encode<TemperatureInfo>(this);
        }

        public override void UnSerialization(ref string inBuffer)
        {
            // Only the exact empty string is skipped, leaving all four members unchanged; any
            // other buffer, null included, is decoded and its values copied over.
            if (inBuffer != "")
            {
                TemperatureInfo temperatureInfo = JsonHelper.Decode<TemperatureInfo>(inBuffer);
                this.devId = temperatureInfo.devId;
                this.temperature = temperatureInfo.temperature;
                this.visibleLightImageUrl = temperatureInfo.visibleLightImageUrl;
                this.thermalImageryUrl = temperatureInfo.thermalImageryUrl;
            }
        }
    }
}
