/*
 * Handles WebView's browser-chrome callbacks: JavaScript alerts and geolocation prompts become app
 * dialogs, and HTML file inputs open either an image-source picker or a system file chooser.
 * OnShowFileChooser stores the page's callback in MainActivity.uploadmsg before it branches, so
 * the launched activity's result can be delivered there later. In the image path, the item-click
 * handler and the dismiss listener share a flag that decides whether closing the dialog must
 * answer the callback with an empty result.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.Webkit;
using TelbeLia.Model;
using Java.Lang;
using System;
using Uri = Android.Net.Uri;

namespace TelbeLia.Utils
{
    public class WebChromeClientHelper : WebChromeClient
    {

        private Context context;
        private Activity activity;
        /// <summary>
        /// IndexOf returns -1 when "image" is absent, so comparing against this value asks whether
        /// the first accept type mentions images.
        /// </summary>
        private int FileUploadAcceptImage = -1;
        /// <summary>
        /// Stays at 0, while Operation_SelectPhoto is 1; both are compared with the clicked item's
        /// index, so index 0 is take_photo and index 1 is choice.
        /// </summary>
        private int Operation_PickPhoto;
        private int Operation_SelectPhoto = (int)RequestOperationType.PickPhotoRequestFromNative;
        private bool isUserClickPickPhotoOrSelectPhoto = false;

        public WebChromeClientHelper(Context _context, Activity _activity)
        {
            this.context = _context;
            this.activity = _activity;
        }

        /// <summary>
        /// Returning true claims the alert, so the page stays paused until the dialog's handler
        /// confirms the JsResult.
        /// </summary>
        public override bool OnJsAlert(WebView view, string url, string message, JsResult result)
        {
            DialogHelper.ShowMessageDialog(context, context.Resources.GetString(Resource.String.message), message, (s, e) =>
            {
                result.Confirm();
            });
            return true;
        }


        public override bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams)
        {
            MainActivity.uploadmsg = filePathCallback;
            var acceptTypes = fileChooserParams.GetAcceptTypes();
            if (acceptTypes == null)
            {
                return false;
            }

            if (acceptTypes[0].IndexOf("image") != FileUploadAcceptImage)
            {
                return OpenImageFilePathCallbackOpSelect(filePathCallback);

            }
            else
            {
                return OpenFilePathCallbackOpSelect(fileChooserParams);
            }
        }

        private bool OpenImageFilePathCallbackOpSelect(IValueCallback filePathCallback)
        {
            var items = new[] { context.Resources.GetString(Resource.String.take_photo), context.Resources.GetString(Resource.String.choice)};
            // 指定下拉列表的显示数据
            var builder = new AlertDialog.Builder(context).SetTitle(context.Resources.GetString(Resource.String.image_upload)).SetItems(items, (s, e) =>
             {
                 if (e.Which == Operation_PickPhoto)
                 {
                     isUserClickPickPhotoOrSelectPhoto = true;
                     PhotoHelper photoHelper = new PhotoHelper(context);
                     photoHelper.EnsurePictureDirectory();
                     // TakeAPicture runs only when StartChecker returns false.
                     if (!RunTimePermissionHelper.StartChecker(context, activity))
                     {
                         RunTimePermissionHelper.TakeAPicture(activity, RequestOperationType.PickPhotoRequestFromNative);
                     }
                 }
                 else if (e.Which == Operation_SelectPhoto)
                 {
                     isUserClickPickPhotoOrSelectPhoto = true;
                     Intent intentChooser;
                     Intent intent = new Intent(Intent.ActionGetContent);
                     intent.AddCategory(Intent.CategoryOpenable);
                     intent.SetType("image/*");
                     intentChooser = Intent.CreateChooser(intent, context.Resources.GetString(Resource.String.choice_file));
                     ((Activity)context).StartActivityForResult(intentChooser, Convert.ToInt32(RequestOperationType.SelectPhotoRequestFromNative));
                 }
             }).SetOnDismissListener(new OnDismissListener(() =>
             {
                 // Dismissal also follows an item click, so the flag keeps a chosen action from
                 // being answered with an empty array; a back press or an outside tap leaves it
                 // false, and the pending request is closed with no files.
                 if (!isUserClickPickPhotoOrSelectPhoto)
                 {
                     filePathCallback.OnReceiveValue(new Uri[] { });
                 }
             }));
            builder.Create();
            builder.Show();

            // Show does not wait for a choice, so this reset runs as soon as the dialog appears
            // and before any click; a true value left by an earlier chooser therefore cannot
            // suppress this dialog's empty answer.
            isUserClickPickPhotoOrSelectPhoto = false;
            return true;
        }

        private bool OpenFilePathCallbackOpSelect(FileChooserParams fileChooserParams)
        {

            isUserClickPickPhotoOrSelectPhoto = true;
            var intent = new Intent(Intent.ActionGetContent);
            intent.AddCategory(Intent.CategoryOpenable);
            intent.SetType("*/*");
            // Multiple selection is requested only when the page's input allows it.
            if (fileChooserParams.Mode == ChromeFileChooserMode.OpenMultiple)
            {
                intent.PutExtra(Intent.ExtraAllowMultiple, true);
            }
            var intentChooser = Intent.CreateChooser(intent, context.Resources.GetString(Resource.String.choice_file));
            ((Activity)context).StartActivityForResult(intentChooser, Convert.ToInt32(RequestOperationType.SelectFilesRequestFromNative));
            return true;
        }

        private sealed class OnDismissListener : Java.Lang.Object, IDialogInterfaceOnDismissListener
        {
            private readonly Action action;
            public OnDismissListener(Action action)
            {
                this.action = action;
            }

            public void OnDismiss(IDialogInterface dialog)
            {
                action();
            }
        }

        /// <summary>
        /// Both answers pass retain as false, so the decision is not kept beyond the current page.
        /// </summary>
        public override void OnGeolocationPermissionsShowPrompt(string origin,
     GeolocationPermissions.ICallback callback)
        {
            DialogHelper.ShowMessageDialog(context, context.Resources.GetString(Resource.String.notice), string.Format(context.Resources.GetString(Resource.String.location_request), origin),
                (s, e) => callback.Invoke(origin, true, false), (s, e) => callback.Invoke(origin, false, false));
            base.OnGeolocationPermissionsShowPrompt(origin, callback);
        }
    }
}
