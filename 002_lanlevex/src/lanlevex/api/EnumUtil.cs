/*
 * Returns every value of enum type T, already cast to T, ordered by underlying numeric value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace lanlevex.api
{
    public static class EnumUtil
    {
        public static IEnumerable<T> GetValues<T>()
        {
            return Enum.GetValues(typeof(T)).Cast<T>();
        }
    }
}
