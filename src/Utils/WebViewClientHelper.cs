/*
 * Steers the app's WebView: links with non-web schemes go to the dialer or other apps, a progress
 * container shows while pages load, certificate errors cancel the load, and load errors can raise
 * a toast. HTTP authentication challenges are answered either with credentials read once from
 * windowsauth.xml in the constructor or through a login dialog. That dialog can save new
 * credentials back to the file and into the userInfo field for later challenges.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using TelbeLia.Model;
using System;
using Uri = Android.Net.Uri;


namespace TelbeLia.Utils
{
    public class WebViewClientHelper : WebViewClient
    {
        private Context context;
        private EditText txt_username;
        private EditText txt_userpassword;
        private CheckBox ckb_remember;
        private FileHelper fileHelper;
        /// <summary>
        /// Read once at construction and not updated when the dialog saves credentials, so a file
        /// created later is seen only by a new instance.
        /// </summary>
        private bool isWindowsAuthFileExist;
        private WindowsAuthenticationUserInfo userInfo;
        /// <summary>
        /// Static, so clearing it silences the load-error toast for every instance.
        /// </summary>
        public static bool WillShowToastOnReveivedError = true;

        /// <summary>
        /// Kept so that a new challenge can tell whether a login dialog is already open.
        /// </summary>
        private AlertDialog authDialog;
        private AlertDialog.Builder authBuilder;
        private RelativeLayout progressbarContainer;
        public WebViewClientHelper(Context _context, RelativeLayout progressbarContainer)
        {
            this.context = _context;
            fileHelper = new FileHelper(context, "windowsauth.xml");
            isWindowsAuthFileExist = fileHelper.IsDomainFileExist();
            if (isWindowsAuthFileExist)
            {
                userInfo = fileHelper.ReadWindowsAuthXml();
            }

            this.progressbarContainer = progressbarContainer;
        }

        public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
        {
            Uri uri = request.Url;
            if (uri == null)
            {
                return false;
            }
            // Lowercasing is used only for the scheme checks; the original request.Url is what
            // gets launched.
            var url = uri.ToString().ToLower();
            if (url.StartsWith("tel:"))
            {
                if (context is MainActivity mainActivity)
                {
                    mainActivity.TryCall(request.Url);
                }
                else
                {
                    context.StartActivity(new Intent(Intent.ActionCall, request.Url));
                }

                return true;
            }
            else if (url.StartsWith("alipays:") || url.StartsWith("alipay"))
            {
                try
                {
                    context.StartActivity(new Intent(Intent.ActionView, request.Url));
                }
                catch
                {
                    Toast.MakeText(context, Resource.String.open_third_part_fail, ToastLength.Long).Show();
                }

                return true;
            }
            else if (url.StartsWith("http:") || url.StartsWith("https:"))
            {
                // Returning false lets the WebView load http and https pages itself.
                return false;
            }
            else
            {
                //打开第三方app
                try
                {
                    // When the context is not MainActivity, nothing is launched, yet true is still
                    // returned and the navigation is dropped.
                    if (context is MainActivity mainActivity)
                    {
                        mainActivity.StartActivityForResult(new Intent(Intent.ActionView, request.Url), Convert.ToInt32(RequestOperationType.CallThirdPartRequestCode));
                    }
                }
                catch (Exception e)
                {
                    Toast.MakeText(context, e.Message, ToastLength.Long).Show();
                }

                return true;
            }
        }

        public override void OnReceivedHttpAuthRequest(WebView view, HttpAuthHandler handler, string host, string realm)
        {
            view.ClearView();
            progressbarContainer.Visibility = ViewStates.Gone;
            if (isWindowsAuthFileExist)
            {
                if (userInfo != null && handler.UseHttpAuthUsernamePassword())//返回false表示上次输入错误
                {
                    handler.Proceed(userInfo.UserName, userInfo.PassWord);
                }
                else
                {
                    ShowWindowsAuthenticationDialog(handler, handler.UseHttpAuthUsernamePassword());
                }
            }
            else
            {
                // Without the file there are no saved credentials, so every challenge asks the
                // user.
                ShowWindowsAuthenticationDialog(handler, true);
            }

        }

        public override void OnReceivedSslError(WebView view, SslErrorHandler handler, Android.Net.Http.SslError error)
        {
            view.ClearView();
            // Cancelling refuses every certificate error, so pages with invalid certificates never
            // load.
            handler.Cancel();
        }

        public override void OnPageFinished(WebView view, string url)
        {
            progressbarContainer.Visibility = ViewStates.Gone;
        }

        public override void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
            progressbarContainer.Visibility = ViewStates.Visible;
        }

        public override void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
        {
            // The request is not inspected, so a failing subresource can raise the toast as well
            // as a failing page.
            if (error != null && WillShowToastOnReveivedError)
            {
                Toast.MakeText(context, Resource.String.load_error, ToastLength.Long).Show();
            }
        }


        private void ShowWindowsAuthenticationDialog(HttpAuthHandler handler, bool isRequestSuccess = false)
        {
            // A challenge that arrives while a dialog is open returns here without a dialog of its
            // own.
            if (authDialog != null && authDialog.IsShowing)
            {
                return;
            }

            authBuilder = new AlertDialog.Builder(context);
            var layout = LayoutInflater.From(context).Inflate(Resource.Layout.WindowsAuthenticationDialog, null);
            txt_username = layout.FindViewById<EditText>(Resource.Id.txt_username);
            txt_userpassword = layout.FindViewById<EditText>(Resource.Id.txt_userpassword);
            ckb_remember = layout.FindViewById<CheckBox>(Resource.Id.ckb_remember);
            // Pre-checked when credentials are already stored, so pressing yes overwrites them
            // unless the user unchecks it.
            ckb_remember.Checked = userInfo != null;
            // Not cancelable, so back presses and outside taps cannot close it; the handler is
            // answered only by the yes or no button.
            authBuilder.SetMessage(context.Resources.GetString(Resource.String.require_auth))
              .SetCancelable(false)
              .SetView(layout)
              .SetPositiveButton(context.Resources.GetString(Resource.String.yes), (sender, args) =>
              {
                  string userName = txt_username.Text;
                  string password = txt_userpassword.Text;
                  if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
                  {
                      Toast.MakeText(context, context.Resources.GetString(Resource.String.password_null), ToastLength.Short).Show();
                      // The positive button would dismiss the dialog only after this handler
                      // returns, so dismissing first makes IsShowing false and lets the recursive
                      // call open a fresh dialog for the same handler.
                      authDialog.Dismiss();
                      ShowWindowsAuthenticationDialog(handler, isRequestSuccess);
                      return;
                  }
                  if (ckb_remember.Checked)
                  {
                      // Once userInfo is replaced, later challenges with usable credentials
                      // proceed with these values and no dialog, but only when
                      // isWindowsAuthFileExist was already true.
                      userInfo = new WindowsAuthenticationUserInfo
                      {
                          UserName = userName,
                          PassWord = password
                      };
                      fileHelper.SaveWindowsAuthXML(userInfo);
                  }
                  // When the box is unchecked, the credentials serve this request only and nothing
                  // is saved.
                  handler.Proceed(userName, password);
              })
              .SetNegativeButton(context.Resources.GetString(Resource.String.no), (s, e) =>
              {
                  // Cancel ends the challenge; the dialog is disposed and cleared so that the next
                  // challenge can show a new one.
                  handler.Cancel();
                  authDialog.Dispose();
                  authDialog = null;
              });
            authDialog = authBuilder.Create();
            authDialog.Show();

        }
    }
}
