/*
 * Binds managed code to the exported C functions of pgRender.dll through P/Invoke with the Cdecl
 * convention. Callers register RenderAPI_callback delegates for video output, audio output and
 * node events, and control the render node through the remaining functions.
 */
using System.Runtime.InteropServices;

namespace VideoTalk
  {
  public class RenderAPI
    {
    /// <summary>
    /// Loaded separately from pgCapture.dll; each RenderAPI call goes only to this library.
    /// </summary>
    private const string PATH = "pgRender.dll";
    [DllImport(PATH, CallingConvention = CallingConvention.Cdecl)]
    public static extern void SetVideoOutCallback(RenderAPI_callback.VideoOutOpen pOpen,
                                                  RenderAPI_callback.VideoOutClose pClose,
                                                  RenderAPI_callback.VideoOutImage pImage,
                                                  RenderAPI_callback.VideoOutClean pClean);

    /// <summary>
    /// Registers three audio delegates, with no clean callback as the video set has; each must stay
    /// referenced while native code may call it.
    /// </summary>
    [DllImport(PATH, CallingConvention = CallingConvention.Cdecl)]
    public static extern void SetAudioOutCallback(RenderAPI_callback.AudioOutOpen pOpen,
                                                  RenderAPI_callback.AudioOutClose pClose,
                                                  RenderAPI_callback.AudioOutPlay pPlay);

    [DllImport(PATH, CallingConvention = CallingConvention.Cdecl)]
    public static extern void SetRenderNodeEventProc(RenderAPI_callback.VideoOutEventProc renderNodeEventProc);

    /// <summary>
    /// Separate from CaptureAPI.SetEchoCancellationParam with the same six int arguments; echo
    /// settings for this library go through this import.
    /// </summary>
    [DllImport(PATH, CallingConvention = CallingConvention.Cdecl)]
    public static extern void SetEchoCancellationParam(int iMobile,
                                                       int iRouteMode,
                                                       int iEchoSupLevel,
                                                       int iNoiseSupLevel,
                                                       int iVoiceDetLevel,
                                                       int iMuteGate
                                              );
    /// <summary>
    /// The bool return uses default marshaling as a 4-byte Win32 BOOL, so any nonzero native value
    /// reads as true.
    /// </summary>
    [DllImport(PATH, CallingConvention = CallingConvention.Cdecl)]
    public static extern bool InitializeRenderNode(string strDeviceID,
		                                               string strPwd,
                                                   int iP2PTime,
		                                               string strSvrAddr,
                                                   string strVideoParam);
    /// <summary>
    /// bEnable is likewise marshaled as a 4-byte BOOL: true becomes 1 and false becomes 0.
    /// </summary>
    [DllImport(PATH, CallingConvention = CallingConvention.Cdecl)]
    public static extern void EnableRenderSpeech(bool bEnable);

    [DllImport(PATH, CallingConvention = CallingConvention.Cdecl)]
    public static extern int OpenRenderNode(string strSourceId);

    [DllImport(PATH, CallingConvention = CallingConvention.Cdecl)]
    public static extern void CleanRenderNode();


    [DllImport(PATH, CallingConvention = CallingConvention.Cdecl)]
    public static extern int StartVideo();

    [DllImport(PATH, CallingConvention = CallingConvention.Cdecl)]
    public static extern void StopVideo();

    [DllImport(PATH, CallingConvention = CallingConvention.Cdecl)]
    public static extern int StartAudio();

    [DllImport(PATH, CallingConvention = CallingConvention.Cdecl)]
    public static extern void StopAudio();
    
    [DllImport(PATH, CallingConvention = CallingConvention.Cdecl)]
    public static extern void Stop();

    [DllImport(PATH, CallingConvention = CallingConvention.Cdecl)]
    public static extern int MessageSend(string sData, string sRender);

    [DllImport(PATH, CallingConvention = CallingConvention.Cdecl)]
    public static extern int SvrRequest(string sData);

    /// <summary>
    /// Marshaled as in CaptureAPI.GetErrorMsg: a pointer to a string pointer is passed, and the
    /// string found there afterwards is copied into strErrMsg.
    /// </summary>
    [DllImport(PATH, CallingConvention = CallingConvention.Cdecl)]
    public static extern void GetErrorMsg(int iErrType, ref string strErrMsg);

    [DllImport(PATH, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint FramePull();

    [DllImport(PATH, CallingConvention = CallingConvention.Cdecl)]
    public static extern int Test(string strData);
    }
  }
