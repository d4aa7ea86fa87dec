/*
 * Describes a project with name, number, address, company, contact, contract number, district,
 * logo and phone, all as strings, and moves it as JSON through JsonHelper. Decoding builds a
 * temporary instance and copies all nine properties onto this object, so callers holding the
 * reference see the new values. An exact empty buffer leaves the values as they were.
 */
using NewG3.Framework.Helper;
using System.Runtime.Serialization;
using System;

namespace FenneTec.QuateRix
{
    [Serializable]
    [DataContract]
    public class comProjectInfo : EntityBase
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
            // Only the exact empty string is skipped; a null buffer reaches Decode.
            if (!string.Equals("", inBuffer))
            {
                // The nine copy lines below must list every property of the class, since any
                // property left out would keep its old value after decoding.
                comProjectInfo aobj = JsonHelper.Decode<comProjectInfo>(inBuffer);
                this.name = aobj.name;
                this.no = aobj.no;
                this.address = aobj.address;
                this.companyName = aobj.companyName;
                this.contact = aobj.contact;
                this.contractNo = aobj.contractNo;
                this.district = aobj.district;
                this.logo = aobj.logo;
                this.phone = aobj.phone;
            }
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
        /// 公司名
        /// </summary>
        [DataMember]
        public string companyName
        {
            get;
            set;
        }

        /// <summary>
        /// 联系人
        /// </summary>
        [DataMember]
        public string contact
        {
            get;
            set;
        }

        /// <summary>
        /// 合同号
        /// </summary>
        [DataMember]
        public string contractNo
        {
            get;
            set;
        }
        /// <summary>
        /// 区域
        /// </summary>
        [DataMember]
        public string district
        {
            get;
            set;
        }

        /// <summary>
        /// 图片
        /// </summary>
        [DataMember]
        public string logo
        {
            // Held as a plain string; this class does not interpret or check its contents.
            get;
            set;
        }

        /// <summary>
        /// 名称
        /// </summary>
        [DataMember]
        public string name
        {
            get;
            set;
        }

        /// <summary>
        /// 编号
        /// </summary>
        [DataMember]
        public string no
        {
            get;
            set;
        }

        /// <summary>
        /// 电话
        /// </summary>
        [DataMember]
        public string phone
        {
            get;
            set;
        }
    }
}
