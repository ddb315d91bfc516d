/*
 * Runs blocking HTTP probes with a three-second timeout: checking URL syntax and reachability,
 * reading an app name, and telling whether a site is a Fenlelin server by fetching its favicon.
 * GetFenlelinFullUrl builds the probe URLs, keeping only the scheme, host, port and first path
 * segment of the site address and appending a resource path. IsFenlelinApp tries the
 * GeneratedResources favicon first and the Resources one second, and the second marks an old
 * server. FetchAppName either asks the server's app-name endpoint or reads the page title.
 */
using TelbeLia.Model;
using Microsoft.AppCenter.Crashes;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace TelbeLia.Utils
{
    public static class WebClientHelper
    {
        /// <summary>
        /// HttpWebRequest.Timeout is in milliseconds, so 3 * 1000 gives three seconds for each
        /// GetResponse.
        /// </summary>
        static readonly int defaultTimeout = 3 * 1000;
        public static HttpWebRequest CreateHttpWebRequest(string requestUriString)
        {
            return CreateHttpWebRequest(new Uri(requestUriString));
        }
        public static HttpWebRequest CreateHttpWebRequest(Uri requestUri)
        {
            // The as cast yields null for URIs that WebRequest does not serve as HTTP, and only
            // non-null requests get the timeout.
            var request = WebRequest.Create(requestUri) as HttpWebRequest;
            if (request != null)
            {
                request.Timeout = defaultTimeout;
            }

            return request;
        }

        public static bool IsValidUrlFormat(string url)
        {
            var regex = new Regex("^http(s)?://.*$", RegexOptions.IgnoreCase);
            var match = regex.Match(url);
            if (!match.Success || !Uri.TryCreate(url, UriKind.Absolute, out _))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        //是否可以连接服务器
        public static bool CanConnect(string url)
        {
            HttpWebRequest request = CreateHttpWebRequest(url);
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    return response != null;
                }
            }
            catch (WebException ex)
            {
                using HttpWebResponse resp = (HttpWebResponse)ex.Response;
                // A 401 means the server answered, so it counts as reachable.
                if (resp != null && resp.StatusCode == HttpStatusCode.Unauthorized)
                {
                    return true;
                }
                
                // 证书校验失败或远程服务器返回错误(如 404),服务器可达
                if (ex.Status == WebExceptionStatus.TrustFailure || ex.Status == WebExceptionStatus.ProtocolError)
                {
                    return true;
                }
                
                // 无法连接到远程服务器,如 DNS 解析失败、连接超时等
                return false;
            }
            catch (Exception ex)
            {
                // This branch also catches a null request from a non-HTTP URL, whose GetResponse
                // call throws, and reports false.
                Crashes.TrackError(ex);
                return false;
            }
        }

		//获取应用名称
		public static string FetchAppName(string url, bool isFenlelinApp)
		{
			string html = "";
			Uri reqUri;
			if (isFenlelinApp)
			{
				var fullUrl = GetFenlelinFullUrl(url, "MobileApp/GetFenlelinAppName");
				reqUri = new Uri(fullUrl);
			}
			else
			{
				reqUri = new Uri(url);
			}

			HttpWebRequest request = CreateHttpWebRequest(reqUri);
			try
			{
				using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
				{
					if (response == null)
					{
						return "";
					}

					using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
					{
						html = reader.ReadToEnd();
						if (isFenlelinApp)
						{
							if (string.IsNullOrEmpty(html))
							{
								var uri = new Uri(url);
								var uriArray = uri.LocalPath.Split('/');
								// LocalPath starts with "/", so index 0 is empty and index 1 is
								// the first segment: "/demo/Home" gives "demo", while "/" gives ""
								// and leaves the result empty.
								if (!string.IsNullOrEmpty(uriArray[1]))
								{
									html = uriArray[1];
								}
							}

							return html;
						}

						var matchGroup = TitlePattern.Match(html).Groups;
						// Groups holds the whole match plus group 1 even when matching fails, so a
						// page without a title reaches the else branch through an empty group 1.
						if (matchGroup.Count > 0 && !string.IsNullOrEmpty(matchGroup[1].Value))
						{
							return matchGroup[1].Value;
						}
					    else
					    {
							return ""; 
					    }
					}
				}
			}
			catch (Exception ex)
			{
				(ex as WebException)?.Response?.Dispose();
				// Timeouts and HTTP errors land here; for Fenlelin sites the first path segment
				// still serves as the name, and other sites get an empty string.
				if (isFenlelinApp)
				{
                    var uri = new Uri(url);
                    var uriArray = uri.LocalPath.Split('/');
                    if (string.IsNullOrEmpty(html))
                    {
						//从 Url 中获取应用名称
                        if (!string.IsNullOrEmpty(uriArray[1]))
                        {
							html = uriArray[1];
                        }
                    }

                    return html;
                }

				return "";
			}
		}

        public static FenlelinAppResult IsFenlelinApp(string url)
        {
            var result = new FenlelinAppResult();

            var faviconUrl = GetFenlelinFaviconUrl(url);
            var isFenlelinApp = IsFenlelinFaviconUrl(faviconUrl);
            if (isFenlelinApp)
            {
                result.IsFenlelinApp = true;
                return result;
            }

            // Reached only after the GeneratedResources favicon fails; success here also sets
            // IsOldServer.
            faviconUrl = GetFenlelinFaviconUrl(url, true);
            isFenlelinApp = IsFenlelinFaviconUrl(faviconUrl);
            if (isFenlelinApp)
            {
                result.IsFenlelinApp = true;
                result.IsOldServer = true;
            }

            return result;
        }

        public static bool IsFenlelinApp(string url, out string faviconUrl)
		{
            faviconUrl = GetFenlelinFaviconUrl(url);
            if (IsFenlelinFaviconUrl(faviconUrl))
            {
                return true;
            }

			faviconUrl = GetFenlelinFaviconUrl(url, true);
			if (IsFenlelinFaviconUrl(faviconUrl))
			{
				return true;
			}

			// Null signals that neither favicon location answered.
			faviconUrl = null;
			return false;
		}

		public static string GetFenlelinFaviconUrl(string url, bool isOldServer = false)
		{
            var path = isOldServer ? "Resources/favicon.ico" : "GeneratedResources/favicon.ico";
			return GetFenlelinFullUrl(url, path);
		}

		public static string GetFenlelinFullUrl(string siteUrl, string resourcePath)
		{
			//在原来的网址地址上，拼接资源路径
			var uri = new Uri(siteUrl);

			var pathSegments = uri.LocalPath.Split('/');
            if (!string.IsNullOrEmpty(pathSegments[1]))
            {
                resourcePath = pathSegments[1] + "/" + resourcePath;
            }

			string port = uri.Port == -1 ? "" : string.Format(":{0}", uri.Port);
			var url = uri.Scheme + "://" + uri.Host + port + "/" + resourcePath;
			return url;
		}

		private static bool IsFenlelinFaviconUrl(string faviconUrl)
		{
            HttpWebRequest request = CreateHttpWebRequest(faviconUrl);
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    if (response == null)
                    {
                        return false;
                    }

                    using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    {
                        var html = reader.ReadToEnd();

                        //处理有些页面加载后，http code是200，但是没有网站图标的情况
                        if (string.IsNullOrEmpty(html))
                        {
                            return false;
                        }
                        // A 200 response whose body contains "html", such as a page served in
                        // place of the icon, does not count as a favicon.
                        if (html.Contains("html"))
                        {
                            return false;
                        }

                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                (ex as WebException)?.Response?.Dispose();
                //处理有些页面没有网站图标的情况
                return false;
            }
        }

        /// <summary>
        /// The lazy group stops at the first closing tag, and [\s\S] crosses line breaks; without
        /// IgnoreCase, only lowercase tags match.
        /// </summary>
        private static readonly Regex TitlePattern = new Regex("<title>([\\s\\S]*?)<\\/title>", RegexOptions.Compiled);

    }
}
