// Stand-in for Microsoft App Center: nothing is sent anywhere; what the app gives it goes to the
// phone's log.
using System;
using System.Linq;
using Android.Util;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services) =>
            Log.Info("AppCenter", "started with " + string.Join(", ", services.Select(s => s.Name)));
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics { }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
        public static void TrackError(Exception exception) =>
            Log.Error("AppCenter", "tracked error " + exception.GetType().FullName + ": " + exception.Message);
    }
}
