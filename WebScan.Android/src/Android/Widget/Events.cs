/*
 * Converts Android widget events into observables: each Events() overload wraps the widget in a
 * matching wrapper object, and each wrapper property hands one event to Observable.FromEvent with
 * an add and a remove lambda. Every property read builds a new observable, and the widget's event
 * carries a handler only while a subscription is live. Wrappers build on base wrappers, so one
 * wrapper also offers the events of the types beneath it.
 */
using System;
using System.Reactive.Linq;
using Android.Views;
using Android.Runtime;

namespace Android.Widget
{
    /// <summary>
    /// Events() extensions for Android widgets; the wrapper is chosen by the static type of the
    /// receiver, so a variable typed as a base class gets that base class's wrapper.
    /// </summary>
    public static class EventExtensions
    {
        /// <summary>
        /// Each overload builds a new wrapper on every call; the wrapper holds only the widget
        /// reference and attaches nothing until one of its observables is subscribed.
        /// </summary>
        public static RxAbsListViewEvents Events (this AbsListView item) { return new RxAbsListViewEvents (item); }
        public static RxActionMenuViewEvents Events (this ActionMenuView item) { return new RxActionMenuViewEvents (item); }
        public static RxAdapterViewEvents Events (this AdapterView item) { return new RxAdapterViewEvents (item); }
        /// <summary>
        /// AutoCompleteTextView is also a TextView, and overload resolution picks this more derived
        /// overload, so an AutoCompleteTextView variable gets its own wrapper rather than the
        /// TextView one.
        /// </summary>
        public static RxAutoCompleteTextViewEvents Events (this AutoCompleteTextView item) { return new RxAutoCompleteTextViewEvents (item); }
        public static RxCalendarViewEvents Events (this CalendarView item) { return new RxCalendarViewEvents (item); }
        public static RxChronometerEvents Events (this Chronometer item) { return new RxChronometerEvents (item); }
        public static RxCompoundButtonEvents Events (this CompoundButton item) { return new RxCompoundButtonEvents (item); }
        public static RxDatePickerEvents Events (this DatePicker item) { return new RxDatePickerEvents (item); }
        /// <summary>
        /// ExpandableListView is an AbsListView and an AdapterView too; for that static type this
        /// overload wins over both of theirs.
        /// </summary>
        public static RxExpandableListViewEvents Events (this ExpandableListView item) { return new RxExpandableListViewEvents (item); }
        /// <summary>
        /// ListPopupWindow, PopupMenu and PopupWindow are not View subclasses, so the overloads in
        /// the Views namespace never compete with theirs.
        /// </summary>
        public static RxListPopupWindowEvents Events (this ListPopupWindow item) { return new RxListPopupWindowEvents (item); }
        public static RxMediaControllerEvents Events (this MediaController item) { return new RxMediaControllerEvents (item); }
        public static RxNumberPickerEvents Events (this NumberPicker item) { return new RxNumberPickerEvents (item); }
        public static RxPopupMenuEvents Events (this PopupMenu item) { return new RxPopupMenuEvents (item); }
        public static RxPopupWindowEvents Events (this PopupWindow item) { return new RxPopupWindowEvents (item); }
        public static RxRadioGroupEvents Events (this RadioGroup item) { return new RxRadioGroupEvents (item); }
        public static RxRatingBarEvents Events (this RatingBar item) { return new RxRatingBarEvents (item); }
        public static RxSearchViewEvents Events (this SearchView item) { return new RxSearchViewEvents (item); }
        public static RxSeekBarEvents Events (this SeekBar item) { return new RxSeekBarEvents (item); }
        public static RxShareActionProviderEvents Events (this ShareActionProvider item) { return new RxShareActionProviderEvents (item); }
        /// <summary>
        /// These wrap platform classes marked obsolete, so the extension carries the same non-error
        /// Obsolete warning.
        /// </summary>
        [Obsolete ("This class is obsoleted in this android platform", false)]
        public static RxSlidingDrawerEvents Events (this SlidingDrawer item) { return new RxSlidingDrawerEvents (item); }
        public static RxTabHostEvents Events (this TabHost item) { return new RxTabHostEvents (item); }
        public static RxTextViewEvents Events (this TextView item) { return new RxTextViewEvents (item); }
        public static RxTimePickerEvents Events (this TimePicker item) { return new RxTimePickerEvents (item); }
        public static RxToolbarEvents Events (this Toolbar item) { return new RxToolbarEvents (item); }
        public static RxVideoViewEvents Events (this VideoView item) { return new RxVideoViewEvents (item); }
        [Obsolete ("This class is obsoleted in this android platform", false)]
        public static RxZoomButtonsControllerEvents Events (this ZoomButtonsController item) { return new RxZoomButtonsControllerEvents (item); }
        /// <summary>
        /// ZoomControls is a ViewGroup, and since this file imports Android.Views both overloads
        /// are visible; this one is chosen as the more specific.
        /// </summary>
        public static RxZoomControlsEvents Events (this ZoomControls item) { return new RxZoomControlsEvents (item); }
    }

    /// <summary>
    /// Derives from the AdapterView wrapper so list views expose both the inherited adapter events
    /// and their own scroll and recycler events.
    /// </summary>
    public class RxAbsListViewEvents : RxAdapterViewEvents
    {
        /// <summary>
        /// The widget also goes to the base constructor; this field keeps it typed as AbsListView
        /// so Recycler, Scroll and ScrollStateChanged can be reached.
        /// </summary>
        private readonly AbsListView _data;
        public RxAbsListViewEvents (AbsListView data) : base (data) { _data = data; }

        /// <summary>
        /// Each event follows the same pattern: subscribe attaches a handler, dispose detaches it,
        /// and only the event args are emitted.
        /// </summary>
        public IObservable<AbsListView.RecyclerEventArgs> Recycler => Observable.FromEvent<EventHandler<AbsListView.RecyclerEventArgs>, AbsListView.RecyclerEventArgs>(
            eventHandler => (sender, e) => eventHandler(e),
            handler => _data.Recycler += handler,
            handler => _data.Recycler -= handler
        );

        /// <summary>
        /// Nothing is replayed: a subscriber gets only Scroll events raised after it subscribes, so
        /// any state before that must be read from the list itself.
        /// </summary>
        public IObservable<AbsListView.ScrollEventArgs> Scroll => Observable.FromEvent<EventHandler<AbsListView.ScrollEventArgs>, AbsListView.ScrollEventArgs>(
            eventHandler => (sender, e) => eventHandler(e),
            handler => _data.Scroll += handler,
            handler => _data.Scroll -= handler
        );

        /// <summary>
        /// Subscribing to Scroll does not attach to this event; each property attaches a handler
        /// only to its own event.
        /// </summary>
        public IObservable<AbsListView.ScrollStateChangedEventArgs> ScrollStateChanged => Observable.FromEvent<EventHandler<AbsListView.ScrollStateChangedEventArgs>, AbsListView.ScrollStateChangedEventArgs>(
            eventHandler => (sender, e) => eventHandler(e),
            handler => _data.ScrollStateChanged += handler,
            handler => _data.ScrollStateChanged -= handler
        );
    }

    /// <summary>
    /// Builds on the view-group wrapper so menu views also get the inherited view events.
    /// </summary>
    public class RxActionMenuViewEvents : Views.RxViewGroupEvents
    {
        private readonly ActionMenuView _data;
        /// <summary>
        /// Passing data to the base lets the inherited view events act on the same menu view that
        /// this typed field uses for MenuItemClick.
        /// </summary>
        public RxActionMenuViewEvents (ActionMenuView data) : base (data) { _data = data; }

        /// <summary>
        /// Until the subscription is disposed the handler stays on MenuItemClick, so the menu view
        /// keeps the subscriber reachable; dispose it when the view goes away.
        /// </summary>
        public IObservable<ActionMenuView.MenuItemClickEventArgs> MenuItemClick => Observable.FromEvent<EventHandler<ActionMenuView.MenuItemClickEventArgs>, ActionMenuView.MenuItemClickEventArgs>(
            eventHandler => (sender, e) => eventHandler(e),
            handler => _data.MenuItemClick += handler,
            handler => _data.MenuItemClick -= handler
        );
    }
}
