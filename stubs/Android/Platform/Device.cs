// Stand-in of the phone itself (main looper, activity stack, dialogs, toasts, clipboard, network, screen) that the device program and tests drive.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;

namespace Android.App;

public static class Device
{
    public static int ScreenWidth = 1080, ScreenHeight = 1920;
    public static TimeSpan Settle = TimeSpan.FromMilliseconds(300);
    public static bool Online = true;
    public static readonly Display Display = new();
    public static readonly ClipboardManager Clipboard = new();
    public static readonly List<Activity> Activities = new();
    public static readonly List<Dialog> Dialogs = new();
    public static Assembly App { get; private set; }
    public static Application Application { get; private set; }
    public static Activity Current => Activities.LastOrDefault();
    public static Dialog Dialog => Dialogs.LastOrDefault();
    // Android's main looper: one thread.
    public static readonly IScheduler MainLooper = new Looper(new EventLoopScheduler(start => new Thread(start) { IsBackground = true, Name = "main" }));
    internal static readonly IScheduler Pool = new Looper(TaskPoolScheduler.Default);
    static readonly List<string> Toasts = new();
    static readonly ConcurrentDictionary<string, Dictionary<string, int>> Res = new();
    static Exception _crash;

    // Makes the app's [Application] class, then starts its launcher activity.
    public static void Start(Assembly app)
    {
        App = app;
        Res.Clear(); Activities.Clear(); Dialogs.Clear(); TakeToasts();
        Run(() =>
        {
            var types = app.GetTypes();
            Application = (Application)Activator.CreateInstance(types.First(t => t.IsDefined(typeof(ApplicationAttribute))),
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer }, null);
            Application.OnCreate();
            StartActivity(new Intent(Application, types.First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)));
        });
    }

    public static void Post(Action action) => MainLooper.Schedule(action);
    internal static void Background(Action action) => Pool.Schedule(action);

    // Runs the action on the main looper and returns once the app is quiet.
    public static void Run(Action action) { Post(action); Quiet(); }

    // Waits until no work is due and the loopers were idle for Settle; rethrows what crashed the app meanwhile.
    public static void Quiet()
    {
        var end = Environment.TickCount64 + 30000;
        while (Looper.Pending > 0 || Environment.TickCount64 - Looper.Last < Settle.TotalMilliseconds)
        {
            if (Environment.TickCount64 > end) throw new TimeoutException("The app did not settle");
            Thread.Sleep(10);
        }
        if (Interlocked.Exchange(ref _crash, null) is { } e) ExceptionDispatchInfo.Throw(e);
    }

    internal static void Crash(Exception e)
    {
        if (AndroidEnvironment.Raise(e)) return;
        Console.Error.WriteLine("FATAL EXCEPTION: " + e);
        Interlocked.CompareExchange(ref _crash, e, null);
    }

    internal static Task<T> Async<T>(Func<T> work)
    {
        var result = new TaskCompletionSource<T>();
        Background(() => { try { result.SetResult(work()); } catch (Exception e) { result.SetException(e); } });
        return result.Task;
    }

    internal static void StartActivity(Intent intent, Activity caller = null, int requestCode = -1) => Post(() =>
    {
        // ClearTask alone clears the stack here, whereas Android honours FLAG_ACTIVITY_CLEAR_TASK
        // only together with NewTask.
        if (intent.Flags.HasFlag(ActivityFlags.ClearTask)) { foreach (var old in Activities.ToArray()) old.Destroy(); Activities.Clear(); }
        else Current?.Pause();
        var activity = (Activity)Activator.CreateInstance(intent.Component);
        (activity.Intent, activity.Caller, activity.RequestCode) = (intent, caller, requestCode);
        Activities.Add(activity);
        activity.Create(null);
        activity.Resume();
    });

    internal static void Finish(Activity activity) => Post(() =>
    {
        if (!Activities.Remove(activity)) return;
        activity.Destroy();
        activity.Caller?.Deliver(activity);
        Current?.Resume();
    });

    // The activity is made again from the state that it saved, as after a configuration change.
    public static void Recreate() => Run(() =>
    {
        var old = Current;
        var state = new Bundle();
        old.Pause();
        old.SaveState(state);
        old.Destroy();
        Dialogs.Clear();
        var fresh = (Activity)Activator.CreateInstance(old.GetType());
        (fresh.Intent, fresh.Caller, fresh.RequestCode) = (old.Intent, old.Caller, old.RequestCode);
        Activities[^1] = fresh;
        fresh.Create(state);
        fresh.Resume();
    });

    // The user leaves the app with the Home key and comes back: the shown activity pauses, then resumes.
    public static void Home() => Run(() => { Current?.Pause(); Current?.Resume(); });

    public static void Back() => Run(() => { if (Dialog != null) Dialog.OnBackPressed(); else Current?.OnBackPressed(); });

    // A tap passes the touch interceptors of the view's parents, then clicks the view when it is enabled.
    public static void Tap(string id) => Run(() =>
    {
        var view = Find(id);
        foreach (var action in new[] { MotionEventActions.Down, MotionEventActions.Up })
            for (var parent = view.Parent; parent != null; parent = parent.Parent) parent.OnInterceptTouchEvent(new(action));
        if (view.Enabled && view.IsShown) view.PerformClick();
    });

    public static void Type(string id, string text) => Run(() => ((TextView)Find(id)).Text = text);
    public static void Ime(string id) => Run(() => ((TextView)Find(id)).OnEditorAction());
    // Clicks the positive (yes) or negative button of the open alert.
    public static void Answer(bool yes) => Run(() => ((AlertDialog)Dialog).Click(yes));

    public static View Find(string id) => Dialog?.Content?.FindViewById<View>(Id("Id", id)) ?? Current?.Content?.FindViewById<View>(Id("Id", id))
        ?? throw new ArgumentException("No view with id " + id + " is shown");

    public static List<string> TakeToasts() { lock (Toasts) { var taken = Toasts.ToList(); Toasts.Clear(); return taken; } }
    internal static void Toast(string text) { lock (Toasts) Toasts.Add(text); }

    public static string Screen()
    {
        var s = new StringBuilder().AppendLine("activity " + Current?.GetType().Name);
        if (Current is FragmentActivity host) foreach (var f in host.SupportFragmentManager.Shown) s.AppendLine("fragment " + f.GetType().Name);
        Dump(Current?.Content, s);
        foreach (var dialog in Dialogs.ToArray()) { s.AppendLine("dialog " + dialog.Describe()); Dump(dialog.Content, s); }
        foreach (var toast in TakeToasts()) s.AppendLine("toast " + toast);
        return s.ToString();
    }

    static void Dump(View view, StringBuilder s)
    {
        if (view == null) return;
        if (Name("Id", view.Id) is { } name)
        {
            s.Append("  " + name + " " + view.GetType().Name);
            if (view is TextView t) s.Append(Quote("text", t.Text) + Quote("hint", t.Hint));
            if (view is WebView w) s.Append(Quote("page", w.Page));
            if (view is ImageView i) s.Append(Quote("image", i.Image?.Name));
            s.AppendLine(" " + view.Visibility.ToString().ToLowerInvariant() + (view.Enabled ? "" : " disabled"));
        }
        if (view is ViewGroup group) foreach (var child in group.Children.ToArray()) Dump(child, s);
    }

    static string Quote(string label, string value) => value == null ? "" : $" {label}=\"{value.Replace("\n", "\\n")}\"";

    // Constants of the app's Resource class by kind (Layout, Id, Drawable, Dimension); names case-insensitive.
    static Dictionary<string, int> Constants(string kind) => Res.GetOrAdd(kind, k =>
        App?.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Id") != null)?.GetNestedType(k)?.GetFields()
            .ToDictionary(f => f.Name, f => (int)f.GetValue(null), StringComparer.OrdinalIgnoreCase) ?? new());

    internal static int Id(string kind, string name) =>
        Constants(kind).TryGetValue(name, out var value) ? value : throw new Content.Res.Resources.NotFoundException($"No resource {kind}.{name}");

    internal static string Name(string kind, int value) => Constants(kind).FirstOrDefault(p => p.Value == value).Key;

    internal static string PackageName => App.GetName().Name;
    internal static string VersionName => App.GetName().Version?.ToString(3);

    // Counts work due soon, and when work last ran, so that Quiet can tell when the app settles; a crash is kept for Quiet.
    sealed class Looper(IScheduler inner) : IScheduler
    {
        internal static int Pending;
        internal static long Last;
        public DateTimeOffset Now => inner.Now;
        public IDisposable Schedule<T>(T state, Func<IScheduler, T, IDisposable> action) => Schedule(state, TimeSpan.Zero, action);
        public IDisposable Schedule<T>(T state, DateTimeOffset dueTime, Func<IScheduler, T, IDisposable> action) => Schedule(state, dueTime - Now, action);

        public IDisposable Schedule<T>(T state, TimeSpan dueTime, Func<IScheduler, T, IDisposable> action)
        {
            var counted = dueTime < Settle ? 1 : 0;
            Interlocked.Add(ref Pending, counted);
            void Done() { Last = Environment.TickCount64; if (Interlocked.Exchange(ref counted, 0) == 1) Interlocked.Decrement(ref Pending); }
            var scheduled = inner.Schedule(state, dueTime, (_, s) =>
            {
                try { return action(this, s); }
                catch (Exception e) { Crash(e); return Disposable.Empty; }
                finally { Done(); }
            });
            return Disposable.Create(() => { scheduled.Dispose(); Done(); });
        }
    }
}
