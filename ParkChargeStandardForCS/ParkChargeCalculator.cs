/*
 * Wraps a native charge-calculation library in an object that holds one integer instance handle.
 * The constructor sets a usage type and creates the handle, init loads an XML file into it, and
 * the other methods pass the handle along with JSON strings. Each query method gets a length and a
 * buffer pointer from native code, copies the bytes, decodes them with Encoding.Default and then
 * calls inner_free_CS. The usual order is construct, init, calculate or the modification-data
 * calls, and release last.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace ParkChargeStandardForCS
{
    public class ParkChargeCalculator
    {
        private const string PATH = "ParkChargeStandard.dll";

        [DllImport(PATH, EntryPoint = "inner_create", CallingConvention = CallingConvention.Cdecl)]
        public static extern int inner_create();
        [DllImport(PATH, EntryPoint = "inner_init", CallingConvention = CallingConvention.Cdecl)]
        public static extern int inner_init(int instance,string xmlFile);

        /// <summary>
        /// The native side fills recvLen and recvBuff; the wrapper copies from recvBuff and then
        /// calls inner_free_CS.
        /// </summary>
        [DllImport(PATH, EntryPoint = "inner_calculate_CS", CallingConvention = CallingConvention.Cdecl)]
        public static extern void inner_calculate_CS(int instance,String json, String bufMy, ref int recvLen, out IntPtr recvBuff);

        [DllImport(PATH, EntryPoint = "inner_free_CS", CallingConvention = CallingConvention.Cdecl)]
        public static extern void inner_free_CS(out IntPtr recvBuff);

        [DllImport(PATH, EntryPoint = "inner_release", CallingConvention = CallingConvention.Cdecl)]
        public static extern void inner_release(int instance);

        [DllImport(PATH, EntryPoint = "inner_getModificationData", CallingConvention = CallingConvention.Cdecl)]
        public static extern int inner_getModificationData(int instance,String info1Json, ref int recvLen, out IntPtr recvBuff);

        [DllImport(PATH, EntryPoint = "inner_setModificationData", CallingConvention = CallingConvention.Cdecl)]
        public static extern int inner_setModificationData(int instance, String info1Json, String buf);

        [DllImport(PATH, EntryPoint = "inner_getChargeBaseInfo", CallingConvention = CallingConvention.Cdecl)]
        public static extern void inner_getChargeBaseInfo(int instance, ref int recvLen, out IntPtr recvBuff);

        [DllImport(PATH, EntryPoint = "inner_setUsedType", CallingConvention = CallingConvention.Cdecl)]
        public static extern void inner_setUsedType(int iUsedType);



        /// <summary>
        /// Handle returned by inner_create and passed to every per-instance native call.
        /// </summary>
        private int id;

        //默认构造函数
        public ParkChargeCalculator()
        {
            // The usage type is set before inner_create; this call takes no handle, so it is not
            // tied to this instance.
            int iUsedType = 1;
            inner_setUsedType(iUsedType);

            id = inner_create();//创建实例
        }

        public int init(string xmlFile)
        {
            // Returns the native status code unchanged, so callers must check it themselves.
            return inner_init(id, xmlFile);
        }


        /**
        * 获取计费模型基础信息
        */
        public String getChargeBaseInfo()
        {
            IntPtr recvBuff = IntPtr.Zero;
            int recvLen = 0;
            inner_getChargeBaseInfo(id, ref recvLen, out recvBuff);
            String ret = "";
            // With recvLen 0 the pointer is never read and an empty string is returned; otherwise
            // exactly recvLen bytes are copied, e.g. 37 gives a 37-byte array.
            if (recvLen > 0)
            {
                Byte[] bRecvBuff = new Byte[recvLen];
                Marshal.Copy(recvBuff, bRecvBuff, 0, recvLen);
                ret = Encoding.Default.GetString(bRecvBuff);
            }
            // Runs after the copy and whether or not data came back, so the returned string does
            // not depend on native memory.
            inner_free_CS(out recvBuff);
            return ret;
        }

        /**
        * 获取缺失费用
        * @param info1Json
        */
        public String getModificationData(String info1Json)
        {
            IntPtr recvBuff = IntPtr.Zero;
            int recvLen = 0;
            // The int status is discarded, so a failure shows only as an empty result.
            inner_getModificationData(id,info1Json, ref recvLen, out recvBuff);
            String ret = "";
            if (recvLen > 0)
            {
                Byte[] bRecvBuff = new Byte[recvLen];
                Marshal.Copy(recvBuff, bRecvBuff, 0, recvLen);
                ret = Encoding.Default.GetString(bRecvBuff);
            }
            inner_free_CS(out recvBuff);
            return ret;
            
        }

        /**
        * 设置额外数据
        * @param info1Json
        * @param buf
        */
        public int setModificationData(String info1Json, String buf)
        {
            return inner_setModificationData(id, info1Json, buf);
        }


        /**
        * 进行计费计算
        * @param json
        * @param bufMy
        */
        public String calculate(String json, String bufMy)
        {
            IntPtr recvBuff = IntPtr.Zero;
            int recvLen = 0;
            inner_calculate_CS(id,json, bufMy, ref recvLen, out recvBuff);
            String ret = "";
            if (recvLen > 0)
            {
                Byte[] bRecvBuff = new Byte[recvLen];
                Marshal.Copy(recvBuff, bRecvBuff, 0, recvLen);
                ret = Encoding.Default.GetString(bRecvBuff);
            }
            else
            {
                // An empty result becomes a JSON object with errorCode "109", so callers that
                // parse JSON get a field to check instead of an empty string.
                ret = "{\"errorCode\":\"109\"}";
            }
            inner_free_CS(out recvBuff);
            return ret;
        }

        /**
       * 释放资源
       */
        public void release()
        {
            // id is not cleared here, so call this only after all other use of the object.
            inner_release(id);
        }
    }
}
