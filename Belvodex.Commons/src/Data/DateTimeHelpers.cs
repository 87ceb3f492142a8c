using System;
using Belvodex.Gettext.Utilities;

namespace Belvodex.Commons.Data
{
    /// <summary>
    /// Conversions from Unix timestamps and remaining-time texts. Every time is UTC.
    /// </summary>
    public static class DateTimeHelpers
    {
        /// <summary>
        /// Converts Unix seconds to a UTC <see cref="DateTime" />.
        /// </summary>
        public static DateTime CreateFromUnixTimestamp(long timestamp)
        {
            return DateTimeOffset.FromUnixTimeSeconds(timestamp).UtcDateTime;
        }

        /// <summary>
        /// Converts Unix seconds to a UTC <see cref="DateTime" />; null stays null.
        /// </summary>
        public static DateTime? CreateFromUnixTimestamp(long? timestamp)
        {
            return timestamp.HasValue ? CreateFromUnixTimestamp(timestamp.Value) : (DateTime?)null;
        }

        /// <summary>
        /// Whole seconds until <paramref name="utcTime" />, 0 once it has passed.
        /// </summary>
        public static int GetSecondsRemaining(DateTime utcTime)
        {
            return (int)Math.Min(int.MaxValue, GetTimeRemaining(utcTime).TotalSeconds);
        }

        /// <summary>
        /// Time left until <paramref name="utcTime" /> in the largest whole unit: days, else hours, else minutes.
        /// Item1 is the amount, Item2 the translated unit label.
        /// </summary>
        public static Tuple<int, string> GetTimeRemainingStringAndValue(DateTime utcTime)
        {
            TimeSpan remaining = GetTimeRemaining(utcTime);
            if (remaining.TotalDays >= 1)
            {
                return CreateValueAndUnit((int)remaining.TotalDays, "day", "days");
            }

            return remaining.TotalHours >= 1
                ? CreateValueAndUnit((int)remaining.TotalHours, "hour", "hours")
                : GetTimeRemainingMinutesStringAndValue(utcTime);
        }

        /// <summary>
        /// Whole minutes left until <paramref name="utcTime" /> and the translated unit label.
        /// </summary>
        public static Tuple<int, string> GetTimeRemainingMinutesStringAndValue(DateTime utcTime)
        {
            return CreateValueAndUnit((int)Math.Min(int.MaxValue, GetTimeRemaining(utcTime).TotalMinutes), "minute", "minutes");
        }

        private static TimeSpan GetTimeRemaining(DateTime utcTime)
        {
            TimeSpan remaining = utcTime - DateTime.UtcNow;
            return remaining > TimeSpan.Zero ? remaining : TimeSpan.Zero;
        }

        private static Tuple<int, string> CreateValueAndUnit(int value, string singular, string plural)
        {
            return Tuple.Create(value, Translator.TranslateNum(singular, plural, value));
        }
    }
}
