/*
 * Each operation is queued on RxApp's main-thread scheduler through Observable.Start, which
 * schedules the work when the method is called, not when the result is subscribed; the returned
 * observable only reports completion.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Android.Content;
using AndroidX.Fragment.App;
using ReactiveUI;
using RoutiGo.Mobile.Core.ViewModels.Interfaces;
using WebScan.Android.View;
using WebScan.Services.Interfaces;
using WebScan.ViewModels;

namespace WebScan.Android;

/// <summary>
/// The main screen is the navigation service of its fragments: pages are swapped in its frame,
/// and the login page replaces the whole task.
/// </summary>
public partial class MainActivity
{
  public MainViewModel ViewModel { get; private set; }

  public IObservable<Unit> Navigate<TPageViewModel>(TPageViewModel pageViewModel = null) where TPageViewModel : class, IPageViewModel
  {
    return Observable.Start(() =>
    {
      // Only a ConfirmationViewModel instance or a null model typed as LoginViewModel matches; any
      // other model passes through without navigating, and the observable still completes.
      switch (pageViewModel)
      {
        case ConfirmationViewModel confirmationViewModel:
          ShowFragment(new ConfirmationFragment { ViewModel = confirmationViewModel }, true);
          break;
        case null when typeof(TPageViewModel) == typeof(LoginViewModel):
          var intent = new Intent(this, typeof(LoginActivity));
          // ClearTask together with NewTask removes the main activity from the task, so back
          // cannot return to it from the login screen.
          intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
          StartActivity(intent);
          break;
      }
    }, RxApp.MainThreadScheduler);
  }

  public IObservable<Unit> NavigateBack() =>
    Observable.Start(() => SupportFragmentManager.PopBackStack(), RxApp.MainThreadScheduler);

  public IObservable<Unit> PopTo<TViewModel>()
  {
    throw new NotSupportedException();
  }

  private void ShowFragment(Fragment fragment, bool addToBackStack)
  {
    // Replace removes whichever fragment the container held; with a back-stack entry,
    // NavigateBack's PopBackStack brings that fragment back.
    var transaction = SupportFragmentManager.BeginTransaction().Replace(Resource.Id.fragment_container, fragment);
    if (addToBackStack)
      transaction.AddToBackStack(null);
    transaction.Commit();
  }
}
