/*
 * Sets up Serilog to send events to Application Insights as traces, and logs REST responses
 * through that logger. Init must run before LogWebServiceResponse, because both use the static
 * Log.Logger. Each event is stamped with Application "VLE". Through AccountEnricher, each event
 * also gets the selected user's school, login name and id, read from Global when the event is
 * written. Errors inside logging are logged again as errors, not thrown.
 */
using Microsoft.ApplicationInsights.Extensibility;
using Newtonsoft.Json;
using RestSharp;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using StudentApp.SupportingFiles;
using System;

namespace StudentApp.Helpers
{
    public static class LogHelper
    {
        public static void Init()
        {
            var telemetryConfiguration = new TelemetryConfiguration("YOUR_APPINSIGHTS_INSTRUMENTATION_KEY");

            // The minimum level is Information, so Verbose events are discarded. Under this
            // configuration, LogWebServiceResponse calls with isInformation false write nothing.
            Log.Logger = new LoggerConfiguration()
              .MinimumLevel.Information()
              .Enrich.With(new AccountEnricher())
              .Enrich.WithProperty("Application", "VLE")
              .WriteTo.ApplicationInsights(telemetryConfiguration, TelemetryConverter.Traces)
              .CreateLogger();
        }

        public static void LogWebServiceResponse(IRestResponse response, bool isInformation = false)
        {
            try
            {
                //First Clear Authorization from Request
                var authorizationParameter = response.Request.Parameters.Find(x => x.Name == "Authorization");
                // The Authorization value is blanked on the request's own parameter before the
                // parameters are attached below. This keeps the header value out of the logged
                // RequestParameters.
                if (authorizationParameter != null)
                {
                    authorizationParameter.Value = "";
                }

                var logObj = Log.Logger.ForContext("ResourceUri", response.ResponseUri.AbsoluteUri);

                // For the "/proxy/token" path the request parameters and response body are left
                // off the event. Every other path attaches both.
                if (response.ResponseUri.AbsolutePath != "/proxy/token")
                {
                    logObj = logObj.ForContext("RequestParameters", response.Request.Parameters)
                        .ForContext("Content", response.Content);
                }

                // The flag only chooses the level. The message template and the properties are the
                // same either way.
                if (isInformation)
                {
                    logObj.Information("{@HttpMethod} - {@StatusCode} - {@ResourcePath}", response.Request.Method,
                           response.StatusCode,
                           response.ResponseUri.AbsolutePath);

                }
                else
                {
                    logObj.Verbose("{@HttpMethod} - {@StatusCode} - {@ResourcePath}", response.Request.Method,
                          response.StatusCode,
                          response.ResponseUri.AbsolutePath);
                }


            }
            catch (Exception ex)
            {
                // Any exception, such as a response with no Request or ResponseUri, is logged as
                // an error and not rethrown.
                Log.Logger.Error(ex, "LogWebServiceResponse Failed");
            }
        }

        /// <summary>
        /// Adds user identity properties to every event. AddPropertyIfAbsent keeps any property of
        /// the same name already on the event. When no user is selected, no user properties are
        /// added.
        /// </summary>
        private class AccountEnricher : ILogEventEnricher
        {
            public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
            {
                try
                {
                    if (Global.SelectedUserDetailModel != null)
                    {
                        logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("SchoolId", Global.SelectedUserDetailModel.SchoolId));
                        logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("LoginName", Global.SelectedUserDetailModel.LoginName));
                        logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("UserId", Global.SelectedUserDetailModel.Id));
                    }
                }
                catch (Exception ex)
                {
                    Log.Logger.Error(ex, "AccountEnricher Failed");
                }
            }
        }
    }
}
