using System;
using System.IO;
using NewG3.Framework.Helper;

namespace BraroLix.Tools.Updater.Utils
{
    public static class FileEx
    {
        /// <summary>
        /// 复制单个文件（覆盖），源文件不存在时不复制
        /// </summary>
        public static bool Copy(string source, string target)
        {
            try
            {
                if (!File.Exists(source))
                    return false;
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(target)));
                File.Copy(source, target, true);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Exception(string.Format("复制文件失败：{0} -> {1}", source, target), ex);
                return false;
            }
        }
    }
}
