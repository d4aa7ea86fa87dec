/*
 * 仰邦厂家库替身（BX_IV.c、LedDynamicArea.c、BX_DUALS_SDK.c）共有的入口：初始化、释放、GPRS 服务的开与停，
 * 记下调用（见 led_record.h），一律返回 0（成功）。节目方式的 Initialize 另带窗口句柄与进度回调，替身不回调。
 */
#include "led_record.h"

int Initialize()
{
    led_record("Initialize");
    return 0;
}

int Uninitialize(void)
{
    led_record("Uninitialize");
    return 0;
}

int StartServer(int sendMode, const char *serverIP, int serverPort)
{
    led_record("StartServer mode=%d ip=%s port=%d", sendMode, serverIP, serverPort);
    return 0;
}

int StopServer(int sendMode)
{
    led_record("StopServer mode=%d", sendMode);
    return 0;
}
