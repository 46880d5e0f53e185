/*
 * Exposes the Android runtime's unhandled-exception raiser event as an observable that carries
 * only the event arguments.
 */
using System;
using System.Reactive.Linq;

namespace Android.Runtime
{
    public static class Events
    {
        /// <summary>
        /// Each subscription attaches its own handler to the event, and disposing the subscription
        /// detaches that handler.
        /// </summary>
        public static IObservable<RaiseThrowableEventArgs> AndroidEnvironmentUnhandledExceptionRaiser => 
            Observable.FromEvent<EventHandler<RaiseThrowableEventArgs>, RaiseThrowableEventArgs>(
                eventHandler => (sender, e) => eventHandler(e),
                handler => AndroidEnvironment.UnhandledExceptionRaiser += handler,
                handler => AndroidEnvironment.UnhandledExceptionRaiser -= handler
            );
    }
}
