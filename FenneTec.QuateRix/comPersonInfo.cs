/*
 * Two JSON message types built on EntityBase: a full person record, and a reduced one holding only
 * the person's no. Each encodes itself whole through JsonHelper.Encode. Each decodes by letting
 * JsonHelper.Decode build a temporary instance and then copying its properties onto the current
 * object, so a caller holding this reference sees the new values in place. An exact empty buffer
 * is skipped and leaves the object unchanged. Encoding and decoding are independent, and neither
 * needs the other to run first.
 */
using NewG3.Framework.Helper;
using System;
using System.Runtime.Serialization;

namespace FenneTec.QuateRix
{
    /// <summary>
    /// Person record with identity, contact, room and key values. UnSerialization copies each of
    /// the sixteen properties declared here. A property added to this class needs its own copy line
    /// there, or it keeps its old value after decoding.
    /// </summary>
    [DataContract]
    public class comPersonInfo : EntityBase
    {
        /// <summary>
        /// 通讯对象序列化
        /// </summary>
        /// <param name="outBuffer"></param>
        public override void SerializationToBinary(out string outBuffer)
        {
            // The whole object is handed to the encoder, so the output holds whatever members
            // JsonHelper writes for this type.
            outBuffer = JsonHelper.Encode(this);
        }

        /// <summary>
        /// 对象反序列化
        /// </summary>
        /// <param name="inBuffer"></param>
        public override void UnSerialization(ref string inBuffer)
        {
            // Only the exact empty string skips decoding. A null buffer is not equal to "" and so
            // goes on to Decode. When decoding is skipped, every property keeps its current value.
            if (!string.Equals("", inBuffer))
            {
                // A separate instance is decoded first and its values are copied across, which
                // keeps this object's identity for any caller holding it.
                comPersonInfo aobj = JsonHelper.Decode<comPersonInfo>(inBuffer);
                this.no = aobj.no;

                if (this.organizationNo == null && aobj.organizationNo != null)
                {
                    this.organizationNo = new string[aobj.organizationNo.Length];
                }
                this.organizationNo = aobj.organizationNo;
                this.identityNo = aobj.identityNo;
                this.identityType = aobj.identityType;
                this.name = aobj.name;
                this.photoPath = aobj.photoPath;
                this.roomNo = aobj.roomNo;
                this.sex = aobj.sex;
                // serverKey is a string while curKey and lastKey are ints. All three are copied
                // straight across, with no conversion between them.
                this.serverKey = aobj.serverKey;
                this.curKey = aobj.curKey;
                this.lastKey = aobj.lastKey;
                this.address = aobj.address;
                this.mobile = aobj.mobile;
                this.telePhone = aobj.telePhone;
                this.personId = aobj.personId;
                this.liveType = aobj.liveType;
            }
        }


        /// <summary>
        /// 手机
        /// </summary>
        [DataMember]
        public string mobile
        {
            get;
            set;
        }

        /// <summary>
        /// 编号
        /// </summary>
        ///
        [DataMember]
        public string no
        {
            get;
            set;
        }

        /// <summary>
        /// 所属的顶层机构号
        /// </summary>
        [DataMember]
        public string[] organizationNo
        {
            get;
            set;
        }

        /// <summary>
        ///  户主Id
        ///  
        /// </summary>
        [DataMember]
        public int personId
        {
            get;
            set;
        }

        /// <summary>
        /// 个人的照片路径
        /// </summary>
        [DataMember]
        public string photoPath
        {
            get;
            set;
        }

        /// <summary>
        /// 房间号, 即门禁设备
        /// </summary>
        [DataMember]
        public string roomNo
        {
            get;
            set;
        }

        /// <summary>
        /// 性别
        /// </summary>
        [DataMember]
        public int sex
        {
            get;
            set;
        }

        /// <summary>
        /// 地址
        /// </summary>
        [DataMember]
        public string address
        {
            get;
            set;
        }

        /// <summary>
        /// 当前秘钥
        /// </summary>
        [DataMember]
        public int curKey
        {
            get;
            set;
        }

        /// <summary>
        /// 证件号
        /// </summary>
        [DataMember]
        public string identityNo
        {
            get;
            set;
        }

        /// <summary>
        /// 证件类型
        /// </summary>
        [DataMember]
        public enmIdentityType identityType
        {
            get;
            set;
        }

        /// <summary>
        /// 上个秘钥
        /// </summary>
        [DataMember]
        public int lastKey
        {
            get;
            set;
        }

        /// <summary>
        /// 居民类型
        /// </summary>
        [DataMember]
        public enmPersonType liveType
        {
            get;
            set;
        }

        /// <summary>
        /// 姓名
        /// </summary>
        [DataMember]
        public string name
        {
            get;
            set;
        }


        /// <summary>
        /// 待加密秘钥
        /// </summary>
        [DataMember]
        public string serverKey
        {
            get;
            set;
        }


        /// <summary>
        /// 座机
        /// </summary>
        [DataMember]
        public string telePhone
        {
            get;
            set;
        }
    }



    /// <summary>
    /// Reduced message with just the no string, using the same encode and copy-on-decode pattern as
    /// comPersonInfo.
    /// </summary>
    [Serializable]
    [DataContract]
    public class comPersonInfoNo : EntityBase
    {
        /// <summary>
        /// 通讯对象序列化
        /// </summary>
        /// <param name="outBuffer"></param>
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = JsonHelper.Encode(this);
        }

        /// <summary>
        /// 对象反序列化
        /// </summary>
        /// <param name="inBuffer"></param>
        public override void UnSerialization(ref string inBuffer)
        {
            // As above, an exact empty buffer leaves no unchanged.
            if (!string.Equals("", inBuffer))
            {
                comPersonInfoNo aobj = JsonHelper.Decode<comPersonInfoNo>(inBuffer);
                this.no = aobj.no;
            }
        }

        [DataMember]
        public string no
        {
            get;
            set;
        }
    }
}
