using System;
using Android.Content;
using ReactiveUI;
using WebScan.Models.Interfaces;

namespace WebScan.Android.Services.Interfaces
{
    public interface IAlertService
    {
        /// <summary>
        /// Answers each request of the interaction with an alert dialog shown on the context.
        /// </summary>
        IDisposable RegisterAlert(Interaction<IAlert, bool> interaction, Context context);
    }
}
