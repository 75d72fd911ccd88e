using System;

namespace Core
{
    public static class DateTimeExtensions
    {
        private static readonly DateTime s_Epoch = new DateTime(1970, 1, 1);

        /// <summary>
        /// Seconds since 1970-01-01 of the clock reading as it stands (its Kind is ignored), so two
        /// readings of the same clock compare and subtract as seconds.
        /// </summary>
        public static double TotalSeconds(this DateTime time)
        {
            return (time - s_Epoch).TotalSeconds;
        }
    }
}
