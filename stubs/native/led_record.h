/*
 * LED 屏厂家库替身（pArmSendQt、Port、JSJETIV、仰邦 BX_IV / LedDynamicArea / BX_DUALS_SDK）共用：
 * 每次调用记成一行“函数名 参数…”，追加到环境变量 LORLADEX_LED_LOG 指定的文件，未设置时写到标准错误（record.h）。
 * 屏不通或出错时卡回的错误码：环境变量 LORLADEX_LED_ERROR_<函数名> 设了的，那个入口答它的值，否则答 0（成功）。
 */
#include "record.h"

#define led_record(...) record_to("LORLADEX_LED_LOG", __VA_ARGS__)

static int led_result(const char *name)
{
    char env[96];
    const char *code;
    snprintf(env, sizeof env, "LORLADEX_LED_ERROR_%s", name);
    code = getenv(env);
    return code ? atoi(code) : 0;
}
