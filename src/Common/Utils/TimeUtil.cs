using System;

namespace Common.Utils
{
    public static class TimeUtil
    {
        /// <summary>
        /// Unix time in seconds. A Local or Unspecified time is taken as local time.
        /// </summary>
        public static long GetTimestamp(DateTime time)
        {
            return new DateTimeOffset(time).ToUnixTimeSeconds();
        }
    }
}
