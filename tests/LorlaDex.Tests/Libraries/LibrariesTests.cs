/*
 * Checks RSAClass encryption round trips, its static signing entry points, and the layout of
 * ExtStringHelper order ids. The encryption test uses the Base64 keys from RSA_GenerateKey as they
 * are. The signature test first splits those keys into hex exponent and modulus with HexParts,
 * because rsa_sign and rsa_verify take that form. The order-id test brackets the call between two
 * clock readings and then parses each fixed-width field of the id.
 */
using BraroLix.Framework.Helper;
using RSA_Class;
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Xunit;

namespace LorlaDex.Tests.Libraries
{
    public class LibrariesTests
    {
        // RSAClass 的密钥：base64(指数长度 2 字节 + 指数 + 模数)，拆成签名入口要的 16 进制指数与模数
        static string[] HexParts(RSAClass rsa, string key)
        {
            // The first two bytes form a big-endian length n. For example, 00 03 gives n = 3, so
            // bytes 2 to 4 are the exponent and everything after them is the modulus.
            byte[] b = Convert.FromBase64String(key);
            int n = b[0] * 256 + b[1];
            return new[] { rsa.BytesToHexString(b.Skip(2).Take(n).ToArray()), rsa.BytesToHexString(b.Skip(2 + n).ToArray()) };
        }

        [Fact]
        public void EncryptThenDecrypt_GivesTheText()
        {
            var rsa = new RSAClass();
            string pub = null, pri = null;
            rsa.RSA_GenerateKey(ref pub, ref pri);
            string text = "京A12345 出场 15.00元";

            string cipher = rsa.RSA_EncryptCalc(text, pub);

            Assert.Equal(256, cipher.Length);       // 1024 位密钥的一个分组，16 进制
            Assert.Equal(text, rsa.RSA_DecryptCalc(cipher, pri));
            Assert.Equal("XYZ", rsa.RSA_DecryptCalc("XYZ", pri));   // 不是 16 进制：返回原文
            Assert.Null(rsa.RSA_EncryptCalc(text, "XYZ"));          // 密钥不是 Base64：不返回明文
        }

        [Fact]
        public void Signature_Verifies_AndFailsAfterOneByteChanges()
        {
            var rsa = new RSAClass();
            string pub = null, pri = null;
            rsa.RSA_GenerateKey(ref pub, ref pri);
            string[] d = HexParts(rsa, pri), e = HexParts(rsa, pub);
            // sign is a 1024-byte buffer. rsa_sign reports how many bytes it used through len, and
            // rsa_verify is given that length.
            byte[] data = Encoding.UTF8.GetBytes("京A12345 出场 15.00元"), sign = new byte[1024];
            int len = 0;

            Assert.True(RSAClass.rsa_sign(data, data.Length, sign, ref len, d[0], d[1]));
            Assert.True(RSAClass.rsa_verify(data, data.Length, sign, len, e[0], e[1]));
            // Flips the low bit of 'A', the byte after the three UTF-8 bytes of the first
            // character, so the signature must no longer verify.
            data[3] ^= 1;
            Assert.False(RSAClass.rsa_verify(data, data.Length, sign, len, e[0], e[1]));
        }

        [Fact]
        public void OrderId_Has32Chars_WithPrefixTimeCodeAndType()
        {
            // Set one millisecond earlier because the id keeps only milliseconds, so a time
            // truncated to the same millisecond still lands in range.
            DateTime before = DateTime.Now.AddMilliseconds(-1);
            string id = ExtStringHelper.GetOrderId32("LD", "0000012345", "2");
            DateTime after = DateTime.Now;

            Assert.Equal(32, id.Length);
            Assert.StartsWith("LD", id);
            // The id is a 2-character prefix, then 15 time digits at positions 2 to 16, then the
            // 10-digit code plus 1-character type at 17 to 27, then 4 digits at 28 to 31, for 32
            // in all.
            DateTime time = DateTime.ParseExact(id.Substring(2, 15), "yyMMddHHmmssfff", CultureInfo.InvariantCulture);
            Assert.InRange(time, before, after);
            Assert.Equal("00000123452", id.Substring(17, 11));
            // The last four characters must parse to at least 1000, so they range from 1000 to
            // 9999.
            Assert.True(int.TryParse(id.Substring(28), out int rand) && rand >= 1000);
        }
    }
}
