using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace SOMEnterprise
{
    /// <summary>
    /// Events and handled errors sent to App Center.
    /// </summary>
    public static class VSAppCenter
    {
        public static void TrackEvent(string name, Dictionary<string, string> properties)
        {
            Analytics.TrackEvent(name, properties);
        }

        public static void TrackError(Exception e, Dictionary<string, string> properties)
        {
            Crashes.TrackError(e, properties);
        }
    }
}
