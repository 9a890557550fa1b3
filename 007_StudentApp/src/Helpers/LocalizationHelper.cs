/*
 * Turns English day names into the current UI language through LocalizationResourceManager
 * lookups. GetLocalizedDayString maps a whole full day name. GetLocalizedShortDayString swaps only
 * the leading three-letter abbreviation inside a longer string. Model getters in Clubs.cs and
 * SubjectsDetailDataModel.cs call these on every read, so the text follows the current culture
 * without storing a translated copy.
 */
using System;
using Xamarin.CommunityToolkit.Helpers;

namespace StudentApp.Helpers
{
    public static class LocalizationHelper
    {
        public static string GetLocalizedDayString(string day)
        {
            // Null or empty input is returned unchanged, so callers can pass fields that were
            // never set.
            if (string.IsNullOrEmpty(day))
                return day;

            // Matching ignores case, so "Monday", "MONDAY" and "monday" all reach the same
            // resource key. Any other text, including an already translated name, is returned as
            // given.
            switch (day.ToLower())
            {
                case "monday":
                    return LocalizationResourceManager.Current["Common_Monday"];
                case "tuesday":
                    return LocalizationResourceManager.Current["Common_Tuesday"];
                case "wednesday":
                    return LocalizationResourceManager.Current["Common_Wednesday"];
                case "thursday":
                    return LocalizationResourceManager.Current["Common_Thursday"];
                case "friday":
                    return LocalizationResourceManager.Current["Common_Friday"];
                case "saturday":
                    return LocalizationResourceManager.Current["Common_Saturday"];
                case "sunday":
                    return LocalizationResourceManager.Current["Common_Sunday"];
                default:
                    return day;
            }
        }

        public static string GetLocalizedShortDayString(string day)
        {
            if (string.IsNullOrEmpty(day))
                return day;

            // Only the first space-separated token is examined. For "Tue 10:30" that token is
            // "Tue", and the rest of the string is left alone.
            var arr = day.Split(' ');
            if (arr.Length == 0)
                return day;

            var firstValue = arr[0];
            switch (firstValue.ToLower())
            {
                case "mon":
                    // Replace swaps every occurrence of the token's exact text in the whole
                    // string. "Mon 09:00" becomes the localized short Monday followed by " 09:00".
                    return day.Replace(firstValue, LocalizationResourceManager.Current["Common_Mon"]);
                case "tue":
                    return day.Replace(firstValue, LocalizationResourceManager.Current["Common_Tue"]);
                case "wed":
                    return day.Replace(firstValue, LocalizationResourceManager.Current["Common_Wed"]); ;
                case "thu":
                    return day.Replace(firstValue, LocalizationResourceManager.Current["Common_Thu"]); ;
                case "fri":
                    return day.Replace(firstValue, LocalizationResourceManager.Current["Common_Fri"]); ;
                case "sat":
                    return day.Replace(firstValue, LocalizationResourceManager.Current["Common_Sat"]); ;
                case "sun":
                    return day.Replace(firstValue, LocalizationResourceManager.Current["Common_Sun"]); ;
                default:
                    return day;
            }
        }
    }
}
