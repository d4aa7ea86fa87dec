/*
 * 替身：立其 XP110 显示屏的协议库 JSJETIV.dll（LedXP110 的 XP110_SDK 通过 DllImport 调用），Mono 下作为 libJSJETIV.so 加载。
 * 九个入口：记下调用与参数（数据以 16 进制，文字原样，见 led_record.h），一律返回 0（成功）；LED_GetMacNO 不改 Data。
 */
#include "led_record.h"

/* 字节串记成 16 进制 */
static const char *led_hex(const unsigned char *data, int len)
{
    static char buf[1024];
    int i, n = 0;
    buf[0] = 0;
    for (i = 0; data && i < len && n < (int)sizeof(buf) - 4; i++)
        n += snprintf(buf + n, sizeof(buf) - n, i ? " %02X" : "%02X", data[i]);
    return buf;
}

unsigned char LED_GetMacNO(int com, unsigned char *data)
{
    led_record("LED_GetMacNO com=%d", com);
    return 0;
}

unsigned char LED_SetMacNO(int modelNo, int com, int oldMacNo, int newMacNo)
{
    led_record("LED_SetMacNO model=%d com=%d old=%d new=%d", modelNo, com, oldMacNo, newMacNo);
    return 0;
}

unsigned char LED_Init(int modelNo, int com, int macNo)
{
    led_record("LED_Init model=%d com=%d mac=%d", modelNo, com, macNo);
    return 0;
}

unsigned char LED_SetTime(int modelNo, int com, int macNo, const unsigned char *data)
{
    led_record("LED_SetTime model=%d com=%d mac=%d data=%s", modelNo, com, macNo, led_hex(data, 7));
    return 0;
}

unsigned char LED_SetDisplayContents(int modelNo, int com, int macNo, const unsigned char *data)
{
    led_record("LED_SetDisplayContents model=%d com=%d mac=%d data=%s", modelNo, com, macNo, led_hex(data, 4));
    return 0;
}

unsigned char LED_SetDisplayStyle(int modelNo, int com, int macNo, int mode)
{
    led_record("LED_SetDisplayStyle model=%d com=%d mac=%d mode=%d", modelNo, com, macNo, mode);
    return 0;
}

unsigned char LED_SetFreePlaces(int modelNo, int com, int macNo, const unsigned char *data)
{
    led_record("LED_SetFreePlaces model=%d com=%d mac=%d data=%s", modelNo, com, macNo, led_hex(data, 2));
    return 0;
}

unsigned char LED_SetFreePlacesTips(int modelNo, int com, int macNo, int length, const unsigned char *data)
{
    led_record("LED_SetFreePlacesTips model=%d com=%d mac=%d text=%.*s", modelNo, com, macNo, length, (const char *)data);
    return 0;
}

unsigned char LED_SetUDTips(int modelNo, int com, int macNo, int pos, int length, const unsigned char *data)
{
    led_record("LED_SetUDTips model=%d com=%d mac=%d pos=%d text=%.*s", modelNo, com, macNo, pos, length, (const char *)data);
    return 0;
}
