/*
 * Shows a policy page in a WebView. The PolicyInfo from PolicyInfoHelper supplies the toolbar
 * title, and its Content is loaded as a URL. PolicyWebViewClientHelper loads each link the user
 * follows inside the same WebView instead of handing it to another app. The up arrow finishes the
 * activity.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Webkit;
using TelbeLia.Utils;

namespace TelbeLia
{
    [Activity(Label = "PolicyWebViewActivity")]
    public class PolicyWebViewActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.policywebview);

            var policyInfo = PolicyInfoHelper.GetPolicyInfo(this);

            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.Title = policyInfo.Title;

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            WebView wv = FindViewById<WebView>(Resource.Id.youyuanOutLook);
            // Set before LoadUrl so the client already handles navigation away from the first
            // page.
            wv.SetWebViewClient(new PolicyWebViewClientHelper());
            wv.LoadUrl(policyInfo.Content);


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

    class PolicyWebViewClientHelper : WebViewClient
    {
        public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
        {
            var url = request.Url;
            // A request without a URL is left to the WebView's default handling.
            if (url == null)
            {
                return false;
            }

            // Loading the URL here and returning true tells the WebView the navigation is handled,
            // so it is not passed to a browser.
            view.LoadUrl(url.ToString());
            return true;
        }
    }
}
