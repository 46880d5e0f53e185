/*
 * Declares one asynchronous operation, SetText, for subclasses to implement.
 */
using System.Threading.Tasks;

namespace WebScan.Android.Services;

public abstract class AbstractClipboardService
{
    public abstract Task SetText(string text);
}
