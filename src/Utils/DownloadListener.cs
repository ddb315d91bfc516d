using Android.Content;
using Android.Net;
using Android.Webkit;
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

        public void OnDownloadStart(string url, string userAgent, string contentDisposition, string mimetype, long contentLength)
        {
            Uri uri = Uri.Parse(url);
            Intent intent = new Intent(Intent.ActionView, uri);
            context.StartActivity(intent);
        }
    }
}
