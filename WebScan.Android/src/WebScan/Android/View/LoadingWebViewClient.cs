using Android.Runtime;
using Android.Webkit;
using System;
using System.Net.Http;
using Splat;
using WebScan.Factory.Interfaces;

namespace WebScan.Android.View;

/// <summary>
/// Every request with a URL is fetched through the app's HTTP client and served back with the
/// server's content type and charset (UTF-8 HTML when it names none). A request that fails is left
/// to the WebView's own loading, which shows its error page when the server can't be reached. The
/// callback runs after each finished page.
/// </summary>
public class LoadingWebViewClient(Action onLoaded) : WebViewClient
{
    private readonly Action _onLoaded = onLoaded;

    public override WebResourceResponse ShouldInterceptRequest(WebView view, IWebResourceRequest? request)
    {
        if (request?.Url == null)
            return base.ShouldInterceptRequest(view!, request!)!;

        var client = Locator.Current.GetService<IHttpClientFactory>()!.Create();
        // Blocks the WebView's request thread until the response arrives.
        HttpResponseMessage response;
        try
        {
            response = client!.GetAsync(request.Url.ToString()).Result;
        }
        catch (AggregateException)
        {
            return base.ShouldInterceptRequest(view!, request!)!;
        }

        var stream = response.Content.ReadAsStreamAsync().Result;

        var contentType = response.Content.Headers.ContentType;
        return new WebResourceResponse(contentType?.MediaType ?? "text/html", contentType?.CharSet ?? "utf-8", stream);
    }

    public override void OnPageFinished(WebView? view, string? url)
    {
        base.OnPageFinished(view!, url!);
        _onLoaded();
    }
}
