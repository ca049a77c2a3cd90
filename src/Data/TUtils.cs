/*
 * Static helpers for date differences and length-limited display text.
 */
using System;

namespace ContacterBook.Data
{
    public class TUtils
    {
        public TUtils()
        {
        }

        public static int subDateDays(DateTime date1, DateTime date2)
        {
            return (date1 - date2).Days;
        }
        /// <summary>
        /// A longer string keeps len-1 chars plus an ellipsis, so "abcdef" with len 4 gives "abc…".
        /// </summary>
        public static string StringLimitTo(string str, int len)
        {
            if (str.Length > len)
            {
                return str.Substring(0, len - 1) +"…";
            }
            return str;
        }
    }
}
