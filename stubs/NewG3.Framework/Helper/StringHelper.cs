// 替身：厂家框架 NewG3.Framework 的 StringHelper（原库不可得）。
using System;
using System.Threading;

namespace NewG3.Framework.Helper
{
    public static class StringHelper
    {
        private static long m_sequence;

        /// <summary> 唯一编号：前缀 + 时间（到毫秒）+ 4 位递增序号 </summary>
        public static string GetUniqueId(string prefix)
        {
            long sequence = Interlocked.Increment(ref m_sequence) % 10000;
            return string.Format("{0}{1:yyyyMMddHHmmssfff}{2:D4}", prefix, DateTime.Now, sequence);
        }
    }
}
