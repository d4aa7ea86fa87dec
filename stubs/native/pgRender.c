/*
 * 替身：视频对讲播放端 pgRender.dll（RenderAPI 通过 DllImport 调用，看来是 Peergine pgLive 的播放节点），
 * 在 Mono 下作为 libpgRender.so 加载。18 个入口与 C# 的声明一致；不连 P2P 服务器、不收流，
 * 只记下每次调用与参数（一行一次，写进环境变量 PGRENDER_LOG 指的文件，没有设置时写到 stderr），按调用回调：
 *   InitializeRenderNode   true 并回调事件 ("Login", "0", 设备号)；设备号或服务器地址为空时 false
 *   OpenRenderNode         0 并回调 ("Connect", 采集端号, 设备号)；节点未初始化时 -1
 *   StartVideo/StopVideo   回调视频的 open(0) / close(0)、clean(open 给的号)
 *   StartAudio/StopAudio   回调音频的 open(0, 16 位, 8000 Hz, 单声道, 320 字节) / close(open 给的号)
 *   Stop                   回调 ("Disconnect", 采集端号, 设备号)
 *   其余                   记下参数；MessageSend 未连上采集端、SvrRequest 未初始化时答 -1，否则 0；FramePull 没有帧，为 0
 */
#include <string.h>
#include "record.h"

#define record(...) record_to("PGRENDER_LOG", __VA_ARGS__)

typedef int (*video_open_t)(unsigned int uDevNO);
typedef void (*video_image_t)(int, void *, unsigned int, unsigned int, unsigned int, int, int, unsigned int, unsigned int, unsigned int, unsigned int);
typedef void (*video_close_t)(unsigned int uDevNO);
typedef void (*video_clean_t)(int iDevID);
typedef int (*audio_open_t)(unsigned int uDevNO, unsigned int uSampleBits, unsigned int uSampleRate, unsigned int uChannels, unsigned int uPackBytes);
typedef int (*audio_play_t)(int iDevID, void *lpData, unsigned int uDataSize, unsigned int uFormat);
typedef void (*audio_close_t)(int iDevID);
typedef void (*event_t)(const char *sAction, const char *sData, const char *sRender);

static video_open_t g_vopen;
static video_close_t g_vclose;
static video_clean_t g_vclean;
static audio_open_t g_aopen;
static audio_close_t g_aclose;
static event_t g_event;
static int g_init, g_open, g_video_id = -1, g_audio_id = -1;
static char g_dev[128], g_source[128];

static void event(const char *action, const char *data)
{
    record("event %s %s %s", action, data, g_dev);
    if (g_event) g_event(action, data, g_dev);
}

/* 内部调用走 static 的实现：pgCapture 替身在同一进程里导出同名入口（Stop、StopVideo……），直接互调会调到先加载的库 */
static void stop_video(void)
{
    if (g_video_id < 0) return;
    if (g_vclose) g_vclose(0);
    if (g_vclean) g_vclean(g_video_id);
    g_video_id = -1;
}

static void stop_audio(void)
{
    if (g_audio_id < 0) return;
    if (g_aclose) g_aclose(g_audio_id);
    g_audio_id = -1;
}

static void stop(void)
{
    stop_video();
    stop_audio();
    if (g_open) event("Disconnect", g_source);
    g_open = 0;
}

void SetVideoOutCallback(video_open_t pOpen, video_close_t pClose, video_image_t pImage, video_clean_t pClean)
{
    record("SetVideoOutCallback %p %p %p %p", (void *)pOpen, (void *)pClose, (void *)pImage, (void *)pClean);
    g_vopen = pOpen; g_vclose = pClose; g_vclean = pClean;
}

void SetAudioOutCallback(audio_open_t pOpen, audio_close_t pClose, audio_play_t pPlay)
{
    record("SetAudioOutCallback %p %p %p", (void *)pOpen, (void *)pClose, (void *)pPlay);
    g_aopen = pOpen; g_aclose = pClose;
}

void SetRenderNodeEventProc(event_t renderNodeEventProc)
{
    record("SetRenderNodeEventProc %p", (void *)renderNodeEventProc);
    g_event = renderNodeEventProc;
}

void SetEchoCancellationParam(int iMobile, int iRouteMode, int iEchoSupLevel, int iNoiseSupLevel, int iVoiceDetLevel, int iMuteGate)
{
    record("SetEchoCancellationParam %d %d %d %d %d %d", iMobile, iRouteMode, iEchoSupLevel, iNoiseSupLevel, iVoiceDetLevel, iMuteGate);
}

int InitializeRenderNode(const char *strDeviceID, const char *strPwd, int iP2PTime, const char *strSvrAddr, const char *strVideoParam)
{
    record("InitializeRenderNode %s %s %d %s %s", S(strDeviceID), S(strPwd), iP2PTime, S(strSvrAddr), S(strVideoParam));
    if (!strDeviceID || !*strDeviceID || !strSvrAddr || !*strSvrAddr) return 0;
    snprintf(g_dev, sizeof(g_dev), "%s", strDeviceID);
    g_init = 1;
    event("Login", "0");
    return 1;
}

void EnableRenderSpeech(int bEnable)
{
    record("EnableRenderSpeech %d", bEnable);
}

int OpenRenderNode(const char *strSourceId)
{
    record("OpenRenderNode %s", S(strSourceId));
    if (!g_init || !strSourceId || !*strSourceId) return -1;
    snprintf(g_source, sizeof(g_source), "%s", strSourceId);
    g_open = 1;
    event("Connect", g_source);
    return 0;
}

int StartVideo(void)
{
    record("StartVideo");
    if (!g_open) return -1;
    if (g_vopen && g_video_id < 0) g_video_id = g_vopen(0);
    return 0;
}

void StopVideo(void)
{
    record("StopVideo");
    stop_video();
}

int StartAudio(void)
{
    record("StartAudio");
    if (!g_open) return -1;
    if (g_aopen && g_audio_id < 0) g_audio_id = g_aopen(0, 16, 8000, 1, 320);
    return 0;
}

void StopAudio(void)
{
    record("StopAudio");
    stop_audio();
}

void Stop(void)
{
    record("Stop");
    stop();
}

void CleanRenderNode(void)
{
    record("CleanRenderNode");
    stop();
    g_init = 0;
}

int MessageSend(const char *sData, const char *sRender)
{
    record("MessageSend %s %s", S(sData), S(sRender));
    return g_open ? 0 : -1;
}

int SvrRequest(const char *sData)
{
    record("SvrRequest %s", S(sData));
    return g_init ? 0 : -1;
}

void GetErrorMsg(int iErrType, char **strErrMsg)
{
    record("GetErrorMsg %d", iErrType);
    *strErrMsg = strdup(iErrType == 0 ? "成功" : "节点未初始化或未连上采集端");
}

unsigned int FramePull(void)
{
    record("FramePull");
    return 0;
}

int Test(const char *strData)
{
    record("Test %s", S(strData));
    return 0;
}
