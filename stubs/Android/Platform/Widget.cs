// Stand-in of Android's widgets (Android.Widget) for running the app off-device.
using System;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget;

public enum ToastLength { Short, Long }

public class Toast(string text) : Java.Lang.Object
{
    /// <summary>
    /// The duration is ignored; Android shows a Long toast for longer than a Short one.
    /// </summary>
    public static Toast MakeText(Context context, string text, ToastLength duration) => new(text);
    public void Show() => Device.Toast(text);
}

public class TextView(Context context = null) : View(context)
{
    string _text, _hint;
    public string Text { get => _text; set => Set(ref _text, value); }
    public string Hint { get => _hint; set => Set(ref _hint, value); }
    public ImeAction ImeOptions { get; set; }
    public event EventHandler<EditorActionEventArgs> EditorAction;
    // The keyboard's action key, as the field's imeOptions names it.
    internal void OnEditorAction() => EditorAction?.Invoke(this, new(ImeOptions));

    public class EditorActionEventArgs(ImeAction actionId) : EventArgs
    {
        public ImeAction ActionId => actionId;
        public KeyEvent Event => null;
    }
}

public class ImageView(Context context = null) : View(context)
{
    Drawable _image;
    public Drawable Image { get => _image; private set => Set(ref _image, value); }
    public void SetImageDrawable(Drawable drawable) => Image = drawable;
    public void SetImageResource(int resId) => Image = new Content.Res.Resources().GetDrawable(resId, null);
}

public class EditText(Context context = null) : TextView(context) { }
public class Button(Context context = null) : TextView(context) { }
public class ImageButton(Context context = null) : ImageView(context) { }
public class ProgressBar(Context context = null) : View(context) { }
public class FrameLayout(Context context = null) : ViewGroup(context) { }
public class RelativeLayout(Context context = null) : ViewGroup(context) { }
/// <summary>
/// The view types from here on have only a parameterless constructor, so this stub's LayoutInflater
/// cannot build them from layout XML, while Android inflates them.
/// </summary>
public class LinearLayout : ViewGroup { }
public class CompoundButton : Button { }
public class AutoCompleteTextView : EditText { }
public class Chronometer : TextView { }
public class SeekBar : ProgressBar { }
public class RatingBar : ProgressBar { }
public class AdapterView : ViewGroup { }
public class ExpandableListView : AbsListView { }
public class CalendarView : FrameLayout { }
public class DatePicker : FrameLayout { }
public class MediaController : FrameLayout { }
public class TabHost : FrameLayout { }
public class TimePicker : FrameLayout { }
public class NumberPicker : LinearLayout { }
public class RadioGroup : LinearLayout { }
public class SearchView : LinearLayout { }
public class ZoomControls : LinearLayout { }
public class SlidingDrawer : ViewGroup { }
public class Toolbar : ViewGroup { }
public class VideoView : View { }
public class ListPopupWindow : Java.Lang.Object { }
public class PopupMenu : Java.Lang.Object { }
public class PopupWindow : Java.Lang.Object { }
public class ShareActionProvider : Java.Lang.Object { }
public class ZoomButtonsController : Java.Lang.Object { }

public class AbsListView : AdapterView
{
    /// <summary>
    /// The stub never raises any of these events.
    /// </summary>
    public event EventHandler<RecyclerEventArgs> Recycler;
    public event EventHandler<ScrollEventArgs> Scroll;
    public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;
    public class RecyclerEventArgs : EventArgs { }
    public class ScrollEventArgs : EventArgs { }
    public class ScrollStateChangedEventArgs : EventArgs { }
}

public class ActionMenuView : LinearLayout
{
    public event EventHandler<MenuItemClickEventArgs> MenuItemClick;
    public class MenuItemClickEventArgs : EventArgs { }
}
