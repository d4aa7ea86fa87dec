/*
 * 替身：厂家的相机网络库 EldetiaNetAPI.dll（ELDETIARecAPI 的 22 个入口，ELDETIACameraAdapter 与 VideoSourceProxy 经它
 * 登录相机、在窗口句柄上播放/停止通道），在 Mono 下作为 libEldetiaNetAPI.so 加载。没有相机也不解码视频：
 * 每次调用记一行到环境变量 ELDETIA_NET_LOG 指定的文件（未设置时写到标准错误，见 record.h），如 "login 127.0.0.2 10502 admin id=1"、
 * "play id=1 channel=0 wnd=12345"、"stop id=1 channel=0 wnd=12345"；登录按次序给出 ID（通道数 4）；回调只接收不调用（没有识别结果与视频数据），其余入口照实应答。
 * 字符串参数是 BSTR（Marshal.StringToBSTR，UTF-16）。
 */
#include <stdint.h>
#include <string.h>
#include <time.h>
#include "record.h"

typedef struct { int32_t year, month, day, hour, minute, second; } tag_time_t;
typedef struct { int32_t ip, mask, gateway; } tag_network_t;
typedef void (*callback_t)(void);

static int32_t g_next_login;
static int32_t g_last_error;
static int g_inited;

#define record(...) record_to("ELDETIA_NET_LOG", __VA_ARGS__)

/* BSTR（UTF-16）转 UTF-8 */
static void bstr_to_utf8(const uint16_t *s, char *out, size_t size)
{
    size_t n = 0;
    for (; s != NULL && *s && n + 4 < size; s++) {
        uint16_t c = *s;
        if (c < 0x80) out[n++] = (char)c;
        else if (c < 0x800) { out[n++] = (char)(0xC0 | (c >> 6)); out[n++] = (char)(0x80 | (c & 0x3F)); }
        else { out[n++] = (char)(0xE0 | (c >> 12)); out[n++] = (char)(0x80 | ((c >> 6) & 0x3F)); out[n++] = (char)(0x80 | (c & 0x3F)); }
    }
    out[n] = 0;
}

int JSSTD_CPR_InitNet(void) { g_inited = 1; record("init"); return 1; }

int JSSTD_CPR_ReleaseNet(void) { g_inited = 0; record("release"); return 1; }

int JSSTD_CPR_Login(int16_t isToRecognizer, const uint16_t *ip, int16_t port, const uint16_t *user, const uint16_t *password,
                    int32_t *loginId, int32_t *channelCount)
{
    char ip8[64], user8[64];
    (void)password;
    if (!g_inited) { g_last_error = 1; return 0; }
    bstr_to_utf8(ip, ip8, sizeof ip8);
    bstr_to_utf8(user, user8, sizeof user8);
    *loginId = ++g_next_login;
    *channelCount = 4;
    record("login %s %d %s recognizer=%d id=%d", ip8, port, user8, isToRecognizer, *loginId);
    return 1;
}

int JSSTD_CPR_Logout(int32_t loginId) { record("logout id=%d", loginId); return 1; }

int JSSTD_CPR_OpenChannel(int32_t loginId, int32_t channel, int32_t wnd)
{
    record("play id=%d channel=%d wnd=%d", loginId, channel, wnd);
    return 1;
}

int JSSTD_CPR_CloseChannel(int32_t loginId, int32_t channel, int32_t wnd)
{
    record("stop id=%d channel=%d wnd=%d", loginId, channel, wnd);
    return 1;
}

int JSSTD_CPR_GetLastError(int32_t *code) { *code = g_last_error; return 1; }

int JSSTD_CPR_SetResultNotify(callback_t cb) { (void)cb; return 1; }

int JSSTD_CPR_SetSenseNotify(callback_t cb) { (void)cb; return 1; }

int JSSTD_CPR_SetSnatchPictureNotify(callback_t cb) { (void)cb; return 1; }

int JSSTD_CPR_SetNetStateNotify(callback_t cb) { (void)cb; return 1; }

int JSSTD_CPR_SetNetVideoDataCB(int32_t loginId, int32_t channel, callback_t cb)
{
    (void)loginId; (void)channel; (void)cb;
    return 1;
}

int JSSTD_CPR_CarPositionNotify(callback_t cb) { (void)cb; return 1; }

/* 相机时间：本机时间 */
int JSSTD_CPR_GetTime(int32_t loginId, tag_time_t *t)
{
    time_t now = time(NULL);
    struct tm *tm = localtime(&now);
    (void)loginId;
    t->year = tm->tm_year + 1900; t->month = tm->tm_mon + 1; t->day = tm->tm_mday;
    t->hour = tm->tm_hour; t->minute = tm->tm_min; t->second = tm->tm_sec;
    return 1;
}

int JSSTD_CPR_SetTime(int32_t loginId, tag_time_t *t)
{
    record("settime id=%d %04d-%02d-%02d %02d:%02d:%02d", loginId, t->year, t->month, t->day, t->hour, t->minute, t->second);
    return 1;
}

int JSSTD_CPR_GetNetParam(int32_t loginId, tag_network_t *n) { (void)loginId; memset(n, 0, sizeof *n); return 1; }

int JSSTD_CPR_SetNetParam(int32_t loginId, tag_network_t *n)
{
    record("setnet id=%d ip=%d mask=%d gateway=%d", loginId, n->ip, n->mask, n->gateway);
    return 1;
}

int JSSTD_CPR_PatrolChannels(int32_t loginId, int32_t *channels, int16_t count, int16_t enable)
{
    (void)channels;
    record("patrol id=%d count=%d enable=%d", loginId, count, enable);
    return 1;
}

int JSSTD_CPR_SnatchPicture(int32_t loginId, int32_t channel) { record("snatch id=%d channel=%d", loginId, channel); return 1; }

int JSSTD_CPR_SetUploadMode(int32_t loginId, int16_t mode) { record("uploadmode id=%d mode=%d", loginId, mode); return 1; }

/* 识别参数：原样保留调用方的结构 */
int JSSTD_CPR_GetCprParam(int32_t loginId, void *param) { (void)loginId; (void)param; return 1; }

int JSSTD_CPR_SetCprParam(int32_t loginId, void *param) { (void)param; record("setcpr id=%d", loginId); return 1; }
