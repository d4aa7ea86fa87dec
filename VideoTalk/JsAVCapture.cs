/*
 * Copies a native event payload, given as a pointer and a byte count, into a managed array and
 * decodes it as text.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace VideoTalk
  {
  public class JsAVCapture
    {

    private void pgCaptureEventProc(uint lpuEvent, IntPtr lpszData, uint uDataSize, uint lpuParam, string lpszRender)
      {
      // A zero size skips the copy, leaving lpszData unread.
      if(uDataSize > 0)
        {
        byte[] arr_bytes = new byte[uDataSize];
        Marshal.Copy(lpszData, arr_bytes, 0, (int)uDataSize);
        //1.array to string
        string strBuPack = Encoding.Default.GetString(arr_bytes);
        }
      }
    }

  }
