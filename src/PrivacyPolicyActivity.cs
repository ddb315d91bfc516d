/*
 * Shows the privacy policy screen; OnCreate does nothing beyond inflating PrivacyPolicyLayout, so
 * the text lives there.
 */
using Android.App;
using Android.OS;

namespace TelbeLia
{
    [Activity(Label = "PrivacyPolicyActivity")]
    public class PrivacyPolicyActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.PrivacyPolicyLayout);
        }
    }
}
