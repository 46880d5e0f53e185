/*
 * Wraps the Error, FatalError and Warning events of XML transformers and transformer factories as
 * observables, reached through Events() extension methods that return a small wrapper around the
 * target object. Each observable attaches a handler to the underlying event when subscribed and
 * removes it on disposal, forwarding only the event arguments and dropping the sender.
 */
using System;
using System.Reactive.Linq;
using Android.Runtime;

namespace Javax.Xml.Transform
{
    public static class EventExtensions
    {
        /// <summary>
        /// A new wrapper is created on every call, and it keeps no state beyond the target
        /// reference.
        /// </summary>
        public static RxTransformerEvents Events (this Transformer item) { return new RxTransformerEvents (item); }
        public static RxTransformerFactoryEvents Events (this TransformerFactory item) { return new RxTransformerFactoryEvents (item); }
    }

    /// <summary>
    /// Holds the transformer whose events are exposed; each property access builds a fresh
    /// observable over that same instance.
    /// </summary>
    public class RxTransformerEvents
    {
        private readonly Transformer _data;
        public RxTransformerEvents (Transformer data) { _data = data; }

        /// <summary>
        /// The first lambda adapts an EventHandler to the observer callback by discarding the
        /// sender.
        /// </summary>
        public IObservable<ErrorEventArgs> Error => Observable.FromEvent<EventHandler<ErrorEventArgs>, ErrorEventArgs>(
            eventHandler => (sender, e) => eventHandler(e),
            handler => _data.Error += handler,
            handler => _data.Error -= handler
        );

        public IObservable<FatalErrorEventArgs> FatalError => Observable.FromEvent<EventHandler<FatalErrorEventArgs>, FatalErrorEventArgs>(
            eventHandler => (sender, e) => eventHandler(e),
            handler => _data.FatalError += handler,
            handler => _data.FatalError -= handler
        );

        public IObservable<WarningEventArgs> Warning => Observable.FromEvent<EventHandler<WarningEventArgs>, WarningEventArgs>(
            eventHandler => (sender, e) => eventHandler(e),
            handler => _data.Warning += handler,
            handler => _data.Warning -= handler
        );
    }

    /// <summary>
    /// Mirrors the transformer wrapper for factories, with the same attach-on-subscribe and
    /// detach-on-dispose behaviour for its three events.
    /// </summary>
    public class RxTransformerFactoryEvents
    {
        private readonly TransformerFactory _data;
        public RxTransformerFactoryEvents (TransformerFactory data) { _data = data; }

        public IObservable<ErrorEventArgs> Error => Observable.FromEvent<EventHandler<ErrorEventArgs>, ErrorEventArgs>(
            eventHandler => (sender, e) => eventHandler(e),
            handler => _data.Error += handler,
            handler => _data.Error -= handler
        );

        public IObservable<FatalErrorEventArgs> FatalError => Observable.FromEvent<EventHandler<FatalErrorEventArgs>, FatalErrorEventArgs>(
            eventHandler => (sender, e) => eventHandler(e),
            handler => _data.FatalError += handler,
            handler => _data.FatalError -= handler
        );

        public IObservable<WarningEventArgs> Warning => Observable.FromEvent<EventHandler<WarningEventArgs>, WarningEventArgs>(
            eventHandler => (sender, e) => eventHandler(e),
            handler => _data.Warning += handler,
            handler => _data.Warning -= handler
        );
    }
}
