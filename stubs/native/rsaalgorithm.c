/*
 * 替身：厂家的 rsaalgorithm.dll（RSA_Class.RSAClass 通过 DllImport 调用），在 Mono 下作为 librsaalgorithm.so 加载。
 * 五个入口与 RSAClass 的声明一致；密钥各部分是大写 16 进制字符串（RSAClass 用 HexStringToBytes/BytesToHexString 转换）。
 * 真实的 RSA 运算交给 OpenSSL 的 libcrypto：模幂 BN_mod_exp、PKCS#1 v1.5 填充（加密 type 2，签名 type 1 + SHA-256 摘要）。
 * 加解密、签名验签都只用传入的指数和模数，一次处理一个分组（1024 位密钥时明文最多 117 字节）。
 */
#define OPENSSL_SUPPRESS_DEPRECATED
#include <string.h>
#include <openssl/bn.h>
#include <openssl/rsa.h>
#include <openssl/sha.h>

/* out = in ^ exp mod n，out 为 n 的字节长度；返回该长度，失败返回 -1 */
static int mod_exp(const unsigned char *in, int len, unsigned char *out, const char *exp_hex, const char *mod_hex)
{
    BIGNUM *e = NULL, *n = NULL, *x = BN_bin2bn(in, len, NULL);
    BN_CTX *ctx = BN_CTX_new();
    int num = -1;
    if (x && ctx && BN_hex2bn(&e, exp_hex) && BN_hex2bn(&n, mod_hex) && BN_cmp(x, n) < 0
        && BN_mod_exp(x, x, e, n, ctx))
        num = BN_bn2binpad(x, out, BN_num_bytes(n));
    BN_free(e); BN_free(n); BN_free(x); BN_CTX_free(ctx);
    return num;
}

static int mod_bytes(const char *mod_hex)
{
    BIGNUM *n = NULL;
    int num = BN_hex2bn(&n, mod_hex) ? BN_num_bytes(n) : -1;
    BN_free(n);
    return num;
}

static char *to_hex(const BIGNUM *b, char *out)
{
    char *s = BN_bn2hex(b);
    strcpy(out, s);
    OPENSSL_free(s);
    return out;
}

int generate_key(int keysize, char *cPublicExponent, char *cPrivateExponent, char *cModule)
{
    RSA *rsa = RSA_new();
    BIGNUM *e = BN_new();
    int ok = rsa && e && BN_set_word(e, RSA_F4) && RSA_generate_key_ex(rsa, keysize, e, NULL);
    if (ok)
    {
        to_hex(RSA_get0_e(rsa), cPublicExponent);
        to_hex(RSA_get0_d(rsa), cPrivateExponent);
        to_hex(RSA_get0_n(rsa), cModule);
    }
    RSA_free(rsa); BN_free(e);
    return ok;
}

int rsa_encrypt(const unsigned char *cdata, int len, unsigned char *cEncodeData, int *Encodelenth,
                const char *cExponent, const char *cModule)
{
    unsigned char em[1024];
    int num = mod_bytes(cModule);
    if (num <= 0 || num > (int)sizeof(em) || RSA_padding_add_PKCS1_type_2(em, num, cdata, len) != 1)
        return 0;
    if ((num = mod_exp(em, num, cEncodeData, cExponent, cModule)) <= 0)
        return 0;
    *Encodelenth = num;
    return 1;
}

int rsa_decrypt(const unsigned char *cdata, int Encodelenth, unsigned char *cDecodeData, int *Decodelenth,
                const char *cExponent, const char *cModule)
{
    unsigned char em[1024];
    int num = mod_bytes(cModule);
    if (num <= 0 || num > (int)sizeof(em) || mod_exp(cdata, Encodelenth, em, cExponent, cModule) != num)
        return 0;
    if ((num = RSA_padding_check_PKCS1_type_2(cDecodeData, num, em, num, num)) < 0)
        return 0;
    *Decodelenth = num;
    return 1;
}

int rsa_sign(const unsigned char *cdata, int unsign_len, unsigned char *cSigndata, int *sign_len,
             const char *cPrivateExponent, const char *cModule)
{
    unsigned char em[1024], md[SHA256_DIGEST_LENGTH];
    int num = mod_bytes(cModule);
    SHA256(cdata, unsign_len, md);
    if (num <= 0 || num > (int)sizeof(em) || RSA_padding_add_PKCS1_type_1(em, num, md, sizeof(md)) != 1)
        return 0;
    if ((num = mod_exp(em, num, cSigndata, cPrivateExponent, cModule)) <= 0)
        return 0;
    *sign_len = num;
    return 1;
}

int rsa_verify(const unsigned char *cdata, int unsign_len, const unsigned char *cSigndata, int sign_len,
               const char *cPublicExponent, const char *cModule)
{
    unsigned char em[1024], md[SHA256_DIGEST_LENGTH], got[1024];
    int num = mod_bytes(cModule);
    SHA256(cdata, unsign_len, md);
    if (num <= 0 || num > (int)sizeof(em) || mod_exp(cSigndata, sign_len, em, cPublicExponent, cModule) != num)
        return 0;
    return RSA_padding_check_PKCS1_type_1(got, sizeof(got), em, num, num) == sizeof(md) && memcmp(got, md, sizeof(md)) == 0;
}
