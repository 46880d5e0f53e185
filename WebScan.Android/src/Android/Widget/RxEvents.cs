/*
 * Wrapper classes that mirror Android's widget hierarchy: each constructor hands its widget to the
 * events class of the widget's parent type, so a wrapper exposes every event its bases expose.
 * Only RxTextViewEvents adds an event of its own, EditorAction, as an observable. The wrappers for
 * ListPopupWindow, PopupMenu, PopupWindow, ShareActionProvider and ZoomButtonsController derive
 * from no events class, as those types are not views.
 */
using System;
using System.Reactive.Linq;

namespace Android.Widget
{
    public class RxAdapterViewEvents : Views.RxViewGroupEvents
    {
        public RxAdapterViewEvents (AdapterView data) : base (data) { }
    }

    /// <summary>
    /// AutoCompleteTextView, Chronometer and CompoundButton all derive from TextView in Android, so
    /// their wrappers sit on RxTextViewEvents and inherit EditorAction.
    /// </summary>
    public class RxAutoCompleteTextViewEvents : RxTextViewEvents
    {
        public RxAutoCompleteTextViewEvents (AutoCompleteTextView data) : base (data) { }
    }

    public class RxCalendarViewEvents : Views.RxViewGroupEvents
    {
        public RxCalendarViewEvents (CalendarView data) : base (data) { }
    }

    public class RxChronometerEvents : RxTextViewEvents
    {
        public RxChronometerEvents (Chronometer data) : base (data) { }
    }

    public class RxCompoundButtonEvents : RxTextViewEvents
    {
        public RxCompoundButtonEvents (CompoundButton data) : base (data) { }
    }

    public class RxDatePickerEvents : Views.RxViewGroupEvents
    {
        public RxDatePickerEvents (DatePicker data) : base (data) { }
    }

    /// <summary>
    /// ExpandableListView derives from ListView and so from AbsListView, hence the list-view events
    /// base rather than the view-group one.
    /// </summary>
    public class RxExpandableListViewEvents : RxAbsListViewEvents
    {
        public RxExpandableListViewEvents (ExpandableListView data) : base (data) { }
    }

    public class RxListPopupWindowEvents
    {
        public RxListPopupWindowEvents (ListPopupWindow data) { }
    }

    public class RxMediaControllerEvents : Views.RxViewGroupEvents
    {
        public RxMediaControllerEvents (MediaController data) : base (data) { }
    }

    public class RxNumberPickerEvents : Views.RxViewGroupEvents
    {
        public RxNumberPickerEvents (NumberPicker data) : base (data) { }
    }

    public class RxPopupMenuEvents
    {
        public RxPopupMenuEvents (PopupMenu data) { }
    }

    public class RxPopupWindowEvents
    {
        public RxPopupWindowEvents (PopupWindow data) { }
    }

    public class RxRadioGroupEvents : Views.RxViewGroupEvents
    {
        public RxRadioGroupEvents (RadioGroup data) : base (data) { }
    }

    /// <summary>
    /// RatingBar, SeekBar and VideoView are plain views in Android, not view groups, so their
    /// wrappers start from RxViewEvents.
    /// </summary>
    public class RxRatingBarEvents : Views.RxViewEvents
    {
        public RxRatingBarEvents (RatingBar data) : base (data) { }
    }

    public class RxSearchViewEvents : Views.RxViewGroupEvents
    {
        public RxSearchViewEvents (SearchView data) : base (data) { }
    }

    public class RxSeekBarEvents : Views.RxViewEvents
    {
        public RxSeekBarEvents (SeekBar data) : base (data) { }
    }

    public class RxShareActionProviderEvents
    {
        public RxShareActionProviderEvents (ShareActionProvider data) { }
    }

    public class RxSlidingDrawerEvents : Views.RxViewGroupEvents
    {
        public RxSlidingDrawerEvents (SlidingDrawer data) : base (data) { }
    }

    public class RxTabHostEvents : Views.RxViewGroupEvents
    {
        public RxTabHostEvents (TabHost data) : base (data) { }
    }

    /// <summary>
    /// Adds the editor action (the keyboard's action key) to the view events.
    /// </summary>
    public class RxTextViewEvents : Views.RxViewEvents
    {
        /// <summary>
        /// Kept for EditorAction; the base class receives the same widget.
        /// </summary>
        private readonly TextView _data;
        public RxTextViewEvents (TextView data) : base (data) { _data = data; }

        /// <summary>
        /// The first lambda turns Rx's callback into an EventHandler that drops the sender and
        /// passes on only the event arguments. The widget's EditorAction event is hooked when the
        /// observable is subscribed and unhooked when its subscriptions are disposed, so nothing is
        /// attached until someone subscribes. Each read of the property builds a new observable.
        /// </summary>
        public IObservable<TextView.EditorActionEventArgs> EditorAction => Observable.FromEvent<EventHandler<TextView.EditorActionEventArgs>, TextView.EditorActionEventArgs>(
            eventHandler => (sender, e) => eventHandler(e),
            handler => _data.EditorAction += handler,
            handler => _data.EditorAction -= handler
        );
    }

    public class RxTimePickerEvents : Views.RxViewGroupEvents
    {
        public RxTimePickerEvents (TimePicker data) : base (data) { }
    }

    public class RxToolbarEvents : Views.RxViewGroupEvents
    {
        public RxToolbarEvents (Toolbar data) : base (data) { }
    }

    public class RxVideoViewEvents : Views.RxViewEvents
    {
        public RxVideoViewEvents (VideoView data) : base (data) { }
    }

    public class RxZoomButtonsControllerEvents
    {
        public RxZoomButtonsControllerEvents (ZoomButtonsController data) { }
    }

    public class RxZoomControlsEvents : Views.RxViewGroupEvents
    {
        public RxZoomControlsEvents (ZoomControls data) : base (data) { }
    }
}
