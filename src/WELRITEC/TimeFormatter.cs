using WELRITEC;
using UnityEngine;
using TelneTro;

namespace WELRITEC
{
    public static class TimeFormatter
    {
        // Format a time, given in hours, into a sctring that is HOURS H MINUTES M.
        public static string FormatTimeString(float timeInHours)
        {
            // The tag is itself the format text, with {0} for hours and {1} for minutes.
            string hmFormatString = LocalizationManager.Instance.GetStringByTag("{0}H {1}M");
            string dhmFormatString = GetDHMFormatString();

            var hours = Mathf.FloorToInt(timeInHours);
            // Minutes are truncated, not rounded. For example, 26.5 hours shows as 1 day, 2 hours
            // and 30 minutes.
            var minutes = (int)((timeInHours - Mathf.Floor(hours)) * 60);

            string formatted;
            if (hours >= 24)
            {
                var days = Mathf.FloorToInt(hours / 24.0f);
                hours = hours % 24;
                formatted = string.Format(dhmFormatString, days, hours, minutes);
            }
            else
            {
                formatted = string.Format(hmFormatString, hours, minutes);
            }

            return formatted;
        }

        // Format a time, given in seconds, into a sctring that is HOURS H MINUTES M.
        public static string FormatTimeString(int timeInSeconds)
        {
            string hmFormatString = LocalizationManager.Instance.GetStringByTag("{0}H {1}M");
            string dhmFormatString = GetDHMFormatString();

            var hours = timeInSeconds / 3600;
            var minutes = (timeInSeconds %3600) / 60;
            // This rounds to the nearest minute. For example, 3599 s gives 59 m plus a remainder
            // of 59 s, which becomes 60 m and then carries to 1 h 0 m.
            if (timeInSeconds % 60 >= 30){
                minutes += 1;
            }
            // The carry keeps minutes below 60 after rounding up.
            if (minutes >= 60){
                hours += 1;
                minutes -= 60;
            }

            string formatted;
            if (hours >= 24)
            {
                var days = Mathf.FloorToInt(hours / 24.0f);
                hours = hours % 24;
                formatted = string.Format(dhmFormatString, days, hours, minutes);
            }
            else
            {
                formatted = string.Format(hmFormatString, hours, minutes);
            }

            return formatted;
        }

        // Get the format string for DHM that uses the current language's format 
        public static string GetDHMFormatString()
        {
            // Get the format string depending on the current language
            string formatString = LocalizationManager.Instance.GetStringByTag("STATS_TIME_STRING_D_H_M");

            // The string will have %s1, %s2, and %s3 in it. Replace them with {0}, {1}, and {2}.
            formatString = formatString.Replace("%s1", "{0}");
            formatString = formatString.Replace("%s2", "{1}");
            formatString = formatString.Replace("%s3", "{2}");

            return formatString;
        }
    }

}
