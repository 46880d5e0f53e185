/*
 * Puts the text on the system clipboard as a plain-text clip labelled OUTPUT_DATA through the
 * application context; the work is synchronous and the returned task is already complete.
 */
using System.Threading.Tasks;
using Android.Content;
using Java.Lang;

namespace WebScan.Android.Services;

public class ClipboardService : AbstractClipboardService
{
    public override async Task SetText(string text)
    {
        var context = global::Android.App.Application.Context;
        var clipboardManager = (ClipboardManager)context.GetSystemService(Context.ClipboardService)!;
        var clipData = ClipData.NewPlainText("OUTPUT_DATA", new Java.Lang.String(text));
        clipboardManager.PrimaryClip = clipData!;
        await Task.CompletedTask;
    }
}
