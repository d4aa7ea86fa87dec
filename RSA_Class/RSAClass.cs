/*
 * Wraps a native RSA library for key generation and hex-encoded encryption and decryption.
 * RSA_GenerateKey gets hex exponent and modulus strings from native code and packs each exponent
 * with the modulus into a Base64 key with a two-byte length header. RSA_EncryptCalc and
 * RSA_DecryptCalc unpack such a key with ResolveKey, turn both parts back into hex strings and
 * pass them to the native calls along with fixed 1024-byte output buffers. On failure, encryption
 * returns null and decryption returns its input.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Linq;

namespace RSA_Class
{
    /// <summary>
    /// Has no fields, so an instance only gives access to the helper and interface methods. The
    /// native entry points are static and can be called directly.
    /// </summary>
    public class RSAClass
    {


        #region rsa

        /// <summary>
        /// Each import uses the Cdecl convention and marshals the native result as a bool. In the
        /// wrappers below, the key arguments are uppercase hex strings and the output lengths are
        /// passed by ref.
        /// </summary>
        [DllImport("rsaalgorithm.dll", EntryPoint = "generate_key", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool generate_key(int keysize, IntPtr cPublicExponent, IntPtr cPrivateExponent, IntPtr cModule);
        /// <summary>
        /// RSA_EncryptCalc passes the decoded public exponent as the cPrivateExponent argument, and
        /// RSA_DecryptCalc passes the private exponent as cPublicExponent.
        /// </summary>
        [DllImport("rsaalgorithm.dll", EntryPoint = "rsa_encrypt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool rsa_encrypt(byte[] cdata, int len, byte[] cEncodeData, ref int Encodelenth, string cPrivateExponent, string cModule);
        [DllImport("rsaalgorithm.dll", EntryPoint = "rsa_decrypt", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool rsa_decrypt(byte[] cdata, int Encodelenth, byte[] cDecodeData, ref int Decodelenth, string cPublicExponent, string cModule);
        /// <summary>
        /// rsa_sign and rsa_verify are declared here but not called by any method in this class.
        /// </summary>
        [DllImport("rsaalgorithm.dll", EntryPoint = "rsa_sign", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool rsa_sign(byte[] cdata, int unsign_len, byte[] cSigndata, ref int sign_len, string cPrivateExponent,
            string cModule);
        [DllImport("rsaalgorithm.dll", EntryPoint = "rsa_verify", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool rsa_verify(byte[] cdata, int unsign_len, byte[] cSigndata, int sign_len, string cPublicExponent,
            string cModule);
        #endregion

        #region base
        /// <summary>
        /// 16进制字符串转byte[]数组
        /// </summary>
        /// <param name="strHex">16进制字符串，如ABCD</param>
        /// <returns>字节数组</returns>
        public byte[] HexStringToBytes(string strHex)
        {
            // An odd-length input drops its last character, so "ABC" gives one byte, 0xAB. A pair
            // that is not hex makes Convert.ToByte throw a FormatException.
            int byteLen = strHex.Length / 2;
            byte[] bytes = new byte[byteLen];
            for (int i = 0; i < byteLen; i++)
            {
                string strTemp = strHex.Substring(i * 2, 2);
                bytes[i] = Convert.ToByte(strTemp, 16);
            }
            return bytes;
        }
        /// <summary>
        /// byte[]数组转字符串
        /// </summary>
        /// <param name="bytes">字节数组</param>
        /// <returns>字符串</returns>
        public string BytesToHexString(byte[] bytes)
        {
            string stringResult = string.Empty;

            if (bytes != null)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    // Each byte becomes two uppercase hex digits, so {0x0A, 0xFF} gives "0AFF". A
                    // null array gives an empty string.
                    stringResult += bytes[i].ToString("X2");
                }
            }
            return stringResult;
        }
        /// <summary>
        /// 生成RSA密匙合并
        /// </summary>
        /// <param name="b1">公匙PublicExponent|私匙PrivateExponent</param>
        /// <param name="b2">组匙Modulus</param>
        private string RSAComponentKey(byte[] b1, byte[] b2)
        {
            List<byte> lstKey = new List<byte>();
            // The header stores the exponent length big-endian in two bytes, so a 3-byte exponent
            // gives 0x00,0x03. Lengths of 65536 or more do not fit and wrap.
            lstKey.Add((byte)(b1.Length / 256));
            lstKey.Add((byte)(b1.Length % 256));
            lstKey.AddRange(b1);
            // The modulus has no length header of its own and takes up every byte after the
            // exponent, which ResolveKey relies on.
            lstKey.AddRange(b2);
            byte[] key = lstKey.ToArray();
            return Convert.ToBase64String(key);
        }
        /// <summary>
        /// 生成RSA密匙参数
        /// </summary>
        /// <param name="b1">公匙PublicExponent|私匙PrivateExponent</param>
        /// <returns>返回结果</returns>
        private string RSAKeyParameter(byte[] b1)
        {
            List<byte> lstKey = new List<byte>();
            // Uses the same two-byte length header as RSAComponentKey, but without a modulus after
            // it.
            lstKey.Add((byte)(b1.Length / 256));
            lstKey.Add((byte)(b1.Length % 256));
            lstKey.AddRange(b1);
            byte[] key = lstKey.ToArray();
            return Convert.ToBase64String(key);
        }
        /// <summary>
        /// 解码RSA密匙
        /// </summary>
        /// <param name="key"></param>
        private void ResolveKey(string key, out byte[] b1, out byte[] b2)
        {
            byte[] keyBytes = Convert.FromBase64String(key);
            // Reads the big-endian length back, so header bytes 0x00,0x03 give len 3 and b1 takes
            // bytes 2 to 4. A length larger than the data makes the b2 size negative, and the
            // array allocation then throws.
            int len = keyBytes[0] * 256 + keyBytes[1];
            b1 = new byte[len];
            b2 = new byte[keyBytes.Length - len - 2];
            int j = 2;
            int ix1 = 0;
            int ix2 = 0;
            for (; j < keyBytes.Length; j++)
            {
                // Bytes before offset len + 2 go to b1 and all later bytes go to b2.
                if (j < len + 2)
                {
                    b1[ix1++] = keyBytes[j];
                    continue;
                }
                b2[ix2++] = keyBytes[j];
            }
        }
        #endregion

        #region RSA_Interface

        /// <summary>
        /// RSA加密
        /// </summary>
        /// <param name="EncryptString">待加密字符串</param>
        /// <param name="key">加密公钥</param>
        /// <returns>返回加密密文，如果失败返回null</returns>
        public string RSA_EncryptCalc(string EncryptString, string key)
        {
            string EncryptedHexString = string.Empty;
            try
            {
                byte[] publicBytes;
                byte[] ModulusBytes;
                ResolveKey(key, out publicBytes, out ModulusBytes);
                string publicKey = BytesToHexString(publicBytes);
                string Modulus = BytesToHexString(ModulusBytes);  
                // Encoding.Default turns the text into bytes, so the result depends on the
                // platform's default encoding. Decryption must use the same encoding.
                byte[] cdata = Encoding.Default.GetBytes(EncryptString);
                // The native call writes into this fixed 1024-byte buffer and reports the real
                // length through EncodeLength. The resize then trims the unused tail.
                byte[] cEncodeData = new byte[1024] ;//重点
                int EncodeLength = 0;                       //重点
                if (!rsa_encrypt(cdata, cdata.Length, cEncodeData, ref EncodeLength, publicKey, Modulus))
                    return null;
                Array.Resize(ref cEncodeData, EncodeLength);
                return BytesToHexString(cEncodeData);
            }
            catch
            {
                // Any exception, such as bad Base64 or a malformed key header, also yields null.
                EncryptedHexString = null;
            }
            return EncryptedHexString;
        }

        /// <summary>
        /// RSA解密
        /// </summary>
        /// <param name="DecryptHexString">待解密16进制密文</param>
        /// <param name="key">解密私钥</param>
        /// <returns>返回明文字符，如果失败返回原文</returns>
        public string RSA_DecryptCalc(string DecryptHexString, string key)
        {
            string DecryptedString = string.Empty;
            try
            {
                byte[] privateBytes;
                byte[] ModulusBytes;
                ResolveKey(key, out privateBytes, out ModulusBytes);
                string privateKey = BytesToHexString(privateBytes);
                string Modulus =BytesToHexString(ModulusBytes);
                byte[] cdata = this.HexStringToBytes(DecryptHexString);
                byte[] cDecodeData = new byte[1024];  //重点
                int DecodeLength = 0;
                // A false native result returns the ciphertext unchanged instead of null, which
                // matches the catch path below.
                if (!rsa_decrypt(cdata, cdata.Length, cDecodeData,ref DecodeLength, privateKey, Modulus))
                    return DecryptHexString;
                Array.Resize(ref cDecodeData, DecodeLength);
                return Encoding.Default.GetString(cDecodeData);
            }
            catch
            {
                DecryptedString = DecryptHexString;
            }
            return DecryptedString;
        }

        /// <summary>
        /// 产生密匙对
        /// </summary>
        /// <param name="publicKey">输出加密公钥</param>
        /// <param name="privateKey">输出解密私钥</param>
        public void RSA_GenerateKey(ref string publicKey, ref string privateKey)
        {
            IntPtr _cPublicExponent;
            IntPtr _cPrivateExponent;
            IntPtr _cModule;
            // Each unmanaged buffer holds 1024 bytes for the ANSI hex string the native code
            // writes. All three are copied into managed strings before they are freed.
            _cPublicExponent = Marshal.AllocHGlobal(1024);
            _cPrivateExponent = Marshal.AllocHGlobal(1024);
            _cModule = Marshal.AllocHGlobal(1024);
            // Requests a key size of 1024 and does not check the bool result before reading the
            // buffers.
            generate_key(1024,
            _cPublicExponent,
            _cPrivateExponent,
            _cModule);
            //密钥
            string cPublicExponent = Marshal.PtrToStringAnsi(_cPublicExponent);
            string cPrivateExponent = Marshal.PtrToStringAnsi(_cPrivateExponent);
            string cModule = Marshal.PtrToStringAnsi(_cModule);
            Marshal.FreeHGlobal(_cPublicExponent);
            Marshal.FreeHGlobal(_cPrivateExponent);
            Marshal.FreeHGlobal(_cModule);
            // Both keys share the same modulus bytes. Only the exponent before it differs, and
            // ResolveKey splits them apart again.
            publicKey = RSAComponentKey(HexStringToBytes(cPublicExponent), HexStringToBytes(cModule));
            privateKey = RSAComponentKey(HexStringToBytes(cPrivateExponent), HexStringToBytes(cModule));
        }
        #endregion
    }
}
