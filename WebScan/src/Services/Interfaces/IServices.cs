/*
 * Navigation, user-id reporting and photo upload contracts, with navigation steps returned as
 * observables.
 */
using System;
using System.Reactive;
using RoutiGo.Mobile.Camera.Models;
using RoutiGo.Mobile.Core.ViewModels.Interfaces;

namespace WebScan.Services.Interfaces
{
    public interface INavigationService
    {
        /// <summary>
        /// A null model lets the type argument alone pick the page, as MainActivity does for
        /// LoginViewModel.
        /// </summary>
        IObservable<Unit> Navigate<TPageViewModel>(TPageViewModel pageViewModel = null)
            where TPageViewModel : class, IPageViewModel;

        IObservable<Unit> NavigateBack();

        IObservable<Unit> PopTo<TViewModel>();
    }

    public interface IAppCenterService
    {
        void SetUserId(string userId);
    }

    public interface IPhotoService
    {
        IObservable<Unit> Send(MediaFile photo, string barcode);
    }
}
