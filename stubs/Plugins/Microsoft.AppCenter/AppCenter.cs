// Stand-in for Microsoft.AppCenter with Analytics, Crashes and Distribute (not served here): it
// records what the app starts and sets, and sends nothing anywhere.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    public enum LogLevel { Verbose, Debug, Info, Warn, Error, Assert, None }

    public static class AppCenter
    {
        public static List<Type> StartedServices { get; } = new List<Type>();
        public static LogLevel LogLevel { get; set; } = LogLevel.Assert;

        public static void Start(string appSecret, params Type[] services) => StartedServices.AddRange(services);
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics { }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes { }
}

namespace Microsoft.AppCenter.Distribute
{
    public class Distribute
    {
        public static bool Enabled { get; private set; } = true;

        public static Task SetEnabledAsync(bool enabled)
        {
            Enabled = enabled;
            return Task.CompletedTask;
        }
    }
}
