/*
 * Shows one site from a stored list in a JavaScript-enabled WebView and lets the user switch to
 * another listed site or leave for SettingsActivity. The start page comes from the launching
 * intent's extras when present, else from the list FileHelper reads; a switch rewrites the
 * last-visit flags and saves the list so later starts reopen that site. Page file inputs wait on
 * the static uploadmsg callback, which ReturnUploadFiles answers once with the photographed,
 * picked or no files. TryCall and OnRequestPermissionsResult share callUri so a call held back for
 * CALL_PHONE is placed once the user grants it.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Webkit;
using Android.Widget;
using TelbeLia.Model;
using TelbeLia.Utils;
using System.Collections.Generic;
using System.Linq;
using AlertDialog = Android.App.AlertDialog;
using Toolbar = Android.Support.V7.Widget.Toolbar;
using Uri = Android.Net.Uri;

namespace TelbeLia
{
    /// <summary>
    /// Shows one site full screen in a WebView: the "domain" extra, else the last visited site,
    /// else the first in domains.xml.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : AppCompatActivity
    {
        /// <summary>
        /// The page's file input waiting for files; set by WebChromeClientHelper, answered once.
        /// </summary>
        public static IValueCallback uploadmsg;

        WebView webView;
        FileHelper fileHelper;
        List<DomainListModel> domainlist;
        /// <summary>
        /// The number from the latest TryCall that had to ask for permission. It stays set after a
        /// refusal until the next TryCall replaces it.
        /// </summary>
        Uri callUri;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_main);
            SetSupportActionBar(FindViewById<Toolbar>(Resource.Id.toolbar));

            webView = FindViewById<WebView>(Resource.Id.webview);
            webView.Settings.JavaScriptEnabled = true;
            webView.SetWebViewClient(new WebViewClientHelper(this, FindViewById<RelativeLayout>(Resource.Id.progressbar_container)));
            webView.SetWebChromeClient(new WebChromeClientHelper(this, this));
            webView.SetDownloadListener(new DownloadListener(this));

            fileHelper = new FileHelper(BaseContext, FileHelper.FILENAME);
            domainlist = fileHelper.ReadDomainsXml();

            FindViewById<ImageButton>(Resource.Id.switch_domain).Click += (s, e) => ShowSwitchDomainMenu();
            // The only way back to the site list once a site exists; this screen is finished as
            // SettingsActivity finishes when it opens this one.
            FindViewById<ImageButton>(Resource.Id.btn_settings).Click += (s, e) =>
            {
                StartActivity(new Intent(this, typeof(SettingsActivity)));
                Finish();
            };

            // An intent with a "domain" extra overrides the stored flags. A missing "domainname"
            // extra sets a null toolbar title.
            var url = Intent.GetStringExtra("domain");
            if (url != null)
            {
                LoadDomain(url, Intent.GetStringExtra("domainname"));
            }
            else
            {
                // If several entries are marked, the first marked one wins. With none marked,
                // entry 0 is used, so an empty list makes this index throw.
                var domain = domainlist.FirstOrDefault(d => d.IsLastVisit) ?? domainlist[0];
                LoadDomain(domain.Url, domain.Name);
            }
        }

        void LoadDomain(string url, string name)
        {
            SupportActionBar.Title = name;
            webView.LoadUrl(url);
        }

        void ShowSwitchDomainMenu()
        {
            new AlertDialog.Builder(this).SetAdapter(new SwitchDomainAdapter(this, domainlist), (s, e) =>
            {
                // Clearing every flag before setting one leaves exactly one entry marked; for
                // example, choosing row 2 leaves only domainlist[2] flagged. Saving before loading
                // means a later start without extras reopens this site.
                foreach (var domain in domainlist)
                {
                    domain.IsLastVisit = false;
                }
                domainlist[e.Which].IsLastVisit = true;
                fileHelper.SaveDomainsXML(domainlist);
                LoadDomain(domainlist[e.Which].Url, domainlist[e.Which].Name);
            }).Show();
        }

        /// <summary>
        /// Calls at once when CALL_PHONE is granted; otherwise asks for it and calls once granted.
        /// </summary>
        public void TryCall(Uri uri)
        {
            if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.CallPhone) == Permission.Granted)
            {
                StartActivity(new Intent(Intent.ActionCall, uri));
                return;
            }
            // Kept because the answer arrives later in OnRequestPermissionsResult, which retries
            // TryCall with it.
            callUri = uri;
            ActivityCompat.RequestPermissions(this, new[] { Android.Manifest.Permission.CallPhone }, RunTimePermissionHelper.CallPhoneRequestCode);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // An empty grantResults array counts as a refusal, as does any single denied
            // permission in the request.
            bool granted = grantResults.Length > 0 && grantResults.All(r => r == Permission.Granted);
            if (requestCode == RunTimePermissionHelper.CameraAndExternalStoragePermissionRequestCode)
            {
                if (granted)
                {
                    RunTimePermissionHelper.TakeAPicture(this, RequestOperationType.PickPhotoRequestFromNative);
                    return;
                }
                // On refusal the page's file input still gets an answer, an empty array, so it is
                // not left waiting.
                Toast.MakeText(this, Resources.GetString(Resource.String.err_camera_no_permission), ToastLength.Long).Show();
                ReturnUploadFiles(new Uri[] { });
            }
            else if (requestCode == RunTimePermissionHelper.CallPhoneRequestCode && granted)
            {
                TryCall(callUri);
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            var operation = (RequestOperationType)requestCode;
            var files = new List<Uri>();
            if (operation == RequestOperationType.PickPhotoRequestFromNative)
            {
                if (resultCode == Result.Ok)
                {
                    // The photo is read from PhotoHelper's CurrentPhotoFile rather than from data,
                    // which is not looked at for this operation.
                    files.Add(Uri.FromFile(new PhotoHelper(this).CurrentPhotoFile));
                }
            }
            else if (operation == RequestOperationType.SelectPhotoRequestFromNative || operation == RequestOperationType.SelectFilesRequestFromNative)
            {
                // Several picked files arrive in ClipData and a single one in Data, so ClipData is
                // tried first. A cancel or an empty result leaves files empty, and the page gets
                // an empty array.
                if (resultCode == Result.Ok && data?.ClipData != null)
                {
                    for (int index = 0; index < data.ClipData.ItemCount; index++)
                    {
                        files.Add(data.ClipData.GetItemAt(index).Uri);
                    }
                }
                else if (resultCode == Result.Ok && data?.Data != null)
                {
                    files.Add(data.Data);
                }
            }
            else
            {
                // CallThirdPartRequestCode: the other app has nothing to hand back.
                return;
            }

            ReturnUploadFiles(files.ToArray());
        }

        /// <summary>
        /// Nulling the callback after use means a second result cannot answer the same chooser.
        /// With nothing waiting, the call does nothing.
        /// </summary>
        void ReturnUploadFiles(Uri[] files)
        {
            uploadmsg?.OnReceiveValue(files);
            uploadmsg = null;
        }

        public override void OnBackPressed()
        {
            if (webView.CanGoBack())
            {
                webView.GoBack();
            }
            else
            {
                base.OnBackPressed();
            }
        }
    }
}
