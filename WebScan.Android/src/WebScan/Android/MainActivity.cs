/*
 * Shows the main layout, stores this activity as the current context in the accessor resolved
 * through Splat, and creates the main view model. On a fresh start only, it adds the scanning
 * fragment, whose view model gets this activity as its navigation service. Immersive sticky mode
 * is reapplied on every focus or configuration change.
 */
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using AndroidX.AppCompat.App;
using Splat;
using WebScan.Android.View;
using WebScan.Services.Interfaces;
using WebScan.ViewModels;

namespace WebScan.Android;

public partial class MainActivity : AppCompatActivity, INavigationService
{
  protected override void OnCreate(global::Android.OS.Bundle? savedInstanceState)
  {
    base.OnCreate(savedInstanceState);
    SetContentView(Resource.Layout.main);
    
    var contextAccessor = Locator.Current.GetService<IContextAccessor>()!;
    contextAccessor.CurrentContext = this;

    ViewModel = new MainViewModel();
    // After recreation the saved state is non-null, so no second scanning fragment is added.
    if (savedInstanceState == null)
      ShowFragment(new ScanningFragment { ViewModel = new ScanningViewModel(this) }, false);
  }

  public override void OnWindowFocusChanged(bool hasFocus)
  {
    base.OnWindowFocusChanged(hasFocus);

    this.SetImmersiveStickyMode();
  }

  public override void OnConfigurationChanged(Configuration newConfig)
  {
    base.OnConfigurationChanged(newConfig);
    
    this.SetImmersiveStickyMode();
  }
}
