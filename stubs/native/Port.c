/*
 * 替身：立其 XP110 显示屏的串口库 Port.dll（LedXP110 的 XP110_SDK 通过 DllImport 调用），Mono 下作为 libPort.so 加载。
 * 两个入口：记下调用（见 led_record.h），打开一律成功。
 */
#include "led_record.h"

int _InitPort(int com, int baudRate)
{
    led_record("_InitPort com=%d baud=%d", com, baudRate);
    return 1;
}

void _ClosePort(int commNo)
{
    led_record("_ClosePort com=%d", commNo);
}
