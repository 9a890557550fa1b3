// Stand-in for Microsoft.AppCenter (with .Crashes and .Analytics): there is no App Center service
// here, so Start, error reports and events are written to the Serilog log.
using System;
using System.Collections.Generic;
using System.Linq;
using Serilog;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
            Log.Information("AppCenter started with {Services}", string.Join(", ", services.Select(s => s.Name)));
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            Log.Error(exception, "AppCenter error {Properties}", properties ?? new Dictionary<string, string>());
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            Log.Information("AppCenter event {EventName} {Properties}", name, properties ?? new Dictionary<string, string>());
        }
    }
}
