/*
 * Uploads a captured photo for a barcode through the Refit API and reduces the response to a Unit
 * completion signal.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Refit;
using RoutiGo.Mobile.Camera.Models;
using Splat;
using WebScan.Services.Interfaces;

namespace WebScan.Services
{
    public class PhotoService : IPhotoService
    {
        private readonly IRoutigoApi _routigoApi;
        private readonly System.Exception _routigoApiError;

        public PhotoService(IRoutigoApi routigoApi = null)
        {
            // A resolution failure is kept, and every Send fails with it as its cause.
            try
            {
            _routigoApi = routigoApi ?? Locator.Current.GetService<IRoutigoApi>();
             }
            catch (System.Exception exception)
            {
                _routigoApiError = exception;
            }
        }

        /// <summary>
        /// The photo bytes go out as a single part named photo.jpeg. The string response from the
        /// server is discarded.
        /// </summary>
        public IObservable<Unit> Send(MediaFile photo, string barcode) =>
            _routigoApiError != null ? Observable.Throw<Unit>(_routigoApiError) :
            _routigoApi.SendPhoto(barcode, new ByteArrayPart(photo.Bytes,"photo.jpeg"))
                       .Select(_ => Unit.Default);
    }
}
