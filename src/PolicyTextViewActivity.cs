/*
 * Shows a policy as plain text. PolicyInfoHelper.GetPolicyInfo, given this activity, whose intent
 * carries the PolicyTypeStr extra from the caller, supplies the toolbar title and the body text.
 * The up arrow finishes the activity.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using TelbeLia.Utils;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace TelbeLia
{
    [Activity(Label = "PolicyTextViewActivity")]
    public class PolicyTextViewActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.policytextview);

            PolicyInfo info = PolicyInfoHelper.GetPolicyInfo(this);

            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            // Has to come before any use of SupportActionBar.
            SetSupportActionBar(toolbar);
            SupportActionBar.Title = info.Title;

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            TextView tv = FindViewById<TextView>(Resource.Id.privacyPolicyContent);
            // BufferType.Normal displays the text as-is, without spans or editing.
            tv.SetText(info.Content, TextView.BufferType.Normal);
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
