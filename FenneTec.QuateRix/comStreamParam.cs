/*
 * Describes one video stream's encoding setup. It covers the channel, current connection,
 * encoding, frame rate, resolution, GOP interval, bitrate, stream control, pull address and port,
 * and stream type. It also lists the supported connections, encodings and resolutions.
 * SerializationToBinary encodes it through JsonHelper. UnSerialization decodes a string into a
 * temporary and copies each property onto this instance. comVideoParam holds two instances of this
 * type, one for the main stream and one for the sub stream. supportConnection is a bit set, so a
 * mode is tested with a bitwise AND rather than equality: with 3 (1|2), 3 & 2 is nonzero, so mode
 * 2 is supported.
 */
using NewG3.Framework.Helper;
using System.Runtime.Serialization;

namespace FenneTec.QuateRix
{
    /// <summary>
    /// 码流参数
    /// </summary>
    [DataContract]
    [System.Serializable]
    public class comStreamParam : EntityBase
    {
        /// <summary>
        /// The whole stream description, both arrays included, is encoded into one string handed
        /// back through outBuffer.
        /// </summary>
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = JsonHelper.Encode(this);
        }

        /// <summary>
        /// Refills this instance in place, so code already holding a reference to it sees the new
        /// values.
        /// </summary>
        public override void UnSerialization(ref string inBuffer)
        {
            // Only the exact empty string skips decoding; anything else, null included, goes to
            // Decode.
            if (inBuffer != "")
            {
                FenneTec.QuateRix.comStreamParam tmp = JsonHelper.Decode< FenneTec.QuateRix.comStreamParam>(inBuffer);
                // The scalar settings are copied straight from the decoded temporary, with no
                // range checks on frame rate, bitrate or port.
                this.channelId = tmp.channelId;
                this.currentConnection = tmp.currentConnection;
                this.currentEncodeType = tmp.currentEncodeType;
                this.currentFrame = tmp.currentFrame;
                this.currentResolution = tmp.currentResolution;
                this.gopInterval = tmp.gopInterval;
                this.streamBps = tmp.streamBps;
                this.streamControl = tmp.streamControl;
                this.streamIp = tmp.streamIp;
                this.streamPort = tmp.streamPort;
                this.streamType = tmp.streamType;
                this.supportConnection = tmp.supportConnection;
                if (this.supportEncodeType == null && tmp.supportEncodeType != null)
                {
                    this.supportEncodeType = new enmEncodeType[tmp.supportEncodeType.Length];
                }
                // After this line the field refers to the decoded array itself, or is null when
                // the decoded object has none.
                this.supportEncodeType = tmp.supportEncodeType;
                if (this.supportResolution == null && tmp.supportResolution != null)
                {
                    this.supportResolution = new enmResolution[tmp.supportResolution.Length];
                }
                // The same holds for the resolution list: the field ends up as the decoded array
                // or null.
                this.supportResolution = tmp.supportResolution;
                this.videoQuality = tmp.videoQuality;
            }
        }
        #region 属性

        /// <summary>
        /// 通道号
        /// </summary>
        [DataMember]
        public int channelId { get; set; }

        /// <summary>
        /// 当前支持的连接方式
        /// </summary>
        [DataMember]
        public int currentConnection { get; set; }
        /// <summary>
        /// 当前编码方式
        /// <seealso cref="enmEncodeType">支持的编码方式定义</seealso>
        /// </summary>
        [DataMember]
        public enmEncodeType currentEncodeType { get; set; }

        /// <summary>
        /// 当前帧率
        /// </summary>
        [DataMember]
        public int currentFrame { get; set; }

        /// <summary>
        /// 当前分辨率
        /// <seealso cref="enmResolution">支持的分辨率定义</seealso>
        /// </summary>
        [DataMember]
        public enmResolution currentResolution { get; set; }

        /// <summary>
        /// GOP时间间隔
        /// </summary>
        [DataMember]
        public float gopInterval { get; set; }

        /// <summary>
        /// 当前压缩比
        /// </summary>
        [DataMember]
        public int streamBps { get; set; }

        /// <summary>
        /// 流控方式: 0-定码流  1-变码流
        /// </summary>
        [DataMember]
        public int streamControl { get; set; }

        /// <summary>
        /// 取流路径 IP地址 当连接方式为 主动时
        /// </summary>
        [DataMember]
        public string streamIp { get; set; }

        /// <summary>
        /// 取流口 端口号 当连接方式为 主动时
        /// </summary>
        [DataMember]
        public ushort streamPort { get; set; }

        /// <summary>
        /// 视频类型：0-主码流，1-子码流
        /// </summary>
        [DataMember]
        public int streamType { get; set; }

        /// <summary>
        /// 支持的连接方式 多种方式按 或运算(|) 例如：1｜2 为同时支持主动和被动
        /// </summary>
        [DataMember]
        public int supportConnection { get; set; }
        /// <summary>
        /// 支持的编码方式 
        /// <seealso cref="enmEncodeType">支持的编码方式定义</seealso>
        /// </summary>
        [DataMember]
        public enmEncodeType[] supportEncodeType { get; set; }

        /// <summary>
        /// 支持的分辨率 
        /// <seealso cref="enmResolution">支持的分辨率定义</seealso>
        /// </summary>
        [DataMember]
        public enmResolution[] supportResolution { get; set; }

		/// <summary>
		/// videoQuality is stored as given, and this class enforces no range on it.
		/// </summary>
		[DataMember]
		public int videoQuality { get; set; }

        #endregion
    }
}
