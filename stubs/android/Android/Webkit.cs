// Stand-in for Android's WebView: loads pages from the network over HTTP, keeps its history and asks its
// WebViewClient about every navigation the way Android does. A page's links and forms are exposed so the
// device's user can follow and submit them.
using System.Net;
using System.Text.RegularExpressions;
using Microsoft.Maui;
using StandIn;

namespace Android.Net.Http
{
    public class SslError
    {
        public SslError(string url) => Url = url;
        public string Url { get; }
    }
}

namespace Android.Webkit
{
    public class SslErrorHandler
    {
        public bool Proceeded { get; private set; }
        public void Proceed() => Proceeded = true;
        public void Cancel() => Proceeded = false;
    }

    public class WebSettings
    {
        public string UserAgentString { get; set; } = "Mozilla/5.0 (Linux; Android 14; console phone) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/120.0 Mobile Safari/537.36";
        /// <summary>
        /// Both switches are only stored. This stub never runs page scripts or keeps DOM storage,
        /// whatever the values, unlike Android.
        /// </summary>
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
        /// <summary>
        /// This stub starts at true, while Android's default is false.
        /// </summary>
        public bool SupportMultipleWindows { get; private set; } = true;
        public void SetSupportMultipleWindows(bool support) => SupportMultipleWindows = support;
    }

    /// <summary>Android's defaults: load every URL, refuse a certificate error.</summary>
    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
        public virtual void OnPageStarted(WebView view, string url) { }
        public virtual void OnPageFinished(WebView view, string url) { }
        public virtual void OnReceivedError(WebView view, string url, string description) { }
        public virtual void OnReceivedSslError(WebView view, SslErrorHandler handler, global::Android.Net.Http.SslError error) => handler.Cancel();
    }

    public record WebLink(string Text, string Url);

    public class WebView : Java.Lang.Object
    {
        readonly List<string> history = new();
        WebViewClient client = new();
        CancellationTokenSource? loading;

        public WebSettings Settings { get; } = new();

        /// <summary>The MAUI WebView's cookie jar, which the handler hands over.</summary>
        public CookieContainer Cookies { get; set; } = new();

        public WebNavigationEvent CurrentNavigationEvent { get; private set; } = WebNavigationEvent.NewPage;

        public string? Url => history.LastOrDefault();
        public string? Title { get; private set; }
        public string Text { get; private set; } = "";
        public List<WebLink> Links { get; } = new();
        public List<string> Fields { get; } = new();
        string? formAction;
        readonly Dictionary<string, string> formValues = new();

        public void SetWebViewClient(WebViewClient webViewClient) => client = webViewClient;

        public bool CanGoBack() => history.Count > 1;

        public void LoadUrl(string url) => start(url, null, WebNavigationEvent.NewPage);

        public void Reload()
        {
            if (Url is not null)
                start(Url, null, WebNavigationEvent.Refresh);
        }

        public void GoBack()
        {
            if (!CanGoBack())
                return;
            history.RemoveAt(history.Count - 1);
            start(history[^1], null, WebNavigationEvent.Back);
        }

        public void StopLoading() => loading?.Cancel();

        /// <summary>
        /// No JavaScript runs here. Only a script that contains window.stop() has any effect, and
        /// that effect is to stop loading. Android runs the script.
        /// </summary>
        public void EvaluateJavascript(string script)
        {
            if (script.Contains("window.stop()"))
                StopLoading();
        }

        /// <summary>A tap on a link: the client may take the URL, else it loads here.</summary>
        public bool FollowLink(string text)
        {
            var link = Links.FirstOrDefault(l => string.Equals(l.Text, text, StringComparison.OrdinalIgnoreCase));
            if (link is null)
                return false;
            if (!client.ShouldOverrideUrlLoading(this, link.Url))
                start(link.Url, null, WebNavigationEvent.NewPage);
            return true;
        }

        /// <summary>Submits the page's form; a post is sent without asking the client, as on Android.</summary>
        public bool Submit(IDictionary<string, string> values)
        {
            if (formAction is null)
                return false;
            var posted = new Dictionary<string, string>(formValues);
            foreach (var value in values)
                posted[value.Key] = value.Value;
            start(formAction, new FormUrlEncodedContent(posted), WebNavigationEvent.NewPage);
            return true;
        }

        void start(string url, HttpContent? form, WebNavigationEvent navigationEvent)
        {
            loading?.Cancel();
            var cancel = loading = new CancellationTokenSource();
            DeviceHost.Loop.Post(async _ => await load(url, form, navigationEvent, cancel.Token), null);
        }

        async Task load(string url, HttpContent? form, WebNavigationEvent navigationEvent, CancellationToken cancel)
        {
            CurrentNavigationEvent = navigationEvent;
            client.OnPageStarted(this, url);
            var trustAnyCertificate = false;
            while (true)
            {
                HttpResponseMessage response;
                try
                {
                    // Non-http schemes such as about: or data: fail with an error here, while
                    // Android's WebView loads them.
                    if (!url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                        throw new HttpRequestException("net::ERR_UNKNOWN_URL_SCHEME");
                    using var handler = new HttpClientHandler { CookieContainer = Cookies, AllowAutoRedirect = false };
                    if (trustAnyCertificate)
                        handler.ServerCertificateCustomValidationCallback = (_, _, _, _) => true;
                    using var http = new HttpClient(handler);
                    var request = new HttpRequestMessage(form is null ? HttpMethod.Get : HttpMethod.Post, url) { Content = form };
                    request.Headers.TryAddWithoutValidation("User-Agent", Settings.UserAgentString);
                    response = await http.SendAsync(request, cancel);
                }
                catch (OperationCanceledException)
                {
                    return;
                }
                catch (HttpRequestException e) when (e.InnerException is System.Security.Authentication.AuthenticationException && !trustAnyCertificate)
                {
                    var sslErrorHandler = new SslErrorHandler();
                    client.OnReceivedSslError(this, sslErrorHandler, new global::Android.Net.Http.SslError(url));
                    trustAnyCertificate = sslErrorHandler.Proceeded;
                    if (trustAnyCertificate)
                        continue;
                    fail(url, e.Message);
                    return;
                }
                catch (HttpRequestException e)
                {
                    fail(url, e.Message);
                    return;
                }

                if ((int)response.StatusCode is >= 300 and < 400 && response.Headers.Location is { } location)
                {
                    // Every redirect drops the form and continues as a GET, including 307 and 308.
                    // Android's WebView repeats the POST for those codes.
                    url = new Uri(new Uri(url), location).ToString();
                    form = null;
                    if (client.ShouldOverrideUrlLoading(this, url))
                        return;
                    continue;
                }

                var html = await response.Content.ReadAsStringAsync(cancel);
                if (navigationEvent == WebNavigationEvent.NewPage)
                    history.Add(url);
                else if (history.Count > 0)
                    history[^1] = url;
                show(html);
                client.OnPageFinished(this, url);
                return;
            }
        }

        void fail(string url, string description)
        {
            client.OnReceivedError(this, url, description);
            client.OnPageFinished(this, url);
        }

        void show(string html)
        {
            Title = Regex.Match(html, "<title>(.*?)</title>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups[1].Value.Trim();
            Links.Clear();
            foreach (Match link in Regex.Matches(html, "<a\\s[^>]*href=\"([^\"]*)\"[^>]*>(.*?)</a>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
                Links.Add(new WebLink(strip(link.Groups[2].Value), new Uri(new Uri(Url!), WebUtility.HtmlDecode(link.Groups[1].Value)).ToString()));
            var form = Regex.Match(html, "<form[^>]*action=\"([^\"]*)\"[^>]*>(.*?)</form>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            formAction = form.Success ? new Uri(new Uri(Url!), WebUtility.HtmlDecode(form.Groups[1].Value)).ToString() : null;
            formValues.Clear();
            Fields.Clear();
            foreach (Match input in Regex.Matches(form.Groups[2].Value, "<input[^>]*name=\"([^\"]*)\"(?:[^>]*value=\"([^\"]*)\")?[^>]*>", RegexOptions.IgnoreCase))
            {
                formValues[input.Groups[1].Value] = WebUtility.HtmlDecode(input.Groups[2].Value);
                Fields.Add(input.Groups[1].Value);
            }
            var body = Regex.Match(html, "<body[^>]*>(.*)</body>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups[1].Value;
            Text = strip(Regex.Replace(body, "<a\\s.*?</a>|<form.*?</form>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase));
        }

        static string strip(string html) => Regex.Replace(WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]+>", " ")), "\\s+", " ").Trim();
    }
}
