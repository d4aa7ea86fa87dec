/*
 * 替身：中泰恒达实时屏的厂家库 pArmSendQt.dll（LedZT 的 PTPSend 通过 DllImport 调用），Mono 下作为 libpArmSendQt.so 加载。
 * 五个入口与 PTPSend 的声明一致：记下每次调用与参数（见 led_record.h），打开一律成功，发送返回发送的字节数。
 */
#include "led_record.h"

int SS_Open_Com(int addr, int com, int baud, int delay)
{
    led_record("SS_Open_Com addr=%d com=%d baud=%d delay=%d", addr, com, baud, delay);
    return 1;
}

int SS_Open_Tcp(const char *ip, int port, int delay)
{
    led_record("SS_Open_Tcp ip=%s port=%d delay=%d", ip, port, delay);
    return 1;
}

int SS_Open_Udp(const char *ip, int port, int delay)
{
    led_record("SS_Open_Udp ip=%s port=%d delay=%d", ip, port, delay);
    return 1;
}

void SS_Close(void)
{
    led_record("SS_Close");
}

int SMC_Send_TP_Flash(int address, int effect, int speed, int delay, int color, int playTime, int proto,
                      const unsigned char *buffer, int size)
{
    led_record("SMC_Send_TP_Flash address=%d effect=%d speed=%d delay=%d color=%d playTime=%d proto=%d text=%.*s",
               address, effect, speed, delay, color, playTime, proto, size, (const char *)buffer);
    return size;
}
