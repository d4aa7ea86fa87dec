/*
 * Links a role id to an int array of right ids and carries both as JSON through JsonHelper.
 * Decoding parses into a temporary instance and takes its roleId and rightIds. An exact empty
 * buffer leaves both unchanged.
 */
using NewG3.Framework.Helper;
using System.Runtime.Serialization;

namespace FenneTec.QuateRix
{
    [DataContract]
    public class comRoleRightInfo : EntityBase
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
                comRoleRightInfo aobj = JsonHelper.Decode<comRoleRightInfo>(inBuffer);
                // roleId is copied first; the array follows whatever the role's value is.
                this.roleId = aobj.roleId;

                if (this.rightIds == null && aobj.rightIds != null)
                {
                    this.rightIds = new int[aobj.rightIds.Length];
                }
                this.rightIds = aobj.rightIds;
            }
        }

        /// <summary>
        /// 权限列表
        /// </summary>
        [DataMember]
        public int[] rightIds
        {
            // This class neither sorts nor de-duplicates the ids.
            get;
            set;
        }

        /// <summary>
        /// 角色编号
        /// </summary>
        [DataMember]
        public int roleId
        {
            get;
            set;
        }
    }
}
