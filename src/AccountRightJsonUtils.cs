/*
 * Turns a date into a single-quoted yyyy-MM-dd string. It serialises with Json.NET's ISO converter
 * and then swaps the surrounding double quotes for single ones.
 */
using System;
using Newtonsoft.Json;

namespace EvnoTia.ARScan.Data.AccountRightDBLib
{
    public class AccountRightJsonUtils
    {
        public static string ReplaceDoubleQuotesWithSingle(string InStr)
        {
            // Replace " with '.

            // Strip out the double quotes in the date.
            InStr = InStr.Substring(1, InStr.Length - 2);

            // Replace them with single quotes.
            InStr = String.Format("'{0}'", InStr);

            return InStr;
        }

        public static string DateTimeToJsonString(DateTime InDateTime)
        {
            Newtonsoft.Json.Converters.IsoDateTimeConverter TheConverter = new Newtonsoft.Json.Converters.IsoDateTimeConverter();
            // The time part is dropped, so any two times on the same day give the same string.
            TheConverter.DateTimeFormat = "yyyy-MM-dd";

            return ReplaceDoubleQuotesWithSingle(JsonConvert.SerializeObject(InDateTime, Newtonsoft.Json.Formatting.None, TheConverter));
        }

    }
}
