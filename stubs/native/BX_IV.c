/*
 * 替身：仰邦 BX-5/6 系列的节目方式厂家库（BX_SDK_Static 通过 DllImport 调用的 BX_IV.dll），Mono 下作为 libBX_IV.so 加载。
 * BX_SDK_Static 声明的入口：记下每次调用与参数（见 led_record.h），一律返回 0（成功）。
 */
#include "onbon_common.h"

int AddScreen(int controlType, int screenNo, int sendMode, int width, int height, int screenType, int pixelMode,
              int dataDA, int dataOE, int rowOrder, int freqPar, int oeAngle, const char *com, int baud,
              const char *socketIP, int socketPort, int staticIpMode, int serverMode, const char *barcode,
              const char *networkID, const char *serverIP, int serverPort, const char *user, const char *password,
              const char *wifiIP, int wifiPort, const char *gprsIP, int gprsPort, const char *gprsID,
              const char *statusFile)
{
    led_record("AddScreen type=%d screen=%d mode=%d %dx%d color=%d pixel=%d com=%s baud=%d ip=%s port=%d file=%s",
               controlType, screenNo, sendMode, width, height, screenType, pixelMode, com, baud, socketIP, socketPort,
               statusFile);
    return 0;
}

int DeleteScreen(int screenNo)
{
    led_record("DeleteScreen screen=%d", screenNo);
    return 0;
}

int AddScreenProgram(int screenNo, int programType, int playLength, int startYear, int startMonth, int startDay,
                     int endYear, int endMonth, int endDay, int mon, int tue, int wed, int thu, int fri, int sat,
                     int sun, int startHour, int startMinute, int endHour, int endMinute)
{
    led_record("AddScreenProgram screen=%d until=%04d-%02d-%02d %02d:%02d-%02d:%02d", screenNo, endYear, endMonth,
               endDay, startHour, startMinute, endHour, endMinute);
    return 0;
}

int DeleteScreenProgram(int screenNo, int programOrd)
{
    led_record("DeleteScreenProgram screen=%d program=%d", screenNo, programOrd);
    return 0;
}

int AddScreenProgramBmpTextArea(int screenNo, int programOrd, int x, int y, int width, int height)
{
    led_record("AddScreenProgramBmpTextArea screen=%d program=%d x=%d y=%d w=%d h=%d", screenNo, programOrd, x, y,
               width, height);
    return 0;
}

int AddScreenProgramAreaBmpTextText(int screenNo, int programOrd, int areaOrd, const char *text, int showSingle,
                                    int alignment, const char *fontName, int fontSize, int bold, int fontColor,
                                    int stunt, int runSpeed, int showTime)
{
    led_record("AddScreenProgramAreaBmpTextText screen=%d area=%d text=%s align=%d font=%s size=%d color=%d stunt=%d",
               screenNo, areaOrd, text, alignment, fontName, fontSize, fontColor, stunt);
    return 0;
}

int AddScreenProgramAreaBmpTextFile(int screenNo, int programOrd, int areaOrd, const char *fileName, int showSingle,
                                    int alignment, const char *fontName, int fontSize, int bold, int fontColor,
                                    int stunt, int runSpeed, int showTime)
{
    led_record("AddScreenProgramAreaBmpTextFile screen=%d area=%d file=%s", screenNo, areaOrd, fileName);
    return 0;
}

int SendScreenInfo(int screenNo, int sendCmd, int otherParam)
{
    led_record("SendScreenInfo screen=%d cmd=0x%X", screenNo, sendCmd);
    return 0;
}
