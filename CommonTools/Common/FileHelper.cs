using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace CommonTools.Common
{
    public static class FileHelper
    {
        /// <summary>
        /// 给安装目录加上 Everyone 读取和执行（子目录和文件继承），不给写入，免得任何用户都能替换程序和配置
        /// </summary>
        public static void AddSecurityControll2File(string path)
        {
            try
            {
                var dir = new DirectoryInfo(path);
                var security = dir.GetAccessControl();
                security.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                    FileSystemRights.ReadAndExecute, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None, AccessControlType.Allow));
                dir.SetAccessControl(security);
            }
            catch (Exception ex)
            {
                LogHelper.Info(string.Format("设置目录权限失败：{0}，{1}", path, ex.Message));
            }
        }
    }
}
