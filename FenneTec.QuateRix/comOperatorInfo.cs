/*
 * Holds an operator account (name, staff number, password, sex, mobile and role IDs) and converts
 * it to and from a string through JsonHelper. UnSerialization copies the six properties of a
 * temporarily decoded instance onto this one.
 */
using System;
using System.Runtime.Serialization;

namespace FenneTec.QuateRix
{
    /// <summary>
    /// 操作员信息对象
    /// </summary>
    [Serializable]
    [DataContract]
    public class comOperatorInfo : EntityBase
    {
        /// <summary>
        /// Parameterless constructor that sets nothing, so every property starts at its default
        /// until it is assigned or decoded.
        /// </summary>
        public comOperatorInfo()
        {
        }

        /// <summary>
        /// 联系方式
        /// </summary>
        [DataMember]
        public string mobile { get; set; }

        /// <summary>
        /// 操作员姓名
        /// </summary>
        [DataMember]
        public string name { get; set; }

        /// <summary>
        /// 操作员工号
        /// </summary>
        [DataMember]
        public string no { get; set; }

        /// <summary>
        /// 登录密码
        /// </summary>
        [DataMember]
        public string password { get; set; }

        /// <summary>
        /// 角色ID
        /// </summary>
        [DataMember]
        public int[] roleId { get; set; }

        /// <summary>
        /// 性别
        /// </summary>
        [DataMember]
        public int sex { get; set; }

        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }

        public override void UnSerialization(ref string inBuffer)
        {
            // An empty buffer leaves the account unchanged; a null buffer is not caught here and
            // goes on to Decode.
            if (inBuffer != "")
            {
                comOperatorInfo o = NewG3.Framework.Helper.JsonHelper.Decode<comOperatorInfo>(inBuffer);
                this.name = o.name;
                this.no = o.no;
                this.password = o.password;
                this.sex = o.sex;
                // After this block and the assignment below, roleId refers to the decoded object's
                // array, so a null roleId in the decoded object makes this one null as well.
                if (this.roleId == null && o.roleId != null)
                {
                    this.roleId = new int[o.roleId.Length];
                }
                this.roleId = o.roleId;
                this.mobile = o.mobile;
            }
        }
    }
}
