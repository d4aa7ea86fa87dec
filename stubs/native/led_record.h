/*
 * LED 屏厂家库替身（pArmSendQt、Port、JSJETIV、仰邦 BX_IV / LedDynamicArea / BX_DUALS_SDK）共用：
 * 每次调用记成一行“函数名 参数…”，追加到环境变量 LORLADEX_LED_LOG 指定的文件，未设置时写到标准错误。
 */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>

static void led_record(const char *fmt, ...)
{
    const char *path = getenv("LORLADEX_LED_LOG");
    FILE *f = path && *path ? fopen(path, "a") : stderr;
    va_list ap;
    if (!f)
        return;
    va_start(ap, fmt);
    vfprintf(f, fmt, ap);
    va_end(ap);
    fputc('\n', f);
    if (f != stderr)
        fclose(f);
}
