using Android.Content;

namespace WebScan.Android;

/// <summary>
/// The context of the activity that is shown, for services that need one.
/// </summary>
public interface IContextAccessor
{
    Context CurrentContext { get; set; }
}

public class ContextAccessor : IContextAccessor
{
    public Context CurrentContext { get; set; }
}
