/*
 * 替身：仰邦 6E1XP 双模控制卡的厂家库（BX_SDK 通过 DllImport 调用；真实库名不在仓库里，这里按声明类取名 BX_DUALS_SDK.dll），
 * Mono 下作为 libBX_DUALS_SDK.so 加载。BX_SDK 声明的入口：记下每次调用与参数（见 led_record.h），返回 0（成功），文字区、图片区可按 led_record.h 的环境变量答错误码；
 * AddScreen 的 Ping_data 不改动（没有真实的卡可问）。
 */
#include "onbon_common.h"

typedef struct
{
    unsigned short ControllerType;
    unsigned short ScreenWidth;
    unsigned short ScreenHeight;
} ping_data_t;

int AddScreen(int sendMode, const char *com, const char *socketIP, int socketPort, ping_data_t *ping)
{
    led_record("AddScreen mode=%d com=%s ip=%s port=%d", sendMode, com, socketIP, socketPort);
    return 0;
}

int AddScreenProgram(int programNo, int x, int y, int width, int height)
{
    led_record("AddScreenProgram program=%d x=%d y=%d w=%d h=%d", programNo, x, y, width, height);
    return 0;
}

int AddScreenProgramAreaText(int programNo, const char *com, const char *socketIP, int socketPort, int sendMode,
                             const char *text, const char *fontName, int fontSize, int bold, int fontColor,
                             int runSpeed, int showTime, int x, int y, int width, int height)
{
    led_record("AddScreenProgramAreaText program=%d ip=%s port=%d text=%s font=%s size=%d color=%d x=%d y=%d w=%d h=%d",
               programNo, socketIP, socketPort, text, fontName, fontSize, fontColor, x, y, width, height);
    return led_result(__func__);
}

int AddScreenProgramAreaPic(int programNo, const char *com, const char *socketIP, int socketPort, int sendMode,
                            const char *fileName, int fontSize, int bold, int fontColor, int runSpeed, int showTime,
                            int x, int y, int width, int height)
{
    led_record("AddScreenProgramAreaPic program=%d ip=%s port=%d file=%s x=%d y=%d w=%d h=%d", programNo, socketIP,
               socketPort, fileName, x, y, width, height);
    return led_result(__func__);
}
