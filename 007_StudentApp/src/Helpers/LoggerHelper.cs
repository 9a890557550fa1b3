/*
 * Thin wrappers over App Center Crashes and Analytics. All four methods catch and discard their
 * own exceptions, so reporting a crash or event cannot throw into the caller.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using StudentApp.Helpers;
using System.Collections.Generic;
using StudentApp.SupportingFiles;

namespace StudentApp.Helpers
{
    public static class LoggerHelper
    {

        /// <summary>
        /// Extension form, callable as ex.LogException(). TimeTableModel.cs calls it in the plain
        /// static form.
        /// </summary>
        public static void LogException(this Exception exc){
            try
            {
                Crashes.TrackError(exc);
            }catch(Exception)
            {
            }
        }

        public static void LogException(Exception exc, Dictionary<string,string> properties)
        {
            try
            {
                // Adds Message, StackTrace and Source to the caller's own dictionary, and only
                // where the caller has not already supplied them. A null dictionary throws at this
                // line, and the error is then dropped without being tracked.
                if (!properties.ContainsKey("Message"))
                    properties.Add("Message", exc.Message);

                if (!properties.ContainsKey("StackTrace"))
                    properties.Add("StackTrace", exc.StackTrace);

                if (!properties.ContainsKey("Source"))
                    properties.Add("Source", exc.Source);

                Crashes.TrackError(exc,properties);
            }
            catch (Exception)
            {
            }
        }

        public static void TrackEvent(string message)
        {
            try
            {
                Analytics.TrackEvent(message);
            }
            catch (Exception)
            {
            }
        }

        public static void TrackEvent(string message, Dictionary<string,string> properties)
        {
            try
            {
                Analytics.TrackEvent(message, properties);
            }
            catch (Exception)
            {
            }
        }
    }
}
