/*
 * Hands WebView downloads to another app instead of saving them in-process: each download URL goes
 * out as a view intent, and a toast appears when no installed app can open it.
 */
using Android.Content;
using Android.Net;
using Android.Webkit;
using Android.Widget;
using Java.Lang;

namespace TelbeLia.Utils
{
    public class DownloadListener : global::Java.Lang.Object, IDownloadListener
    {
        private Context context;

        public DownloadListener(Context _context)
        {
            context = _context;
        }

        /// <summary>
        /// Only the URL is used; the user agent, content disposition, MIME type and length are
        /// ignored.
        /// </summary>
        public void OnDownloadStart(string url, string userAgent, string contentDisposition, string mimetype, long contentLength)
        {
            Uri uri = Uri.Parse(url);
            Intent intent = new Intent(Intent.ActionView, uri);
            try
            {
                context.StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
                Toast.MakeText(context, Resource.String.open_third_part_fail, ToastLength.Long).Show();
            }
        }
    }
}
