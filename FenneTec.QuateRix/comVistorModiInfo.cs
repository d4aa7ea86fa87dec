/*
 * Carries a subset of visitor data: company, credential status and type, identity number and type,
 * phone, visitor card number, id, name and state. It round-trips through JsonHelper, decoding into
 * a temporary and copying all ten properties onto this instance. Its properties share names and
 * types with those in comVistorAppointmentInfo, but neither class converts to the other.
 */
using NewG3.Framework.Helper;
using System.Runtime.Serialization;

namespace FenneTec.QuateRix
{
    /// <summary> 修改黑白名单信息
    /// </summary>
    public class comVistorModiInfo : EntityBase
    {
        /// <summary>
        /// 所在单位
        /// </summary>
        [DataMember]
        public string company { get; set; }
        /// <summary>
        /// 凭证状态
        /// </summary>
        [DataMember]
        public enmCredentialState credentialStatus { get; set; }
        /// <summary>
        /// 证件类型
        /// </summary>
        [DataMember]
        public enmCredentialType credentialType { get; set; }
        /// <summary>
        /// 证件号
        /// </summary>
        [DataMember]
        public string identityNo { get; set; }
        /// <summary>
        /// 证件类型
        /// </summary>
        [DataMember]
        public enmIdentityType identityType { get; set; }
        /// <summary>
        /// 手机
        /// </summary>
        [DataMember]
        public string telephone { get; set; }
        /// <summary>
        /// 访客卡号
        /// </summary>
        [DataMember]
        public string visitorCredentialNo { get; set; }
        /// <summary>
        /// 访客编号
        /// </summary>
        [DataMember]
        public string visitorId { get; set; }

        /// <summary>
        /// visitorName is stored as decoded; nothing here trims or validates it.
        /// </summary>
        [DataMember]
        public string visitorName { get; set; }
        /// <summary>
        /// 访客状态
        /// </summary>
        [DataMember]
        public int visitorState { get; set; }

        /// <summary>
        /// 设置静态对象序列化与反序列化
        /// </summary>
        /// <param name=" outBuffer "></param>
        public override void SerializationToBinary(out string outBuffer)
        {
            // All ten properties are encoded together, with no property left out.
            outBuffer = JsonHelper.Encode(this);
        }

        /// <summary>
        /// 反序列化静态对应
        /// </summary>
        /// <param name=" inBuffer "></param>
        public override void UnSerialization(ref string inBuffer)
        {
            // Only the empty string skips decoding. Otherwise every property is replaced by the
            // decoded temporary's value, whatever that value is.
            if (inBuffer != "")
            {
                // Decode runs against this class's own type, so the result has exactly these ten
                // properties to copy.
                comVistorModiInfo tmp = JsonHelper.Decode<comVistorModiInfo>(inBuffer);
                this.company = tmp.company;
                this.credentialType = tmp.credentialType;
                this.identityNo = tmp.identityNo;
                this.identityType = tmp.identityType;
                this.telephone = tmp.telephone;
                this.visitorCredentialNo = tmp.visitorCredentialNo;
                this.visitorId = tmp.visitorId;
                this.visitorName = tmp.visitorName;
                // credentialStatus and visitorState are copied last; the order does not matter,
                // since each assignment stands alone.
                this.credentialStatus = tmp.credentialStatus;
                this.visitorState = tmp.visitorState;
            }
        }
    }
}
