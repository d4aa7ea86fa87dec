/*
 * Carries credential counts for a device: comCredentialAmount holds a device id, a list of
 * comCredentialAmountItem counts per credential type and a list of comReaderAmountItem entries,
 * each giving one reader's own per-type counts. comFileProcessInfo wraps one comCredentialAmount
 * together with a transaction id and two device identifiers, and comPlateInfo is an unrelated
 * plate colour and number pair. Every class encodes itself with the fully qualified NewG3
 * JsonHelper and decodes a non-empty string into a temporary whose members are copied onto this
 * instance. Only comCredentialAmount turns missing arrays into empty ones.
 */
using System;
using System.Runtime.Serialization;
using FenneTec.Common;

namespace FenneTec.QuateRix
{
    /// <summary>
    /// 凭证数量。
    /// </summary>
    [Serializable]
    [DataContract]
    public class comCredentialAmount : EntityBase
    {
        /// <summary>
        /// The constructor sets nothing, so countList and readerAmount start as null until assigned
        /// or until a decode replaces them.
        /// </summary>
        public comCredentialAmount()
        {
        }

        /// <summary>
        /// 设备Id。
        /// </summary>
        [DataMember]
        public UInt32 deviceId { get; set; }

        /// <summary>
        /// 设备级数量统计列表。
        /// </summary>
        [DataMember]
        public comCredentialAmountItem[] countList { get; set; }

        /// <summary>
        /// 反控器级数量统计列表。
        /// </summary>
        [DataMember]
        public comReaderAmountItem[] readerAmount { get; set; }

        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode<comCredentialAmount>(this);
        }


        public override void UnSerialization(ref string inBuffer)
        {
            // An empty buffer skips everything, so arrays that were null before stay null.
            if (inBuffer != "")
            {
                comCredentialAmount tmpData = NewG3.Framework.Helper.JsonHelper.Decode<comCredentialAmount>(inBuffer);

                this.deviceId = tmpData.deviceId;
                // A payload without countList gives a zero-length array, so after a non-empty
                // decode callers can loop over it (zero iterations) without a null check.
                if (tmpData.countList == null)
                {
                    this.countList = new comCredentialAmountItem[0];
                }
                else
                {
                    this.countList = tmpData.countList;
                }
                // readerAmount is normalized the same way; a payload listing two readers keeps
                // that two-element array by reference.
                if (tmpData.readerAmount == null)
                {
                    this.readerAmount = new comReaderAmountItem[0];
                }
                else this.readerAmount = tmpData.readerAmount;
            }

        }
    }

	
	/// <summary>
	/// 文件处理。
	/// </summary>
	[Serializable]
    [DataContract]
	public class comFileProcessInfo : EntityBase
	{
        public comFileProcessInfo()
	    {
	    }

		/// <summary>
		/// 交易标识号。
		/// </summary>
        [DataMember]
		public String transactionId{get;set;}

		/// <summary>
		/// 设备Id。
		/// </summary>
        [DataMember]
		public UInt32 deviceId { get; set; }

        /// <summary>
        /// devId is a string kept beside the numeric deviceId; both are copied independently and
        /// nothing here keeps them consistent.
        /// </summary>
        [DataMember]
        public String devId { get; set; }

		/// <summary>
		/// 下载数量（设备级）。
		/// </summary>
        [DataMember]
        public comCredentialAmount credentialAmount { get; set; }

        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode<comFileProcessInfo>(this);
        }


        public override void UnSerialization(ref string inBuffer)
        {
            if (inBuffer != "")
            {
                comFileProcessInfo tmpData = NewG3.Framework.Helper.JsonHelper.Decode<comFileProcessInfo>(inBuffer);
                this.transactionId = tmpData.transactionId;
                this.deviceId = tmpData.deviceId;
                this.devId = tmpData.devId;
                // The nested comCredentialAmount comes from this outer decode, not from its own
                // UnSerialization, so its countList and readerAmount are not normalized here and
                // may be null.
                this.credentialAmount = tmpData.credentialAmount;
            }
        }
    }

    /// <summary>
    ///车牌信息。
    /// </summary>
    [Serializable]
    [DataContract]
    public class comPlateInfo : EntityBase
    {
        #region 属性

        /// <summary>
        /// 车牌颜色。
        /// </summary>
        [DataMember]
        public enmPlateColor plateColor { set; get; }

        /// <summary>
        /// 车牌号码。
        /// </summary>
        [DataMember]
        public string plateNo { set; get; }

        #endregion

        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode<comPlateInfo>(this);
        }


        public override void UnSerialization(ref string inBuffer)
        {
            // An empty buffer leaves plate colour and number unchanged; otherwise both come from
            // one decoded object.
            if (inBuffer != "")
            {
                comPlateInfo tmpData = NewG3.Framework.Helper.JsonHelper.Decode<comPlateInfo>(inBuffer);

                this.plateColor = tmpData.plateColor;
                this.plateNo = tmpData.plateNo;
            }
        }
    }

	
	/// <summary>
	/// 反控器级凭证数量统计列表。
	/// </summary>
	[Serializable]
    [DataContract]
	public class comReaderAmountItem : EntityBase
	{
	    public comReaderAmountItem()
	    {
	    }

		#region 属性

		/// <summary>
		/// 反控器Id。
		/// </summary>
        [DataMember]
		public UInt32 readerId { set; get; }

		/// <summary>
		/// 反控器级凭证数量列表。
		/// </summary>
        [DataMember]
		public comCredentialAmountItem[] countList { set; get; }

		#endregion

        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode<comReaderAmountItem>(this);
        }


        public override void UnSerialization(ref string inBuffer)
        {
            if (inBuffer != "")
            {
                comReaderAmountItem tmpData = NewG3.Framework.Helper.JsonHelper.Decode<comReaderAmountItem>(inBuffer);

                this.readerId = tmpData.readerId;
                // Unlike comCredentialAmount, a missing countList here stays null after decoding.
                this.countList = tmpData.countList;
            }
        }
    }

	
	/// <summary>
	/// 凭证数量统计列表。
	/// </summary>
    [Serializable]
    [DataContract]
	public class comCredentialAmountItem : EntityBase
	{
	    public comCredentialAmountItem()
	    {
	    }

		#region 属性

		/// <summary>
		/// 凭证类型。
		/// </summary>
        [DataMember]
		public enmCredentialType credentialType { set; get; }

		/// <summary>
		/// 凭证数量。
		/// </summary>
        [DataMember]
		public UInt32 count { set; get; }

		#endregion

        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode<comCredentialAmountItem>(this);
        }


        public override void UnSerialization(ref string inBuffer)
        {
            if (inBuffer != "")
            {
                comCredentialAmountItem tmpData = NewG3.Framework.Helper.JsonHelper.Decode<comCredentialAmountItem>(inBuffer);

                // credentialType and count are replaced together, so each item always pairs a type
                // with its own count from one payload.
                this.credentialType = tmpData.credentialType;
                this.count = tmpData.count;
            }
        }
    }
}
