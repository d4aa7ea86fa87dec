// 替身：厂家框架 NewG3.Framework 的 DESEncrypt（原库不可得，其密钥未知）：
// DES（CBC，PKCS7）解密 Base64 密文，密钥与向量都是 ASCII 的 "NewG3.Fw"（替身自定，README 说明如何生成密文）。
using System;
using System.Security.Cryptography;
using System.Text;

namespace NewG3.Framework.Helper
{
    public static class DESEncrypt
    {
        private static readonly byte[] m_key = Encoding.ASCII.GetBytes("NewG3.Fw");

        public static string Decrypt(string text)
        {
            byte[] data = Convert.FromBase64String(text);
            using (DESCryptoServiceProvider des = new DESCryptoServiceProvider { Key = m_key, IV = m_key })
            using (ICryptoTransform decryptor = des.CreateDecryptor())
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
