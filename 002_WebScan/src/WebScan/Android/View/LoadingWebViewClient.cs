using Android.Runtime;
using Android.Webkit;
using System;
using Splat;
using WebScan.Factory.Interfaces;

namespace WebScan.Android.View;

/// <summary>
/// Every request with a URL is fetched through the app's HTTP client and served back as UTF-8 HTML;
/// the callback runs after each finished page.
/// </summary>
public class LoadingWebViewClient(Action onLoaded) : WebViewClient
{
    private readonly Action _onLoaded = onLoaded;

    public override WebResourceResponse ShouldInterceptRequest(WebView view, IWebResourceRequest? request)
    {
        if (request?.Url == null)
            return base.ShouldInterceptRequest(view!, request!)!;

        var client = Locator.Current.GetService<IHttpClientFactory>()!.Create();
        // Blocks the WebView's request thread until the response arrives; a failed request throws
        // out of this override.
        var response = client!.GetAsync(request.Url.ToString()).Result;

        var stream = response.Content.ReadAsStreamAsync().Result;

        return new WebResourceResponse("text/html", "charset=utf-8", stream);
    }

    public override void OnPageFinished(WebView? view, string? url)
    {
        base.OnPageFinished(view!, url!);
        _onLoaded();
    }
}
