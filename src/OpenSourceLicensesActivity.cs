/*
 * Shows the open source licenses screen; OnCreate only inflates OpenSourceLicensesLayout, so all
 * content comes from that layout.
 */
using Android.OS;
using Android.App;
using Android.Webkit;

namespace TelbeLia
{
    [Activity(Label = "OpenSourceLicensesActivity")]
    public class OpenSourceLicensesActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.OpenSourceLicensesLayout);
        }
    }
}
