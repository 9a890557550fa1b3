/*
 * Shared helpers for view models. One dismisses the on-screen keyboard through a platform service.
 * Others read typed values out of JSON tokens, returning a default instead of throwing. The last
 * turns a fixed set of XML/HTML character entities back into plain characters. Every method
 * catches its own exceptions, so a caller always gets a value back and never learns whether a
 * failure happened.
 */
using System;
using Newtonsoft.Json.Linq;
using StudentApp.Helpers;
using StudentApp.Interfaces;
using StudentApp.Views;
using Xamarin.Forms;
using static StudentApp.SupportingFiles.Global;

namespace StudentApp.SupportingFiles
{
    public class Common
    {

        #region Button To Dismiss Keyboard
        /// <summary>
        /// Resolves the platform's IHideKeyBoard implementation through DependencyService; when no
        /// implementation is registered the lookup yields null and the call does nothing, and any
        /// exception from the platform side is swallowed.
        /// </summary>
        public void Dismiss()
        {
            try
            {
                var aDismiss = DependencyService.Get<IHideKeyBoard>();
                if (aDismiss != null)
                {
                    aDismiss.DismissKeyboard();
                }
            }
            catch (Exception ex)
            {

            }

        }
        #endregion

        #region Check Null
        /// <summary>
        /// SelectToken treats key as a JSON path; a path that matches nothing gives a null token,
        /// which casts to a null string, and any exception (for example a null data or a path
        /// matching several tokens) also returns null.
        /// </summary>
        public static string CheckNullValueForString(JToken data, string key)
        {
            try
            {
                return (string)data.SelectToken(key);
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// A missing or non-numeric token makes the cast to int throw, so the method returns 0; a
        /// caller cannot tell a stored 0 from an absent value, e.g. {"age":"x"} with key "age"
        /// yields 0.
        /// </summary>
        public static int CheckNullValueForInt(JToken data, string key)
        {
            try
            {
                return (int)data.SelectToken(key);
            }
            catch (Exception ex)
            {
                return 0;
            }
        }
        /// <summary>
        /// A missing or non-boolean token falls back to false.
        /// </summary>
        public static bool CheckNullValueForBool(JToken data, string key)
        {
            try
            {
                return (bool)data.SelectToken(key);
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// A missing or non-numeric token falls back to 0.
        /// </summary>
        public static double CheckNullValueForDouble(JToken data, string key)
        {
            try
            {
                return (double)data.SelectToken(key);
            }
            catch (Exception ex)
            {
                return 0;
            }
        }
        /// <summary>
        /// A missing or unparseable token falls back to the default DateTime, which is
        /// DateTime.MinValue.
        /// </summary>
        public static DateTime CheckNullValueForDateTime(JToken data, string key)
        {
            try
            {
                return (DateTime)data.SelectToken(key);
            }
            catch (Exception ex)
            {
                return new DateTime();
            }
        }
        #endregion

        #region Handle Special Characters

        /// <summary>
        /// Method to check and handle special characters in the input
        /// </summary>
        public static string HandleSpecialCharacters(string input)
        {
            try
            {
                // Null and empty input both come back as an empty string, never null.
                if (String.IsNullOrEmpty(input))
                {
                    return "";
                }
                else
                {
                    // "&amp;" is decoded first, so an entity written as "&amp;lt;" is decoded
                    // twice: "a &amp;lt; b" becomes "a &lt; b" and then "a < b".
                    input = input.Replace("&amp;", "&");
                    input = input.Replace("&lt;", "<");
                    input = input.Replace("&gt;", ">");
                    input = input.Replace("&apos;", "\'");
                    input = input.Replace("&quot;", "\"");
                    input = input.Replace("&#38;", "&");
                    input = input.Replace("&#39;", "\'");

                    return input;
                }
            }
            catch
            {
                return input;
            }
        }

        #endregion

    }
}
