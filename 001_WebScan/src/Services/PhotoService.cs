using System;
using System.Reactive;
using System.Reactive.Linq;
using Refit;
using RoutiGo.Mobile.Camera.Models;
using Splat;
using WebScan.Services.Interfaces;

namespace WebScan.Services
{
    /// <summary>
    /// Uploads a photo for a barcode as a multipart request.
    /// </summary>
    public class PhotoService : IPhotoService
    {
        private readonly IRoutigoApi _routigoApi;

        public PhotoService(IRoutigoApi routigoApi = null)
        {
            // Resolution failures are swallowed, so _routigoApi can stay null, and Send would then
            // throw NullReferenceException.
            try
            {
            _routigoApi = routigoApi ?? Locator.Current.GetService<IRoutigoApi>();
             }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// The server's string reply is discarded; only completion or an error matters.
        /// </summary>
        public IObservable<Unit> Send(MediaFile photo, string barcode) =>
            _routigoApi.SendPhoto(barcode, new ByteArrayPart(photo.Bytes,"photo.jpeg"))
                       .Select(_ => Unit.Default);
    }
}
