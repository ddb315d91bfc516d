/*
 * Portrait full-screen splash that starts App Center analytics and crash reporting, loads
 * configuration and shows the startup layout, then after 1.5 seconds opens MainActivity when a
 * domain file exists and lists at least one domain, otherwise SettingsActivity.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Content.PM;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace TelbeLia
{
    [Activity(Theme = "@android:style/Theme.NoTitleBar.Fullscreen", ScreenOrientation = ScreenOrientation.Portrait)]
    class StartupActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            AppCenter.Start("APPCENTER_APP_SECRET", typeof(Analytics), typeof(Crashes));
            ConfigHelper.InitConfig(BaseContext);
            SetContentView(Resource.Layout.StartupLayout);
            // The local Run function captures mFileHelper, so the file is checked only when the
            // delay ends, not here.
            FileHelper mFileHelper = new FileHelper(BaseContext, FileHelper.FILENAME);
            // Run fires after 1500 ms on this thread's looper, so the startup layout stays visible
            // that long; it does nothing once the user has left with Back.
            new Handler().PostDelayed(Run, 1500);
            void Run()
            {
                if (IsFinishing)
                {
                    return;
                }
                Intent intent;
                // A missing file and an empty list both lead to settings; for example, a file
                // holding zero domains opens SettingsActivity.
                if (mFileHelper.IsDomainFileExist())
                {
                    if (mFileHelper.ReadDomainsXml().Count > 0)
                    {
                        intent = new Intent(this, typeof(MainActivity));
                    }
                    else
                    {
                        intent = new Intent(this, typeof(SettingsActivity));
                    }
                }
                else
                {
                    intent = new Intent(this, typeof(SettingsActivity));
                }
                StartActivity(intent);
                // Finishing removes the splash from the back stack, so Back from the next screen
                // does not return here.
                Finish();
            }
        }
    }
}
