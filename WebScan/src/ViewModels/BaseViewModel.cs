/*
 * Gives each view model the activator that its WhenActivated blocks need.
 */
using ReactiveUI;

namespace WebScan.ViewModels
{
    public abstract class BaseViewModel : ReactiveObject, IActivatableViewModel
    {
        public ViewModelActivator Activator { get; } = new ViewModelActivator();
    }
}
