/*
 * Collapses each run of separator characters into one copy of newVal and drops runs at either end,
 * so "a,,b," with ',' and "-" gives "a-b".
 */
using System;
using System.Linq;
namespace MaskedEntry.Library
{
    public static class Exts
    {
        public static string Replace(this string s, char[] separators, string newVal)
        {
            var temp = s.Split(separators, StringSplitOptions.RemoveEmptyEntries);
            return String.Join(newVal, temp);

        }
    }
}
