/*
 * 替身：视频对讲采集端 pgCapture.dll（CaptureAPI 通过 DllImport 调用，看来是 Peergine pgLive 的采集节点），
 * 在 Mono 下作为 libpgCapture.so 加载。20 个入口与 C# 的声明一致；不连 P2P 服务器、不开摄像头，
 * 只记下每次调用与参数（一行一次，写进环境变量 PGCAPTURE_LOG 指的文件，没有设置时写到 stderr），按调用回调：
 *   InitializeCaptureNode  0 成功，-1 用户名或服务器地址为空
 *   Start                  0 并回调事件 ("Login", "0", "")；节点未初始化时 -1
 *   StartVideo/StopVideo   回调视频的 open(摄像头号) / close(摄像头号)、clean(open 给的号)
 *   Stop                   回调事件 ("Logout", "0", "")
 *   其余                   记下参数；需要节点已启动的在未启动时答 -1，否则 0；没有摄像头：getUSBCameraCount 为 0
 */
#include <string.h>
#include "record.h"

#define record(...) record_to("PGCAPTURE_LOG", __VA_ARGS__)

typedef int (*video_open_t)(unsigned int uDevNO);
typedef void (*video_close_t)(unsigned int uDevNO);
typedef void (*video_image_t)(int, void *, unsigned int, unsigned int, unsigned int, int, int, unsigned int, unsigned int, unsigned int, unsigned int);
typedef void (*video_clean_t)(int iDevID);
typedef void (*event_t)(const char *sAction, const char *sData, const char *sRender);

static video_open_t g_open;
static video_close_t g_close;
static video_clean_t g_clean;
static event_t g_event;
static int g_init, g_started, g_video_id = -1;
static unsigned int g_camera;

static void event(const char *action, const char *data, const char *render)
{
    record("event %s %s %s", action, data, render);
    if (g_event) g_event(action, data, render);
}

/* 内部调用走 static 的实现：pgRender 替身在同一进程里导出同名入口（Stop、StopVideo……），直接互调会调到先加载的库 */
static void stop_video(void)
{
    if (g_video_id < 0) return;
    if (g_close) g_close(g_camera);
    if (g_clean) g_clean(g_video_id);
    g_video_id = -1;
}

static void stop(void)
{
    stop_video();
    if (g_started) event("Logout", "0", "");
    g_started = 0;
}

int getUSBCameraCount(void)
{
    record("getUSBCameraCount");
    return 0;
}

void setVideoOutEventCallback(video_open_t pOpen, video_close_t pClose, video_image_t pImage, video_clean_t pClean)
{
    record("setVideoOutEventCallback %p %p %p %p", (void *)pOpen, (void *)pClose, (void *)pImage, (void *)pClean);
    g_open = pOpen; g_close = pClose; g_clean = pClean;
}

void SetVideoParam(unsigned int uCode, unsigned int uMode, unsigned int uRate, unsigned int uBitRate, unsigned int uCameraNo,
                   unsigned int uMaxVideoStream, unsigned int uViewID, unsigned int uForward)
{
    record("SetVideoParam %u %u %u %u %u %u %u %u", uCode, uMode, uRate, uBitRate, uCameraNo, uMaxVideoStream, uViewID, uForward);
    g_camera = uCameraNo;
}

void SetEchoCancellationParam(int iMobile, int iRouteMode, int iEchoSupLevel, int iNoiseSupLevel, int iVoiceDetLevel, int iMuteGate)
{
    record("SetEchoCancellationParam %d %d %d %d %d %d", iMobile, iRouteMode, iEchoSupLevel, iNoiseSupLevel, iVoiceDetLevel, iMuteGate);
}

int InitializeCaptureNode(const char *szUser, const char *szPwd, const char *szSvrAddr)
{
    record("InitializeCaptureNode %s %s %s", S(szUser), S(szPwd), S(szSvrAddr));
    if (!szUser || !*szUser || !szSvrAddr || !*szSvrAddr) return -1;
    g_init = 1;
    return 0;
}

void setLiveEventCallback(event_t eventCallback)
{
    record("setLiveEventCallback %p", (void *)eventCallback);
    g_event = eventCallback;
}

int RenderReject(const char *sRenID)
{
    record("RenderReject %s", S(sRenID));
    return g_started ? 0 : -1;
}

int RenderAccess(const char *sRenID, unsigned int bVideo, unsigned int bAudio)
{
    record("RenderAccess %s %u %u", S(sRenID), bVideo, bAudio);
    return g_started ? 0 : -1;
}

int Start(void)
{
    record("Start");
    if (!g_init) return -1;
    g_started = 1;
    event("Login", "0", "");
    return 0;
}

int StartVideo(void)
{
    record("StartVideo");
    if (!g_started) return -1;
    if (g_open && g_video_id < 0) g_video_id = g_open(g_camera);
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
    return g_started ? 0 : -1;
}

void StopAudio(void)
{
    record("StopAudio");
}

void Stop(void)
{
    record("Stop");
    stop();
}

void CleanCaptureNode(void)
{
    record("CleanCaptureNode");
    stop();
    g_init = 0;
}

unsigned int VideoSource(unsigned int uCameraNo)
{
    record("VideoSource %u", uCameraNo);
    g_camera = uCameraNo;
    return 0;
}

int NotifySend(const char *sMsg)
{
    record("NotifySend %s", S(sMsg));
    return g_started ? 0 : -1;
}

int MessageSend(const char *sData, const char *sRender)
{
    record("MessageSend %s %s", S(sData), S(sRender));
    return g_started ? 0 : -1;
}

int SvrRequest(const char *sData)
{
    record("SvrRequest %s", S(sData));
    return g_started ? 0 : -1;
}

void GetErrorMsg(int iErrType, char **strErrMsg)
{
    record("GetErrorMsg %d", iErrType);
    *strErrMsg = strdup(iErrType == 0 ? "成功" : "节点未初始化或未启动");
}
