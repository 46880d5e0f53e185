// Stand-in of Android's views (Android.Views) for running the app off-device: plain objects that notify, made from the app's layout XML.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Views.InputMethods;
using Android.Widget;

namespace Android.Views;

public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
public enum SoftInput { AdjustResize = 16 }
[Flags] public enum SystemUiFlags { HideNavigation = 2, Fullscreen = 4, LayoutStable = 256, LayoutHideNavigation = 512, LayoutFullscreen = 1024, ImmersiveSticky = 4096 }
[Flags] public enum StatusBarVisibility { Visible = 0 }
public enum Keycode { Enter = 66 }
public enum TextAlignment { Center = 4 }
public enum SurfaceOrientation { Rotation0, Rotation90, Rotation180, Rotation270 }
public enum MotionEventActions { Down, Up }

public class KeyEvent(Keycode keyCode) : Java.Lang.Object
{
    public Keycode KeyCode => keyCode;
}

public class MotionEvent(MotionEventActions action) : Java.Lang.Object
{
    public MotionEventActions Action => action;
}

public class Display : Java.Lang.Object
{
    public SurfaceOrientation Rotation { get; set; }
}

public class Window : Java.Lang.Object
{
    public View DecorView { get; } = new();
    /// <summary>
    /// Ignores its argument; on Android, false lets the app draw behind the system bars.
    /// </summary>
    public void SetDecorFitsSystemWindows(bool decorFitsSystemWindows) { }
}

public class WindowInsets(int statusBar) : Java.Lang.Object
{
    public static readonly WindowInsets Consumed = new(0);
    public int SystemWindowInsetTop => statusBar;
    /// <summary>
    /// Any typeMask gives the status bar's top inset here, while Android returns only the insets of
    /// the types in the mask.
    /// </summary>
    public Insets GetInsets(int typeMask) => new(statusBar);
    public WindowInsets ConsumeSystemWindowInsets() => Consumed;
    public static class Type { public static int SystemBars() => 7; }
}

public class View(Context context = null) : Java.Lang.Object, INotifyPropertyChanged
{
    static View _focused;
    ViewStates _visibility;
    bool _enabled = true;
    int _x, _y, _width, _height;
    EventHandler<LayoutChangeEventArgs> _layoutChange;

    public Context Context => context;
    public int Id { get; set; }
    public ViewGroup Parent { get; internal set; }
    public ViewGroup.LayoutParams LayoutParameters { get; set; }
    /// <summary>
    /// Never null, even for a view that is in no window, unlike Android, which returns null for a
    /// detached view.
    /// </summary>
    public object WindowToken => this;
    public StatusBarVisibility SystemUiVisibility { get; set; }
    public Display Display => Device.Display;
    public ViewStates Visibility { get => _visibility; set => Set(ref _visibility, value); }
    public bool Enabled { get => _enabled; set => Set(ref _enabled, value); }
    public int Width => _width;
    public int Height => _height;
    public float GetX() => _x;
    public float GetY() => _y;
    /// <summary>
    /// A visible view without a parent counts as shown here; on Android such a view is not attached
    /// to a window, so isShown is false.
    /// </summary>
    public bool IsShown => Visibility == ViewStates.Visible && (Parent?.IsShown ?? true);
    public event PropertyChangedEventHandler PropertyChanged;
    public event EventHandler Click;
    public event EventHandler<FocusChangeEventArgs> FocusChange;

    // A new listener sees the current layout on the looper's next turn, as from the next layout pass.
    public event EventHandler<LayoutChangeEventArgs> LayoutChange
    {
        add { _layoutChange += value; Device.Post(() => value(this, new())); }
        remove => _layoutChange -= value;
    }

    internal void Layout(int x, int y, int width, int height)
    {
        if (Set(ref _x, x, "X") | Set(ref _y, y, "Y") | Set(ref _width, width, nameof(Width)) | Set(ref _height, height, nameof(Height)))
            _layoutChange?.Invoke(this, new());
    }

    public bool PerformClick() { Click?.Invoke(this, EventArgs.Empty); return Click != null; }

    /// <summary>
    /// Always takes focus and returns true; Android refuses a view that is not focusable or not
    /// visible.
    /// </summary>
    public bool RequestFocus()
    {
        var old = _focused;
        if (old == this) return true;
        _focused = this;
        old?.FocusChange?.Invoke(old, new(false));
        FocusChange?.Invoke(this, new(true));
        return true;
    }

    public virtual bool OnTouchEvent(MotionEvent e) => false;
    public void BringToFront() { Parent?.Children.Remove(this); Parent?.Children.Add(this); }
    public T FindViewById<T>(int id) where T : View => (T)Find(id);
    internal virtual View Find(int id) => Id == id ? this : null;
    /// <summary>
    /// Calls the listener once, with a fixed status-bar inset of 24, where Android calls it on each
    /// insets dispatch.
    /// </summary>
    public void SetOnApplyWindowInsetsListener(IOnApplyWindowInsetsListener listener) => Device.Post(() => listener?.OnApplyWindowInsets(this, new(24)));

    protected bool Set<T>(ref T field, T value, [CallerMemberName] string name = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        PropertyChanged?.Invoke(this, new(name));
        return true;
    }

    public interface IOnApplyWindowInsetsListener { WindowInsets OnApplyWindowInsets(View v, WindowInsets insets); }
    public class FocusChangeEventArgs(bool hasFocus) : EventArgs { public bool HasFocus => hasFocus; }
    public class LayoutChangeEventArgs : EventArgs { }
}

public class ViewGroup(Context context = null) : View(context)
{
    internal readonly List<View> Children = new();
    /// <summary>
    /// A child that already has a parent is taken over here; Android throws IllegalStateException
    /// instead.
    /// </summary>
    public void AddView(View child) { child.Parent = this; Children.Add(child); }
    public void RemoveView(View child) { Children.Remove(child); child.Parent = null; }
    public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;
    internal override View Find(int id) => base.Find(id) ?? Children.ToArray().Select(c => c.Find(id)).FirstOrDefault(v => v != null);
    public class LayoutParams : Java.Lang.Object { }
    public class MarginLayoutParams : LayoutParams { public int TopMargin { get; set; } }
}

public class TextureView(Context context, Util.IAttributeSet attrs = null) : View(context) { }

public class GestureDetector(Context context, GestureDetector.SimpleOnGestureListener listener) : Java.Lang.Object
{
    public bool OnTouchEvent(MotionEvent e) => e.Action == MotionEventActions.Down && listener.OnDown(e);
    public class SimpleOnGestureListener : Java.Lang.Object { public virtual bool OnDown(MotionEvent e) => false; }
}

// Makes views from Resources/layout/NAME.xml beside the app: a view per tag, ids from the app's Resource.Id, sizes in px or dp (density 1).
public class LayoutInflater(Context context) : Java.Lang.Object
{
    public static LayoutInflater From(Context context) => new(context);
    public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

    public View Inflate(int resource, ViewGroup root, bool attachToRoot)
    {
        var name = Device.Name("Layout", resource) ?? throw new Resources.NotFoundException($"Resource ID #0x{resource:x}");
        var view = Make(XElement.Load(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "layout", name + ".xml")),
            root?.Width ?? Device.ScreenWidth, root?.Height ?? Device.ScreenHeight);
        if (!attachToRoot) return view;
        root.AddView(view);
        return root;
    }

    View Make(XElement e, int parentWidth, int parentHeight)
    {
        var tag = e.Name.LocalName;
        var dotted = tag.StartsWith("com.") ? tag[4..] : tag; // bindings drop Java's com. prefix
        var type = tag.Contains('.') ? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(dotted, false, true)).FirstOrDefault(t => t != null)
            : new[] { "Widget", "Views", "Webkit" }.Select(n => typeof(View).Assembly.GetType($"Android.{n}.{tag}")).FirstOrDefault(t => t != null);
        if (type == null) throw new InvalidOperationException("Error inflating class " + tag);
        var view = (View)(type.GetConstructor(new[] { typeof(Context), typeof(Util.IAttributeSet) }) is { } withAttributes
            ? withAttributes.Invoke(new object[] { context, null }) : Activator.CreateInstance(type, context));
        string At(string name) => (string)e.Attribute("{http://schemas.android.com/apk/res/android}" + name);
        string Ref(string value) => value[(value.IndexOf('/') + 1)..];
        // wrap_content gives 0, not the measured content size that Android lays out.
        int Size(string value, int parent) => value is "match_parent" ? parent : value is null or "wrap_content" ? 0 : int.Parse(Regex.Match(value, @"^\d+").Value);
        if (At("id") is { } id) view.Id = Device.Id("Id", Ref(id));
        var top = Size(At("layout_marginTop"), 0);
        view.LayoutParameters = new ViewGroup.MarginLayoutParams { TopMargin = top };
        view.Layout(Size(At("layout_marginLeft"), 0), top, Size(At("layout_width"), parentWidth), Size(At("layout_height"), parentHeight));
        if (At("visibility") is { } visibility) view.Visibility = Enum.Parse<ViewStates>(visibility, true);
        if (view is ImageView image && At("src") is { } src) image.SetImageResource(Device.Id("Drawable", Ref(src)));
        if (view is TextView text)
            (text.Text, text.Hint, text.ImeOptions) = (At("text"), At("hint"), At("imeOptions") switch { "actionDone" => ImeAction.Done, "actionNext" => ImeAction.Next, _ => ImeAction.Unspecified });
        foreach (var child in e.Elements()) ((ViewGroup)view).AddView(Make(child, view.Width, view.Height));
        return view;
    }
}
