/*
 * Turns a Dialog's CancelEvent into an observable: Events() wraps the dialog, and each read of
 * CancelEvent builds an observable that adds a handler on subscribe, removes it on dispose and
 * emits only the event args.
 */
using System;
using System.Reactive.Linq;

namespace Android.App
{
    public static class EventExtensions
    {
        public static RxDialogEvents Events (this Dialog item) { return new RxDialogEvents (item); }
    }

    public class RxDialogEvents
    {
        private readonly Dialog _data;
        public RxDialogEvents (Dialog data) { _data = data; }

        public IObservable<EventArgs> CancelEvent => Observable.FromEvent<EventHandler, EventArgs>(
            eventHandler => (sender, e) => eventHandler(e),
            handler => _data.CancelEvent += handler,
            handler => _data.CancelEvent -= handler
        );
    }
}
