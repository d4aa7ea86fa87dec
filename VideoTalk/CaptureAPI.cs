/*
 * Binds managed code to the exported C functions of pgCapture.dll through P/Invoke, all with the
 * Cdecl convention. Callers register CaptureAPI_callback delegates for video output and live
 * events, set video and echo-cancellation parameters, and control the capture node through the
 * remaining functions, with strings converted by default marshaling rules.
 */
using System.Runtime.InteropServices;

namespace VideoTalk
  {
  public struct PG_LIVE_INFO_S
    {
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
    byte[] szPeerID;//[128]
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
    byte[] szAddrPub;//[64]
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
    byte[] szAddrPriv;//[64]
    uint uCnntType;
    }
  /// <summary>
  /// Field order differs from SetVideoParam, which takes uBitRate before uCameraNo and adds
  /// uViewID, so values taken from this struct must be matched by name, not by position.
  /// </summary>
  public struct PG_LIVE_VIDEO_S
    {
    uint uCode;
    uint uMode;
    uint uRate;
    uint uCameraNo;
    uint uBitRate;
    uint uMaxVideoStream;
    uint uForward;
    }
  public class CaptureAPI
    {
    /// <summary>
    /// Resolved by the standard DLL search when an import here is first called; a missing library
    /// makes that call throw DllNotFoundException, and a missing export throws
    /// EntryPointNotFoundException.
    /// </summary>
    private const string PATH = "pgCapture.dll";

    [DllImport(PATH, CallingConvention = CallingConvention.Cdecl)]
    public static extern int getUSBCameraCount();

    /// <summary>
    /// The parameter order is Open, Close, Image, Clean. If native code calls these after this call
    /// returns, the delegates passed must stay referenced in managed code, or they can be
    /// collected.
    /// </summary>
    [DllImport(PATH, CallingConvention = CallingConvention.Cdecl)]
    public static extern void setVideoOutEventCallback(CaptureAPI_callback.CaptureVideoOutOpen pOpen,
                                                       CaptureAPI_callback.CaptureVideoOutClose pClose,
                                                       CaptureAPI_callback.CaptureVideoOutImage pImage,
                                                       CaptureAPI_callback.CaptureVideoOutClean pClean);

    [DllImport(PATH, CallingConvention = CallingConvention.Cdecl)]
    public static extern void SetVideoParam(uint uCode,
                                            uint uMode,
                                            uint uRate,
                                            uint uBitRate,
                                            uint uCameraNo,
                                            uint uMaxVideoStream,
                                            uint uViewID,
                                            uint uForward
                                            );

    /// <summary>
    /// Same signature as RenderAPI.SetEchoCancellationParam but bound to pgCapture.dll, so each
    /// library gets its own call.
    /// </summary>
    [DllImport(PATH, CallingConvention = CallingConvention.Cdecl)]
    public static extern void SetEchoCancellationParam(int iMobile,
                                                       int iRouteMode,
                                                       int iEchoSupLevel,
                                                       int iNoiseSupLevel,
                                                       int iVoiceDetLevel,
                                                       int iMuteGate
                                            );
    [DllImport(PATH, CallingConvention = CallingConvention.Cdecl)]
    public static extern int InitializeCaptureNode(string szUser, string szPwd, string szSvrAddr);

    [DllImport(PATH, CallingConvention = CallingConvention.Cdecl)]
    public static extern void setLiveEventCallback( CaptureAPI_callback.CaptureEvent eventCallback);

    [DllImport(PATH, CallingConvention = CallingConvention.Cdecl)]
    public static extern int RenderReject(string sRenID);

    /// <summary>
    /// bVideo and bAudio are 32-bit unsigned integers, not bool, so the caller picks the exact
    /// numeric value native code sees.
    /// </summary>
    [DllImport(PATH, CallingConvention = CallingConvention.Cdecl)]
    public static extern int RenderAccess(string sRenID, uint bVideo, uint bAudio);

    [DllImport(PATH, CallingConvention = CallingConvention.Cdecl)]
    public static extern int Start();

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
    public static extern void CleanCaptureNode();

    [DllImport(PATH, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint VideoSource(uint uCameraNo);

    [DllImport(PATH, CallingConvention = CallingConvention.Cdecl)]
    public static extern int NotifySend(string sMsg);

    [DllImport(PATH, CallingConvention = CallingConvention.Cdecl)]
    public static extern int MessageSend(string sData,string sRender);

    [DllImport(PATH, CallingConvention = CallingConvention.Cdecl)]
    public static extern int SvrRequest(string sData);

    /// <summary>
    /// ref string is passed as a pointer to a string pointer, and the string that pointer refers to
    /// after the call is converted back into strErrMsg.
    /// </summary>
    [DllImport(PATH, CallingConvention = CallingConvention.Cdecl)]
    public static extern void GetErrorMsg(int iErrType, ref string strErrMsg);
    }
  }
