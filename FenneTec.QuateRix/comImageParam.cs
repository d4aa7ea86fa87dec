/*
 * Carries the image tuning values for one monitoring channel, namely brightness, contrast, mirror
 * mode, saturation and sharpness, together with five nested configuration objects, and converts
 * the set to and from a string via JsonHelper. UnSerialization decodes into a temporary
 * comImageParam and copies each of its eleven properties across. Nested objects are therefore
 * replaced by the decoded ones rather than merged into the existing ones.
 */
using System.Runtime.Serialization;

namespace FenneTec.QuateRix 
{
    /// <summary>
    /// 视频参数信息
    /// </summary>
    [System.Serializable]
    [System.Runtime.Serialization.DataContract]
    public class comImageParam:FenneTec.QuateRix.EntityBase
    {
        /// <summary>
        /// 监控点ID
        /// </summary>
        [DataMember]
        public int channelId { get; set; }

        /// <summary>
        /// 亮度
        /// </summary>
        [DataMember]
        public int brightness { get; set; }

        /// <summary>
        /// 对比度
        /// </summary>
        [DataMember]
        public int contrast { get; set; }

        /// <summary>
        /// 镜像设置0-normal,1-hor_mirror水平,2-Vertical垂直,3-Hor_Ver水平垂直
        /// </summary>
        [DataMember]
        public int mirror { get; set; }

        /// <summary>
        /// 饱和度
        /// </summary>
        [DataMember]
        public int saturate { get; set; }

        /// <summary>
        /// 降噪配置信息
        /// </summary>
        [DataMember]
        public comDenoiseConfig denoiseConfig { get; set; }

        /// <summary>
        /// 曝光配置信息
        /// </summary>
        [DataMember]
        public comEXPConfig expConfig { get; set; }

        /// <summary>
        /// 畸变校正配置信息
        /// </summary>
        [DataMember]
        public comLDCConfig ldcConfig { get; set; }

        /// <summary>
        /// 自动白平衡配置信息
        /// </summary>
        [DataMember]
        public comWBConfig wbConfig { get; set; }

        /// <summary>
        /// 宽动态配置信息
        /// </summary>
        [DataMember]
        public comWDRConfig wdrConfig { get; set; }

        /// <summary>
        /// ISP处理
        /// </summary>
        [DataMember]
        public int sharpness { get; set; }
        public override void SerializationToBinary(out string outBuffer)
        {
            // Hands the whole instance to JsonHelper.Encode; the text it returns goes out through
            // outBuffer.
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }
        public override void UnSerialization(ref string inBuffer)
        {
            // With an empty buffer nothing is touched; a null buffer passes this test and goes on
            // to Decode.
            if (inBuffer != "")
            {
                comImageParam o = NewG3.Framework.Helper.JsonHelper.Decode<comImageParam>(inBuffer);
                this.channelId = o.channelId;
                this.brightness = o.brightness;
                this.contrast = o.contrast;
                this.mirror = o.mirror;
                this.saturate = o.saturate;
                // The five nested configurations are assigned, not merged: each current nested
                // object is replaced by the decoded one, so settings held only in the old object
                // are lost.
                this.denoiseConfig = o.denoiseConfig;
                this.expConfig = o.expConfig;
                this.ldcConfig = o.ldcConfig;
                this.wbConfig = o.wbConfig;
                this.wdrConfig = o.wdrConfig;
                // sharpness, like the other ints, takes the decoded value even when that value is
                // zero, so a zero in the decoded copy resets it.
                this.sharpness = o.sharpness;
            }
        }
    }
}
