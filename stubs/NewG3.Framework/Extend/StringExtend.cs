// 替身：厂家框架 NewG3.Framework 的字符串扩展（原库不可得）。
using System.Security.Cryptography;
using System.Text;

namespace NewG3.Framework.Extend
{
    public static class StringExtend
    {
        /// <summary> UTF-8 文本的 MD5，32 位小写十六进制 </summary>
        public static string MD5Lower(this string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? ""))) sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }
    }
}
