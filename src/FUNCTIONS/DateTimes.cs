/*
 * Writes and reads timestamps in one fixed invariant pattern, so stored values read the same under
 * any culture. Parsing tries that pattern first, then a general parse, and finally falls back to
 * DateTime.MinValue.
 */
using System;
using System.Globalization;

namespace DorsaVio.Functions
{
    public static class DateTimes
    {
        private const string __format = "yyyy-MM-dd HH:mm:ss";

        public static string _getFormatDateTime()
        {
            return _getFormatDateTime(DateTime.Now);
        }

        public static string _getFormatDateTime(DateTime dateTime)
        {
            return dateTime.ToString(__format, CultureInfo.InvariantCulture);
        }

        public static DateTime _getFormatDateTime(string dateTime)
        {
            DateTime result;
            // The fallback parse uses the current culture, so locally formatted dates are accepted
            // as well. Null fails both parses and gives MinValue.
            if (!DateTime.TryParseExact(dateTime, __format, CultureInfo.InvariantCulture, DateTimeStyles.None, out result) && !DateTime.TryParse(dateTime, out result))
            {
                result = DateTime.MinValue;
            }
            return result;
        }

        public static DateTime _getFormatDate(string date)
        {
            return _getFormatDateTime(date).Date;
        }
    }
}
