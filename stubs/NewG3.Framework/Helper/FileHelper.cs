// 替身：厂家框架 NewG3.Framework 的 FileHelper（原库不可得）：读出文本文件的全部内容。
using System.IO;

namespace NewG3.Framework.Helper
{
    public static class FileHelper
    {
        public static string GetFileStrem(string path)
        {
            return File.ReadAllText(path);
        }
    }
}
