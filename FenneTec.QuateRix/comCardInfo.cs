/*
 * Describes one credential and its holder: holder number, credential and card face numbers, key
 * and account values, type and state enums, face feature data with its version, template data and
 * several flags. It is encoded with JsonHelper and decoded back onto an existing instance, with
 * enableAntiFlag defaulting to 1 when constructed.
 */
using System;
using System.Runtime.Serialization;
using FenneTec.QuateRix;
using NewG3.Framework.Helper;

namespace FenneTec.QuateRix
{
    [Serializable]
    [DataContract]
    public class comCardInfo : EntityBase
    {
        /// <summary>
        /// 持卡人No。
        /// </summary>
        [DataMember]
        public string no { set; get; } 

        /// <summary>
        /// 凭证号
        /// </summary>
        [DataMember]
        public string credentialNo { set; get; } 

        /// <summary>
        /// 卡面号
        /// </summary>
        [DataMember]
        public string cardFaceNo { set; get; } 

        /// <summary>
        /// 卡KEY值
        /// </summary>
        [DataMember]
        public int cardKey { set; get; } 

        /// <summary>
        /// 母账号
        /// </summary>
        [DataMember]
        public int masterAccount { set; get; } 

        /// <summary>
        /// 凭证类型
        /// </summary>
        [DataMember]
        public enmCredentialType credentialType { set; get; } 

        /// <summary>
        /// 凭证状态
        /// </summary>
        [DataMember]
        public enmCredentialState status { set; get; } 

        /// <summary>
        /// 子帐号
        /// </summary>
        [DataMember]
        public int subAccount { set; get; } 

        [DataMember]
        public String faceFeature { set; get; } 


        /// <summary>
        /// 版本信息
        /// </summary>
        [DataMember]
        public ushort faceFeatureVersion { set; get; } 

        /// <summary>
        /// 是否启用反传功能0-未启动1-启动
        /// </summary>
        [DataMember]
        public int enableAntiFlag { set; get; }

        /// <summary>
        /// 模板数据
        /// </summary>
        [DataMember]
        public string templateData { set; get; }

        [DataMember]
        public bool cardRightFirst { set; get; }

        [DataMember]
        public int openFlag { set; get; }

        public comCardInfo()
        {
            // New cards start with the anti flag enabled; code that builds a comCardInfo by hand
            // must clear it explicitly to turn the feature off.
            enableAntiFlag = 1;
        }

        /// <summary>
        /// One call encodes all fourteen members, including the faceFeature and templateData
        /// strings in full.
        /// </summary>
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = JsonHelper.Encode<comCardInfo>(this);
        }

        public override void UnSerialization(ref string inBuffer)
        {
            // No empty-buffer check precedes this call, so every buffer goes to Decode; after it
            // all fourteen members are overwritten, and enableAntiFlag takes the decoded value
            // instead of the constructor's 1.
            comCardInfo tmpData = JsonHelper.Decode<comCardInfo>(inBuffer);
            this.no = tmpData.no;
            this.credentialNo = tmpData.credentialNo;
            this.cardFaceNo = tmpData.cardFaceNo;
            this.cardKey = tmpData.cardKey;
            this.masterAccount = tmpData.masterAccount;
            this.credentialType = tmpData.credentialType;
            this.status = tmpData.status;
            this.subAccount = tmpData.subAccount;
            this.faceFeature = tmpData.faceFeature;
            // The version is copied together with faceFeature so the two always come from the same
            // payload.
            this.faceFeatureVersion = tmpData.faceFeatureVersion;
            this.enableAntiFlag = tmpData.enableAntiFlag;
            this.templateData = tmpData.templateData;
            this.cardRightFirst = tmpData.cardRightFirst;
            this.openFlag = tmpData.openFlag;
        }
    }
}
