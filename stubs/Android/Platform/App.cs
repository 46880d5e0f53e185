// Stand-in of Android's application model (Android.App) for running the app off-device.
using System;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.App;

public enum Result { Canceled = 0, Ok = -1 }

[AttributeUsage(AttributeTargets.Class)]
public class ApplicationAttribute : Attribute { }

[AttributeUsage(AttributeTargets.Class)]
public class ActivityAttribute : Attribute
{
    public bool MainLauncher { get; set; }
    public string Theme { get; set; }
    public ScreenOrientation ScreenOrientation { get; set; }
    public SoftInput WindowSoftInputMode { get; set; }
}

public class Application : Context
{
    /// <summary>
    /// Unlike Android's Application, this stub's constructor runs the ReactiveUI AndroidX
    /// registrations.
    /// </summary>
    public Application() => ReactiveUI.AndroidX.AndroidRegistrations.Init();
    protected Application(IntPtr javaReference, Runtime.JniHandleOwnership transfer) : this() { }
    public static Context Context => Device.Application;
    public virtual void OnCreate() { }
}

public class Activity : Context
{
    internal View Content;
    internal Activity Caller;
    internal int RequestCode;
    internal bool Resumed;
    Result _resultCode;
    Intent _resultData;

    public Intent Intent { get; set; }
    public Window Window { get; } = new();
    public ScreenOrientation RequestedOrientation { get; set; }

    protected virtual void OnCreate(Bundle savedInstanceState) { }
    protected virtual void OnResume() { }
    protected virtual void OnPause() { }
    protected virtual void OnDestroy() { }
    protected virtual void OnSaveInstanceState(Bundle outState) { }
    protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
    public virtual void OnBackPressed() => Finish();
    public virtual void OnWindowFocusChanged(bool hasFocus) { }
    public virtual void OnConfigurationChanged(Configuration newConfig) { }

    public void SetContentView(int layoutResID) => Content = LayoutInflater.From(this).Inflate(layoutResID, null);
    public T FindViewById<T>(int id) where T : View => Content?.FindViewById<T>(id);
    public void Finish() => Device.Finish(this);
    public void StartActivityForResult(Intent intent, int requestCode) => Device.StartActivity(intent, this, requestCode);
    public void SetResult(Result resultCode, Intent data = null) => (_resultCode, _resultData) = (resultCode, data);

    internal void Create(Bundle state) => OnCreate(state);
    internal void SaveState(Bundle state) => OnSaveInstanceState(state);
    internal void Deliver(Activity finished) => OnActivityResult(finished.RequestCode, finished._resultCode, finished._resultData);
    internal void Resume() { if (!Resumed) { Resumed = true; OnResume(); OnWindowFocusChanged(true); } }
    /// <summary>
    /// Pausing never reports lost focus here, while Android calls OnWindowFocusChanged(false) when
    /// the window loses focus.
    /// </summary>
    internal void Pause() { if (Resumed) { Resumed = false; OnPause(); } }
    internal void Destroy() { Pause(); OnDestroy(); }
}

public class Dialog(Context context) : Java.Lang.Object
{
    bool _created, _cancelable = true;
    internal View Content;
    public Context Context => context;
    public event EventHandler CancelEvent;

    protected virtual void OnCreate(Bundle savedInstanceState) { }
    protected virtual void OnStop() { }
    public virtual void OnBackPressed() { if (_cancelable) Cancel(); }
    public void SetContentView(View view) => Content = view;
    public void SetCancelable(bool flag) => _cancelable = flag;
    /// <summary>
    /// The flag is ignored in this stub; Android's Dialog would cancel on a touch outside it when
    /// true.
    /// </summary>
    public void SetCanceledOnTouchOutside(bool cancel) { }
    public void Show() { if (!_created) { _created = true; OnCreate(null); } Device.Dialogs.Remove(this); Device.Dialogs.Add(this); }
    public void Dismiss() { if (Device.Dialogs.Remove(this)) OnStop(); }
    public void Cancel() { CancelEvent?.Invoke(this, EventArgs.Empty); Dismiss(); }
    internal virtual string Describe() => GetType().Name;
}
