// Stand-in for the Android support libraries: AppCompat's activity, action bar and toolbar (v7),
// and ActivityCompat, ContextCompat and FileProvider (v4).
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using PhoneStandIn;

namespace Android.Support.V7.Widget
{
    public class Toolbar : Android.Views.ViewGroup
    {
        public Toolbar(Context context) : base(context) { }
    }
}

namespace Android.Support.V7.App
{
    public class ActionBar : Java.Lang.Object
    {
        readonly Activity activity;
        internal ActionBar(Activity activity) { this.activity = activity; }

        public string Title
        {
            get => activity.Title;
            set => activity.Title = value;
        }

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
    }

    public class AppCompatActivity : Activity
    {
        public ActionBar SupportActionBar { get; private set; }
        public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar) => SupportActionBar = new ActionBar(this);
    }
}

namespace Android.Support.V4.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) =>
            activity.RequestPermissions(permissions, requestCode);
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
    }

    public static class FileProvider
    {
        /// <summary>A content uri for the file; the authority must be a provider of the manifest.</summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            if (!Phone.Current.Manifest.Descendants("provider").Any(p => (string)p.Attribute(Phone.AndroidXml + "authorities") == authority))
                throw new ArgumentException("Couldn't find meta-data for provider with authority " + authority);
            return Android.Net.Uri.Parse("content://" + authority + "/root" + new Uri(file.AbsolutePath).AbsolutePath);
        }
    }
}
