using System;
using System.Globalization;

namespace EvnoTia.Common
{
    public static class DateTimeFuncs
    {
        /// <summary>
        /// The date at midnight as the text of an OData datetime literal, e.g. 5 March 2024 15:20
        /// gives "2024-03-05T00:00:00".
        /// </summary>
        public static string FormatDateTimeToODataDateString(DateTime TheDateTime)
        {
            return TheDateTime.Date.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}
