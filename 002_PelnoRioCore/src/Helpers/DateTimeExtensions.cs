using System;

namespace PelnoRio.Core.Helpers
{
    using MvvmCross;

    [Preserve(AllMembers = true)]
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Time of day cut to whole minutes: 14:35:48 becomes 14:35.
        /// </summary>
        public static TimeSpan GetTimeOfDayWithoutSecond(this DateTime value) =>
            new TimeSpan(value.Hour, value.Minute, 0);
    }
}
