/*
 * Time helpers and plate fuzzy matching. DateTimeHelper reads the local clock, formats timestamps
 * and renders a stay duration in days, hours and minutes. FuzzyMatchHelper builds every variant of
 * a plate with a chosen number of characters replaced by the SQL single-character wildcard, by
 * enumerating position combinations recursively.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorlaDex.Entities.Utility
{
    /// <summary>
    /// 时间：当前时间、停车时长文字
    /// </summary>
    public static class DateTimeHelper
    {
        public static DateTime CurrentTime
        {
            get { return DateTime.Now; }
        }

        public static string ConvertToTimeString(DateTime time)
        {
            return time.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary> 停车时长，如 "1天2小时3分" </summary>
        public static string GetStayTimes(DateTime start, DateTime end)
        {
            // A reversed or equal range counts as zero, so the text is then "0分".
            TimeSpan span = end > start ? end - start : TimeSpan.Zero;
            string text = "";
            if (span.Days > 0) text += span.Days + "天";
            // Hours are shown whenever days are shown, even if zero: 1 day 0 h 5 min gives
            // "1天0小时5分", while 0 days 0 h 5 min gives "5分".
            if (span.Days > 0 || span.Hours > 0) text += span.Hours + "小时";
            return text + span.Minutes + "分";
        }
    }

    /// <summary>
    /// 车牌模糊匹配
    /// </summary>
    public static class FuzzyMatchHelper
    {
        /// <summary>
        /// 相近车牌：允许 precision 个字符不同，不同的位置以 SQL 通配符 "_" 表示；precision 为 0 时只有原车牌
        /// </summary>
        public static List<string> GetFuzzyCarNo(string carNo, int precision)
        {
            List<string> result = new List<string>();
            if (string.IsNullOrEmpty(carNo))
            {
                return result;
            }
            // Precision is clamped to 0..length. For example, "AB1" with precision 1 gives "_B1",
            // "A_1" and "AB_". Precision 0 yields one empty combination, which returns the plate
            // itself.
            foreach (IEnumerable<int> positions in Combinations(carNo.Length, Math.Min(Math.Max(precision, 0), carNo.Length)))
            {
                char[] chars = carNo.ToCharArray();
                foreach (int i in positions) chars[i] = '_';
                result.Add(new string(chars));
            }
            // Distinct drops repeats, which only arise when the plate already holds underscores.
            return result.Distinct().ToList();
        }

        /// <summary>
        /// Yields each ascending k-element subset of start..n-1 in lexicographic order; i stops at
        /// n-k so enough positions remain for the rest.
        /// </summary>
        private static IEnumerable<IEnumerable<int>> Combinations(int n, int k, int start = 0)
        {
            if (k == 0)
            {
                yield return Enumerable.Empty<int>();
                yield break;
            }
            for (int i = start; i <= n - k; i++)
            {
                foreach (IEnumerable<int> rest in Combinations(n, k - 1, i + 1))
                {
                    yield return new[] { i }.Concat(rest);
                }
            }
        }
    }
}
