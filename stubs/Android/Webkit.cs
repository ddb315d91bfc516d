// Stand-in for Android.Webkit: a WebView that really fetches (assets and HTTP) and calls its
// WebViewClient, WebChromeClient and DownloadListener as Android does. Loads take NetworkDelay
// milliseconds of the phone's time, so a screen shows the page loading until time moves on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Authentication;
using System.Text;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Graphics;
using Android.Net.Http;
using Android.Views;
using PhoneStandIn;

namespace Android.Webkit
{
    public interface IValueCallback { void OnReceiveValue(Java.Lang.Object value); }
    public interface IWebResourceRequest { Android.Net.Uri Url { get; } }

    public interface IDownloadListener
    {
        void OnDownloadStart(string url, string userAgent, string contentDisposition, string mimetype, long contentLength);
    }

    public enum ChromeFileChooserMode { Open = 0, OpenMultiple = 1 }

    public class WebResourceError : Java.Lang.Object
    {
        public WebResourceError(string description) { Description = description; }
        public string Description { get; }
    }

    public class JsResult : Java.Lang.Object
    {
        public void Confirm() => Phone.Current.Events.Add("page: the alert was confirmed");
    }

    public static class GeolocationPermissions
    {
        public interface ICallback { void Invoke(string origin, bool allow, bool retain); }
    }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => false;
        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon) { }
        public virtual void OnPageFinished(WebView view, string url) { }
        public virtual void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error) { }
        public virtual void OnReceivedHttpAuthRequest(WebView view, HttpAuthHandler handler, string host, string realm) => handler.Cancel();
        public virtual void OnReceivedSslError(WebView view, SslErrorHandler handler, SslError error) => handler.Cancel();
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public virtual bool OnJsAlert(WebView view, string url, string message, JsResult result) => false;
        public virtual bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams) => false;
        public virtual void OnGeolocationPermissionsShowPrompt(string origin, GeolocationPermissions.ICallback callback) { }

        public abstract class FileChooserParams : Java.Lang.Object
        {
            public abstract ChromeFileChooserMode Mode { get; }
            public abstract string[] GetAcceptTypes();
        }
    }

    public class HttpAuthHandler : Java.Lang.Object
    {
        readonly Action<string, string> proceed;
        readonly Action cancel;
        readonly bool rejected;
        bool answered;

        internal HttpAuthHandler(bool rejected, Action<string, string> proceed, Action cancel)
        {
            this.rejected = rejected;
            this.proceed = proceed;
            this.cancel = cancel;
        }

        /// <summary>False when the credentials last sent for this request were rejected.</summary>
        public bool UseHttpAuthUsernamePassword() => !rejected;
        /// <summary>Only the first answer counts, as on Android; later ones are ignored.</summary>
        public void Proceed(string username, string password) { if (!answered) { answered = true; proceed(username, password); } }
        public void Cancel() { if (!answered) { answered = true; cancel(); } }
    }

    public class SslErrorHandler : Java.Lang.Object
    {
        readonly Action proceed, cancel;
        internal SslErrorHandler(Action proceed, Action cancel) { this.proceed = proceed; this.cancel = cancel; }
        public void Proceed() => proceed();
        public void Cancel() => cancel();
    }

    public class WebView : ViewGroup
    {
        public const int NetworkDelay = 100;
        const string AssetPrefix = "file:///android_asset/";
        const string UserAgent = "Mozilla/5.0 (Linux; Android 9; Phone stand-in) AppleWebKit/537.36 Mobile";
        static readonly HttpClient Checked = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        static readonly HttpClient Unchecked = new HttpClient(new HttpClientHandler { ServerCertificateCustomValidationCallback = (m, c, ch, e) => true }) { Timeout = TimeSpan.FromSeconds(10) };

        WebViewClient client = new WebViewClient();
        WebChromeClient chrome;
        IDownloadListener downloads;
        readonly List<string> history = new List<string>();
        readonly HashSet<string> rejected = new HashSet<string>();
        int current = -1;

        public WebView(Context context) : base(context) { }

        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }
        public string Title { get; private set; }

        public void SetWebViewClient(WebViewClient client) => this.client = client;
        public void SetWebChromeClient(WebChromeClient client) => chrome = client;
        public void SetDownloadListener(IDownloadListener listener) => downloads = listener;
        public void LoadUrl(string url) => Navigate(url, true);
        public bool CanGoBack() => current > 0;
        /// <summary>
        /// In this stub only Title is cleared, and Url and the back history stay. Android's
        /// ClearView blanks what the view displays.
        /// </summary>
        public void ClearView() => Title = null;

        public void GoBack()
        {
            if (!CanGoBack()) return;
            current--;
            Navigate(history[current], false);
        }

        void Navigate(string url, bool push)
        {
            Phone.Current.Post(() => client.OnPageStarted(this, url, null));
            Phone.Current.Post(() => Fetch(url, null, null, false, push), NetworkDelay);
        }

        void Fetch(string url, string user, string password, bool anyCertificate, bool push)
        {
            if (url.StartsWith(AssetPrefix))
            {
                var path = System.IO.Path.Combine(Phone.Current.AssetsDir, Uri.UnescapeDataString(url.Substring(AssetPrefix.Length)));
                if (File.Exists(path)) Show(url, File.ReadAllText(path), push);
                else Fail(url, "net::ERR_FILE_NOT_FOUND");
                return;
            }

            HttpResponseMessage response;
            try
            {
                var request = new HttpRequestMessage(HttpMethod.Get, url);
                request.Headers.UserAgent.ParseAdd(UserAgent);
                if (user != null)
                    request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password)));
                response = (anyCertificate ? Unchecked : Checked).Send(request);
            }
            catch (HttpRequestException e) when (e.InnerException is AuthenticationException)
            {
                client.OnReceivedSslError(this, new SslErrorHandler(() => Fetch(url, user, password, true, push), () => client.OnPageFinished(this, url)), new SslError());
                return;
            }
            catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException || e is InvalidOperationException || e is UriFormatException)
            {
                Fail(url, e.Message);
                return;
            }

            using (response)
            {
                // Only a 401 gets special handling here. Other error statuses, such as 404, are
                // shown as ordinary pages with no error callback, whereas Android also calls
                // OnReceivedHttpError for them.
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    var host = new Uri(url).Host;
                    var challenge = string.Join(" ", response.Headers.WwwAuthenticate.Select(h => h.Parameter));
                    var page = response.Content.ReadAsStringAsync().Result;
                    if (user != null) rejected.Add(host + "\n" + user + "\n" + password);
                    var handler = new HttpAuthHandler(user != null, (u, p) =>
                    {
                        // Credentials this server already refused are not sent again, so no loop.
                        if (!rejected.Contains(host + "\n" + u + "\n" + p))
                            Phone.Current.Post(() => Fetch(url, u, p, anyCertificate, push), NetworkDelay);
                    }, () => Show(url, page, push)); // cancelled: the 401 response is the page
                    client.OnReceivedHttpAuthRequest(this, handler, host, Regex.Match(challenge, "realm=\"([^\"]*)\"").Groups[1].Value);
                    return;
                }

                var type = response.Content.Headers.ContentType?.MediaType ?? "text/html";
                // Any content type other than text/html goes to the download listener in this
                // stub. Android's WebView displays the types it can render, such as images and
                // plain text, and offers only the rest for download.
                if (type != "text/html")
                {
                    downloads?.OnDownloadStart(url, UserAgent, response.Content.Headers.ContentDisposition?.ToString(), type, response.Content.Headers.ContentLength ?? -1);
                    client.OnPageFinished(this, Url);
                    return;
                }
                Show(url, response.Content.ReadAsStringAsync().Result, push);
            }
        }

        void Fail(string url, string description)
        {
            client.OnReceivedError(this, new Request(Android.Net.Uri.Parse(url)), new WebResourceError(description));
            Url = url;
            Title = "Webpage not available";
            client.OnPageFinished(this, url);
        }

        void Show(string url, string html, bool push)
        {
            if (push)
            {
                history.RemoveRange(current + 1, history.Count - current - 1);
                history.Add(url);
                current++;
            }
            Url = url;
            var title = Regex.Match(html, "<title>([\\s\\S]*?)</title>", RegexOptions.IgnoreCase);
            Title = title.Success ? WebUtility.HtmlDecode(title.Groups[1].Value.Trim()) : url;
            client.OnPageFinished(this, url);
        }

        /// <summary>The user follows a link in the page.</summary>
        internal void FollowLink(string url)
        {
            if (!client.ShouldOverrideUrlLoading(this, new Request(Android.Net.Uri.Parse(url)))) LoadUrl(url);
        }

        /// <summary>The page's script calls alert(message).</summary>
        internal void Alert(string message)
        {
            if (!Settings.JavaScriptEnabled) return;
            if (chrome == null || !chrome.OnJsAlert(this, Url, message, new JsResult()))
                Phone.Current.Events.Add("page: alert \"" + message + "\" shown and confirmed by the WebView");
        }

        /// <summary>The user taps a file input of the page.</summary>
        internal void Upload(string accept, bool multiple)
        {
            if (chrome == null || !chrome.OnShowFileChooser(this, new PageFiles(), new Params(accept, multiple)))
                Phone.Current.Events.Add("page: the file input did nothing");
        }

        /// <summary>The page's script asks for the phone's location.</summary>
        internal void Locate()
        {
            if (Settings.JavaScriptEnabled && Url != null)
                chrome?.OnGeolocationPermissionsShowPrompt(new Uri(Url).GetLeftPart(UriPartial.Authority) + "/", new Geolocation());
        }

        /// <summary>The page starts a download of the address (a link with the download attribute).</summary>
        internal void Download(string url) => downloads?.OnDownloadStart(url, UserAgent, null, "application/octet-stream", -1);

        class Geolocation : Java.Lang.Object, GeolocationPermissions.ICallback
        {
            public void Invoke(string origin, bool allow, bool retain) =>
                Phone.Current.Events.Add("page: location " + (allow ? "allowed" : "refused") + " for " + origin + (retain ? ", remembered" : ""));
        }

        class Request : Java.Lang.Object, IWebResourceRequest
        {
            public Request(Android.Net.Uri url) { Url = url; }
            public Android.Net.Uri Url { get; }
        }

        class Params : WebChromeClient.FileChooserParams
        {
            readonly string accept;
            public Params(string accept, bool multiple) { this.accept = accept; Mode = multiple ? ChromeFileChooserMode.OpenMultiple : ChromeFileChooserMode.Open; }
            public override ChromeFileChooserMode Mode { get; }
            public override string[] GetAcceptTypes() => new[] { accept };
        }

        class PageFiles : Java.Lang.Object, IValueCallback
        {
            public void OnReceiveValue(Java.Lang.Object value) => Phone.Current.Events.Add("page received: " +
                (value?.Elements?.Length > 0 ? string.Join(", ", value.Elements.Select(u => u.ToString())) : "no file"));
        }
    }
}
