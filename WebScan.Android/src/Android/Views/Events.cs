/*
 * Turns a view's Click, FocusChange and LayoutChange events into observables: Events() wraps the
 * view, and each property read builds an observable that adds a handler to that view on subscribe,
 * removes it on dispose and passes on only the event args, dropping the sender.
 */
using System;
using System.Reactive.Linq;

namespace Android.Views
{
    public static class EventExtensions
    {
        public static RxViewEvents Events (this View item) { return new RxViewEvents (item); }
        /// <summary>
        /// A ViewGroup receiver gets this overload over the View one; its wrapper adds no events of
        /// its own, so it offers just the view events.
        /// </summary>
        public static RxViewGroupEvents Events (this ViewGroup item) { return new RxViewGroupEvents (item); }
    }

    public class RxViewEvents
    {
        private readonly View _data;
        public RxViewEvents (View data) { _data = data; }

        public IObservable<EventArgs> Click => Observable.FromEvent<EventHandler, EventArgs>(
            eventHandler => (sender, e) => eventHandler(e),
            handler => _data.Click += handler,
            handler => _data.Click -= handler
        );

        public IObservable<View.FocusChangeEventArgs> FocusChange => Observable.FromEvent<EventHandler<View.FocusChangeEventArgs>, View.FocusChangeEventArgs>(
            eventHandler => (sender, e) => eventHandler(e),
            handler => _data.FocusChange += handler,
            handler => _data.FocusChange -= handler
        );

        public IObservable<View.LayoutChangeEventArgs> LayoutChange => Observable.FromEvent<EventHandler<View.LayoutChangeEventArgs>, View.LayoutChangeEventArgs>(
            eventHandler => (sender, e) => eventHandler(e),
            handler => _data.LayoutChange += handler,
            handler => _data.LayoutChange -= handler
        );
    }

    public class RxViewGroupEvents : RxViewEvents
    {
        public RxViewGroupEvents (ViewGroup data) : base (data) { }
    }
}
