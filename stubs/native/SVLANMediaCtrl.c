/*
 * 替身：自研对讲 SDK SVLANMediaCtrl.dll（ZalbeTorSDKImport 通过 DllImport 调用），在 Mono 下作为 libSVLANMediaCtrl.so 加载。
 * 四个入口与 C# 的声明一致；不连媒体转发网关，只记下每次调用与参数（一行一次，写进环境变量 SVLANMEDIACTRL_LOG 指的文件，
 * 没有设置时写到 stderr），并按调用给出结果：
 *   startMediaMainProc  0 初始化成功，1 已经初始化过，-1 网关地址为空
 *   _invite             0 开始对讲（回调状态 1002 对讲进行中），-1 设备号为空，-2 该设备正在对讲，-3 SDK 未初始化
 *   bye                 0 结束对讲（回调状态 1001 对讲正常），-1 设备号为空或不在对讲中，-3 SDK 未初始化
 *   SetSDKStatusCb      0；回调的最后一个参数是这里给的 hPlayHwd 是否非空（用户数据）
 */
#include <string.h>
#include "record.h"

#define MAX_TALKS 64

typedef void (*status_cb_t)(int statusCode, const char *sessionId, const char *deviceId, int userData);

static int g_started;
static status_cb_t g_cb;
static void *g_user;
static int g_session;
static struct { char dev[64]; char session[16]; } g_talks[MAX_TALKS];

#define record(...) record_to("SVLANMEDIACTRL_LOG", __VA_ARGS__)

static int find_talk(const char *dev)
{
    int i;
    for (i = 0; i < MAX_TALKS; i++)
        if (g_talks[i].dev[0] && strcmp(g_talks[i].dev, dev) == 0) return i;
    return -1;
}

int startMediaMainProc(const char *mediaGatewayAddress, int mediaGatewayPort, int RunMode)
{
    record("startMediaMainProc %s %d %d", S(mediaGatewayAddress), mediaGatewayPort, RunMode);
    if (!mediaGatewayAddress || !*mediaGatewayAddress) return -1;
    if (g_started) return 1;
    g_started = 1;
    return 0;
}

int _invite(const char *pDevId, void *hPlayHwd, int linkMode, int bHasAudio, int bHasVideo)
{
    int i;
    record("_invite %s %p %d %d %d", S(pDevId), hPlayHwd, linkMode, bHasAudio, bHasVideo);
    if (!g_started) return -3;
    if (!pDevId || !*pDevId || strlen(pDevId) >= sizeof(g_talks[0].dev)) return -1;
    if (find_talk(pDevId) >= 0) return -2;
    for (i = 0; i < MAX_TALKS && g_talks[i].dev[0]; i++) ;
    if (i == MAX_TALKS) return -3;
    strcpy(g_talks[i].dev, pDevId);
    snprintf(g_talks[i].session, sizeof(g_talks[i].session), "%d", ++g_session);
    if (g_cb) g_cb(1002, g_talks[i].session, pDevId, g_user != NULL);
    return 0;
}

int SetSDKStatusCb(status_cb_t cb, void *hPlayHwd)
{
    record("SetSDKStatusCb %p %p", (void *)cb, hPlayHwd);
    g_cb = cb;
    g_user = hPlayHwd;
    return 0;
}

int bye(const char *pDevId)
{
    int i;
    char session[16];
    record("bye %s", S(pDevId));
    if (!g_started) return -3;
    if (!pDevId || (i = find_talk(pDevId)) < 0) return -1;
    strcpy(session, g_talks[i].session);
    g_talks[i].dev[0] = 0;
    if (g_cb) g_cb(1001, session, pDevId, g_user != NULL);
    return 0;
}
