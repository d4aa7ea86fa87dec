/*
 * Makes handle-free native calls on an XML charge standard: it validates the standard and reads
 * its description as text. Results come back through the same length-plus-buffer exchange as the
 * calculator, with inner_free_CS called after each copy. The constructor only sets usage type 1.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace ParkChargeStandardForCS
{
    public class ParkChargeStandardInfo
    {
        private const string myPath = "ParkChargeStandard.dll";

        [DllImport(myPath, EntryPoint = "inner_getParkChargeStandardInfo", CallingConvention = CallingConvention.Cdecl)]
        public static extern void inner_getParkChargeStandardInfo(string xml, ref int recvLen, out IntPtr recvBuff);

        [DllImport(myPath, EntryPoint = "inner_free_CS", CallingConvention = CallingConvention.Cdecl)]
        public static extern void inner_free_CS(out IntPtr recvBuff);

        [DllImport(myPath, EntryPoint = "inner_validate", CallingConvention = CallingConvention.Cdecl)]
        public static extern int inner_validate(string xml);
        [DllImport(myPath, EntryPoint = "inner_setUsedType", CallingConvention = CallingConvention.Cdecl)]
        public static extern void inner_setUsedType(int iUsedType);


        public ParkChargeStandardInfo()
        {
            int iUsedType = 1;
            // Runs before validate or getParkChargeStandardInfo can be called on this object.
            inner_setUsedType(iUsedType);
        }


        public string getVersion()
        {
            // A fixed string; the native library is not consulted.
            string version = "1.1.2.0";
            return version;
        }

        public int validate(String xmlFile)
        {
            // The native result is passed straight through, and no instance handle is involved.
            return inner_validate(xmlFile);
        }

        public String getParkChargeStandardInfo(string xml)
        {
            IntPtr recvBuff = IntPtr.Zero;
            int recvLen = 0;
            inner_getParkChargeStandardInfo(xml, ref recvLen, out recvBuff);
            String ret = "";
            // A zero length gives an empty string rather than an error, so callers cannot tell
            // failure from no data.
            if (recvLen > 0)
            {
                Byte[] bRecvBuff = new Byte[recvLen];
                Marshal.Copy(recvBuff, bRecvBuff, 0, recvLen);
                ret = Encoding.Default.GetString(bRecvBuff);
            }
            inner_free_CS(out recvBuff);
            return ret;

        }
    }
}
