/*
 * Two role messages carried as JSON through JsonHelper: comRoleInfo with id and name, and
 * comRoleInfoId with the id alone. Each decodes into a temporary instance and copies its
 * properties onto the current object. Both leave their values unchanged when the buffer is exactly
 * empty.
 */
using NewG3.Framework.Helper;
using System.Runtime.Serialization;
using System;

namespace FenneTec.QuateRix
{
    /// <summary>
    /// Full role entry; decoding copies both roleId and roleName.
    /// </summary>
    [Serializable]
    [DataContract]
    public class comRoleInfo : EntityBase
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
            if (!string.Equals("", inBuffer))
            {
                comRoleInfo aobj = JsonHelper.Decode<comRoleInfo>(inBuffer);
                this.roleId = aobj.roleId;
                this.roleName = aobj.roleName;
            }
        }

        /// <summary>
        /// 编号
        /// </summary>
        [DataMember]
        public int roleId
        {
            // Plain int with no range check; zero or negative values pass through unchanged.
            get;
            set;
        }

        /// <summary>
        /// 名称
        /// </summary>
        [DataMember]
        public string roleName
        {
            get;
            set;
        }
    }


    /// <summary>
    /// Id-only variant. Its decode copies roleId and nothing else, so it cannot carry a name.
    /// </summary>
    [Serializable]
    [DataContract]
    public class comRoleInfoId : EntityBase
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
            if (!string.Equals("", inBuffer))
            {
                comRoleInfoId aobj = JsonHelper.Decode<comRoleInfoId>(inBuffer);
                this.roleId = aobj.roleId;
            }
        }

        /// <summary>
        /// 编号
        /// </summary>
        [DataMember]
        public int roleId
        {
            // Same int id as comRoleInfo.roleId, copied as received.
            get;
            set;
        }
    }
}
