/*
 * 替身：仰邦 BX-5/6 系列的动态区厂家库（BX_SDK_Dynamic 通过 DllImport 调用的 LedDynamicArea.dll），
 * Mono 下作为 libLedDynamicArea.so 加载。BX_SDK_Dynamic 声明的入口：记下每次调用与参数（见 led_record.h），返回 0（成功），
 * 发送动态区可按 led_record.h 的环境变量答错误码（0xFE 为设备忙）。
 */
#include "onbon_common.h"

int AddScreen_Dynamic(int controlType, int screenNo, int sendMode, int width, int height, int screenType,
                      int pixelMode, const char *com, int baud, const char *socketIP, int socketPort,
                      int staticIpMode, int serverMode, const char *barcode, const char *networkID,
                      const char *serverIP, int serverPort, const char *user, const char *password,
                      const char *commandDataFile)
{
    led_record("AddScreen_Dynamic type=%d screen=%d mode=%d %dx%d color=%d pixel=%d com=%s baud=%d ip=%s port=%d file=%s",
               controlType, screenNo, sendMode, width, height, screenType, pixelMode, com, baud, socketIP, socketPort,
               commandDataFile);
    return 0;
}

int DeleteScreen_Dynamic(int screenNo)
{
    led_record("DeleteScreen_Dynamic screen=%d", screenNo);
    return 0;
}

int AddScreenDynamicArea(int screenNo, int areaID, int runMode, int timeOut, int allProRelate,
                         const char *proRelateList, int playPriority, int x, int y, int width, int height,
                         int frameMode, int frameLine, int frameColor, int frameStunt, int frameSpeed, int frameStep)
{
    led_record("AddScreenDynamicArea screen=%d area=%d x=%d y=%d w=%d h=%d", screenNo, areaID, x, y, width, height);
    return 0;
}

int AddScreenDynamicAreaText(int screenNo, int areaID, const char *text, int showSingle, const char *fontName,
                             int fontSize, int bold, int fontColor, int stunt, int runSpeed, int showTime)
{
    led_record("AddScreenDynamicAreaText screen=%d area=%d text=%s font=%s size=%d color=%d stunt=%d", screenNo,
               areaID, text, fontName, fontSize, fontColor, stunt);
    return 0;
}

int AddScreenDynamicAreaFile(int screenNo, int areaID, const char *fileName, int showSingle, const char *fontName,
                             int fontSize, int bold, int fontColor, int stunt, int runSpeed, int showTime)
{
    led_record("AddScreenDynamicAreaFile screen=%d area=%d file=%s", screenNo, areaID, fileName);
    return 0;
}

int DeleteScreenDynamicArea(int screenNo, int areaID)
{
    led_record("DeleteScreenDynamicArea screen=%d area=%d", screenNo, areaID);
    return 0;
}

int SendDeleteDynamicAreasCommand(int screenNo, int delAllFlag, const char *areaIDs)
{
    led_record("SendDeleteDynamicAreasCommand screen=%d areas=%s", screenNo, areaIDs);
    return 0;
}

int SendDynamicAreasInfoCommand(int screenNo, int delAllFlag, const char *areaIDs)
{
    led_record("SendDynamicAreasInfoCommand screen=%d areas=%s", screenNo, areaIDs);
    return led_result(__func__);
}
