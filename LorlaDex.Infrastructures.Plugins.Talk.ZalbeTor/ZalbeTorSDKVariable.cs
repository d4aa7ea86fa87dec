/*
 * Cdecl callback signature that is passed to SetSDKStatusCb for native status reports.
 */
using System.Runtime.InteropServices;

namespace LorlaDex.Infrastructures.Plugins.Talk.ZalbeTor
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void VIDEO_TALK_STATUS_CB(int statusCode, string sessionId, string deviceId, bool userData);
}
