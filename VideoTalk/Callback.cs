/*
 * Declares the callback types that managed code passes to the native render and capture libraries,
 * which register them through RenderAPI and CaptureAPI. Each type is marked Cdecl so native code
 * calls it with the C calling convention. Any delegate instance handed over must stay referenced
 * in managed code, or the garbage collector can reclaim it while native code still holds the
 * pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace VideoTalk
{
  namespace RenderAPI_callback
  {
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int VideoOutOpen(uint uDevNO);
    /// <summary>
    /// lpData points to uDataSize bytes of unmanaged memory; a handler that needs the frame after
    /// it returns must copy those bytes, for example with Marshal.Copy.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void VideoOutImage(int iDevID, IntPtr lpData, UInt32 uDataSize, UInt32 uFormat, UInt32 uFlag, int iPosX, int iPosY, UInt32 uWidth, UInt32 uHeight, UInt32 uFillMode, UInt32 uRotate);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void VideoOutClose(UInt32 uDevNO);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void VideoOutClean(int iDevID);


    /// <summary>
    /// Returns an int to the native caller, the same type as the iDevID that AudioOutPlay and
    /// AudioOutClose receive.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int AudioOutOpen(uint uDevNO, uint uSampleBits, uint uSampleRate, uint uChannels, uint uPackBytes);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int AudioOutPlay(int iDevID, IntPtr lpData, UInt32 uDataSize, UInt32 uFormat);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void AudioOutClose(int iDevID);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void VideoOutEventProc( string sAction,string sData, string sRender);
  }

  namespace CaptureAPI_callback
  {
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int CaptureVideoOutOpen(uint uDevNO);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void CaptureVideoOutImage(int iDevID, IntPtr lpData, UInt32 uDataSize, UInt32 uFormat, UInt32 uFlag, int iPosX, int iPosY, UInt32 uWidth, UInt32 uHeight, UInt32 uFillMode, UInt32 uRotate);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void CaptureVideoOutClose(UInt32 uDevNO);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void CaptureVideoOutClean(int iDevID);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void CaptureEvent(string sAction, string sData, string sRender);
  }
}
