// Stand-in of ReactiveUI's Android part (ControlFetcherMixin, ReactiveUI.AndroidX) and of Plugin.CurrentActivity for running the app off-device.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Android.App;
using Android.Content;
using Android.Views;
using Splat;

namespace ReactiveUI
{
    [AttributeUsage(AttributeTargets.Property)]
    public class WireUpResourceAttribute : Attribute { }

    public static class ControlFetcherMixin
    {
        public enum ResolveStrategy { Implicit, ExplicitOptIn }

        public static void WireUpControls(this Activity activity, ResolveStrategy resolveMembers = ResolveStrategy.Implicit) =>
            Wire(activity, activity.FindViewById<View>, resolveMembers);

        // Each view property (only those marked [WireUpResource] when opting in) gets the view whose Resource.Id has the property's name.
        internal static void Wire(object owner, Func<int, View> find, ResolveStrategy resolveMembers)
        {
            foreach (var property in owner.GetType().GetRuntimeProperties())
                if (property.IsDefined(typeof(WireUpResourceAttribute)) || resolveMembers == ResolveStrategy.Implicit && property.PropertyType.IsSubclassOf(typeof(View)))
                    property.SetValue(owner, find(Device.Id("Id", property.Name))
                        ?? throw new MissingFieldException($"Failed to wire up the Property {property.Name} to a View in your layout with a corresponding identifier"));
        }
    }
}

namespace ReactiveUI.AndroidX
{
    using Fragment = global::AndroidX.Fragment.App.Fragment;

    public static class ControlFetcherMixin
    {
        public static void WireUpControls(this Fragment fragment, View inflatedView,
            ReactiveUI.ControlFetcherMixin.ResolveStrategy resolveMembers = ReactiveUI.ControlFetcherMixin.ResolveStrategy.Implicit) =>
            ReactiveUI.ControlFetcherMixin.Wire(fragment, inflatedView.FindViewById<View>, resolveMembers);
    }

    // Run once, when the app is made: the main looper is ReactiveUI's main thread, and views bind commands by Click and Enabled.
    public static class AndroidRegistrations
    {
        static int _done;

        public static void Init()
        {
            if (Interlocked.Exchange(ref _done, 1) == 1) return;
            RxApp.MainThreadScheduler = Device.MainLooper;
            RxApp.TaskpoolScheduler = Device.Pool;
            Locator.CurrentMutable.Register(() => new ViewCommandBinder(), typeof(ICreatesCommandBinding));
        }
    }

    sealed class ViewCommandBinder : ICreatesCommandBinding
    {
        public int GetAffinityForObject(Type type, bool hasEventTarget) => !hasEventTarget && typeof(View).IsAssignableFrom(type) ? 6 : 0;

        public IDisposable BindCommandToObject(ICommand command, object target, IObservable<object> commandParameter)
        {
            if (command == null) return Disposable.Empty;
            var view = (View)target;
            object parameter = null;
            void Update(object sender, EventArgs e) => view.Enabled = command.CanExecute(parameter);
            void Click(object sender, EventArgs e) { if (command.CanExecute(parameter)) command.Execute(parameter); }
            var subscription = commandParameter.Subscribe(p => { parameter = p; Update(null, null); });
            command.CanExecuteChanged += Update;
            view.Click += Click;
            Update(null, null);
            return Disposable.Create(() => { subscription.Dispose(); command.CanExecuteChanged -= Update; view.Click -= Click; });
        }

        /// <summary>
        /// Ignores the event name and binds nothing, while ReactiveUI's binders run the command
        /// when the named event fires.
        /// </summary>
        public IDisposable BindCommandToObject<TEventArgs>(ICommand command, object target, IObservable<object> commandParameter, string eventName) => Disposable.Empty;
    }

    // Activated on OnResume, deactivated on OnPause, as ReactiveUI's ICanActivate fetcher reads them.
    public class ReactiveAppCompatActivity : global::AndroidX.AppCompat.App.AppCompatActivity, ICanActivate, INotifyPropertyChanged
    {
        readonly Subject<Unit> _activated = new(), _deactivated = new();
        readonly Dictionary<int, TaskCompletionSource<(Result, Intent)>> _results = new();
        public event PropertyChangedEventHandler PropertyChanged;
        public IObservable<Unit> Activated => _activated;
        public IObservable<Unit> Deactivated => _deactivated;
        protected void RaisePropertyChanged([CallerMemberName] string name = null) => PropertyChanged?.Invoke(this, new(name));
        protected override void OnResume() { base.OnResume(); _activated.OnNext(Unit.Default); }
        protected override void OnPause() { base.OnPause(); _deactivated.OnNext(Unit.Default); }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (_results.Remove(requestCode, out var result)) result.SetResult((resultCode, data));
        }

        public Task<(Result, Intent)> StartActivityForResultAsync(Intent intent, int requestCode)
        {
            var result = _results[requestCode] = new();
            StartActivityForResult(intent, requestCode);
            return result.Task;
        }
    }

    public class ReactiveAppCompatActivity<TViewModel> : ReactiveAppCompatActivity, IViewFor<TViewModel> where TViewModel : class
    {
        TViewModel _viewModel;
        /// <summary>
        /// Raises PropertyChanged even when the value is unchanged, while ReactiveUI's own setter
        /// raises it only on a change.
        /// </summary>
        public TViewModel ViewModel { get => _viewModel; set { _viewModel = value; RaisePropertyChanged(); } }
        object IViewFor.ViewModel { get => ViewModel; set => ViewModel = (TViewModel)value; }
    }

    public class ReactiveFragment : Fragment, ICanActivate, INotifyPropertyChanged
    {
        readonly Subject<Unit> _activated = new(), _deactivated = new();
        public event PropertyChangedEventHandler PropertyChanged;
        public IObservable<Unit> Activated => _activated;
        public IObservable<Unit> Deactivated => _deactivated;
        protected void RaisePropertyChanged([CallerMemberName] string name = null) => PropertyChanged?.Invoke(this, new(name));
        public override void OnResume() { base.OnResume(); _activated.OnNext(Unit.Default); }
        public override void OnPause() { base.OnPause(); _deactivated.OnNext(Unit.Default); }
    }

    public class ReactiveFragment<TViewModel> : ReactiveFragment, IViewFor<TViewModel> where TViewModel : class
    {
        TViewModel _viewModel;
        public TViewModel ViewModel { get => _viewModel; set { _viewModel = value; RaisePropertyChanged(); } }
        object IViewFor.ViewModel { get => ViewModel; set => ViewModel = (TViewModel)value; }
    }
}

namespace Plugin.CurrentActivity
{
    // Once started, its activity is the one in front on the device.
    public class CrossCurrentActivity
    {
        bool _started;
        public static CrossCurrentActivity Current { get; } = new();
        public Activity Activity => _started ? Device.Current : null;
        /// <summary>
        /// Ignores the application and registers no activity lifecycle callbacks, which
        /// Plugin.CurrentActivity uses to track the current activity.
        /// </summary>
        public void Init(Application application) => _started = true;
    }
}
