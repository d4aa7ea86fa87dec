/*
 * Describes one parking credential: number, type, validity window, vehicle info, authorization
 * flags, state, user type, balance, key indexes and a permission flag. SerializationToBinary and
 * UnSerialization convert it to and from a string through JsonHelper; UnSerialization copies all
 * fifteen properties from a temporary decoded instance onto this one. Unlike most of these types,
 * the class carries neither Serializable nor DataContract, only DataMember on its properties.
 */
namespace FenneTec.QuateRix 
{
    /// <summary>
    /// 卡片凭证对象
    /// </summary>
    public class comParkCardInfo : FenneTec.QuateRix.EntityBase
    {
        /// <summary>
        /// 账户余额
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public float balance { get; set; }

        /// <summary>
        /// 卡片授权类型0表示多次授权 1表示单次授权       *
        /// enum_cardLogiType
        /// {
        /// Cmn_Multiple = 0,//多次授权
        /// Cmn_Single = 1,	//单次授权
        /// } CardLogiType;
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int cardLogiType { get; set; }

        /// <summary>
        /// 卡片授权类型0表示多次授权 1表示单次授权       *
        /// enum_cardLogiType
        /// {
        /// Cmn_Multiple = 0,//多次授权
        /// Cmn_Single = 1,	//单次授权
        /// } CardLogiType;
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int cardLogiTypeBig { get; set; }

        /// <summary>
        /// 车证章信息
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public FenneTec.QuateRix.comCarInfo carInfo { get; set; }

        /// <summary>
        /// 凭证号码
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string credentialNo { get; set; }

        /// <summary>
        /// 凭证类型
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public FenneTec.QuateRix.enmCredentialType credentialType { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public FenneTec.QuateRix.comUtcTime endTime { get; set; }
        /// <summary>
        /// 是否有权限操作该用户
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public bool hasPermission { get; set; }

        /// <summary>
        /// 最新密钥index_1byte
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string lastestKey { get; set; }

        /// <summary>
        /// 需卡片授权0表示不需要授权 1表示要授权
        /// 	enum_creditialAuthorize
        /// 	{
        /// 		Auth_NotNeed = 0,	//不需要授权
        /// 		Auth_need = 1,		//需要授权
        /// 	} creditialAuthorize;
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int needPcDeal { get; set; }

        /// <summary>
        /// 旧密钥index_1byte
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string oldKey { get; set; }

        /// <summary>
        /// 持卡人
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string ownerId { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public comUtcTime startTime { get; set; }

        /// <summary>
        /// 凭证状态
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public FenneTec.QuateRix.enmCredentialState status { get; set; }

        /// <summary>
        /// 当前平台返回用户类型
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public FenneTec.QuateRix.enmSheetType userType { get; set; }
        public override void SerializationToBinary(out string outBuffer)
        {
            // The entire credential, keys and balance included, goes to JsonHelper.Encode, and its
            // text comes back through outBuffer.
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }
        public override void UnSerialization(ref string inBuffer)
        {
            // An empty buffer leaves every property as it was; null is not equal to "" and still
            // reaches Decode.
            if (inBuffer != "")
            {
                comParkCardInfo o = NewG3.Framework.Helper.JsonHelper.Decode<comParkCardInfo>(inBuffer);
                // Every property is overwritten from the decoded copy, including value types such
                // as balance and hasPermission, so a false or zero in the decoded object clears
                // the current value rather than being skipped.
                this.credentialNo = o.credentialNo;
                this.credentialType = o.credentialType;
                this.startTime = o.startTime;
                this.endTime = o.endTime;
                this.carInfo = o.carInfo;
                // cardLogiTypeBig and cardLogiType are copied as separate ints; nothing here keeps
                // them consistent with each other or limits them to their documented values.
                this.cardLogiTypeBig = o.cardLogiTypeBig;
                this.cardLogiType = o.cardLogiType;
                this.needPcDeal = o.needPcDeal;
                this.status = o.status;
                this.userType = o.userType;
                // balance is a float taken directly from the decoded copy, with no rounding or
                // range check.
                this.balance = o.balance;
                this.ownerId = o.ownerId;
                // oldKey and lastestKey are strings copied as they are, without any check or
                // conversion.
                this.oldKey = o.oldKey;
                this.lastestKey = o.lastestKey;
                this.hasPermission = o.hasPermission;
            }
        }
    }
}
