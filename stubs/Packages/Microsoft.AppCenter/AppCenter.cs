// Stand-in for the Microsoft.AppCenter packages (not served by NuGet here): prints one line per call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
            Console.WriteLine("[AppCenter] Start " + string.Join(", ", services.Select(s => s.Name)));
        }

        internal static void Print(string call, IDictionary<string, string> properties)
        {
            var values = properties == null || properties.Count == 0 ? "" : " " + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value));
            Console.WriteLine("[AppCenter] " + call + values);
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            AppCenter.Print("TrackEvent " + name, properties);
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            AppCenter.Print("TrackError " + exception.GetType().Name + ": " + exception.Message, properties);
        }
    }
}
