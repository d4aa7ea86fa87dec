/*
 * LED 屏厂家库替身（pArmSendQt、Port、JSJETIV、仰邦 BX_IV / LedDynamicArea / BX_DUALS_SDK）共用：
 * 每次调用记成一行“函数名 参数…”，追加到环境变量 LORLADEX_LED_LOG 指定的文件，未设置时写到标准错误（record.h）。
 */
#include "record.h"

#define led_record(...) record_to("LORLADEX_LED_LOG", __VA_ARGS__)
