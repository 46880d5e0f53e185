/*
 * Shows an Android dialog for each ReactiveUI alert interaction and passes the user's choice back
 * as the interaction's bool output. The handler builds a dialog whose positive button answers
 * true. When the input is a concrete Alert, the dialog also gets a negative button and can be
 * dismissed, and both of these answer false. Each outcome sets the output and then completes a
 * subject. The interaction receives that subject's observable, so it waits until the dialog is
 * answered. Disposing the returned IDisposable unregisters the handler.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using WebScan.Android.Services.Interfaces;
using WebScan.Models;
using WebScan.Models.Interfaces;
using Dialog = Android.App.Dialog;
using R = Android.Resource;
using EventExtensions = Android.App.EventExtensions;
using System.Reactive.Linq;
using ReactiveUI;
using Res = WebScan.Resources;
using TextAlignment = Android.Views.TextAlignment;
using System.Reactive;
using System.Reactive.Subjects;

namespace WebScan.Android.Services
{
    public class AlertService: IAlertService
    {
        public IDisposable RegisterAlert(Interaction<IAlert, bool> interaction, Context context)
        {
            return interaction.RegisterHandler(interactionContext =>
            {
                // The subject never emits a value; only its completion tells the interaction that
                // this handler has finished.
                var subject = new Subject<Unit>();
                // The dialog starts non-cancelable, so back presses and outside touches are
                // ignored and only the positive button closes a plain IAlert.
                AlertDialog.Builder buildingAlert = new AlertDialog.Builder(context)
                    .SetCancelable(false)
                    .SetTitle(interactionContext.Input.Title)
                    .SetMessage(interactionContext.Input.Message)
                    .SetPositiveButton(interactionContext.Input.PositiveOption, (sender, args) =>
                    {
                        SetOutput(interactionContext, true);
                        subject.OnCompleted();
                    });
                
                // Only an Alert carries a negative option, so only Alert dialogs become cancelable
                // and offer a way to answer false.
                if (interactionContext.Input is Alert alert)
                {
                    buildingAlert
                        .SetCancelable(true)
                        .SetNegativeButton(alert.NegativeOption, (sender, args) =>
                        {
                            SetOutput(interactionContext, false);
                            subject.OnCompleted();
                        });
                }

                // Show both builds and displays the dialog, and it returns the instance whose
                // Cancel event is observed below.
                var createdAlert = buildingAlert.Show();

                // Cancel fires when a cancelable dialog is dismissed by back or by an outside
                // touch, and this is treated the same as the negative answer.
                EventExtensions.Events(createdAlert).CancelEvent
                        .Do(_ =>
                        {
                            SetOutput(interactionContext, false);
                            subject.OnCompleted();
                        })
                        .Subscribe();
                
                return subject.AsObservable();
            });
        }

        /// <summary>
        /// SetOutput is called before the subject completes in every path, so the answer is in
        /// place when the interaction resumes.
        /// </summary>
        private static void SetOutput(IInteractionContext<IAlert, bool> context, bool output)
        {
            try
            {
                context.SetOutput(output);
            }
            catch (InvalidOperationException)
            {
                // попытка установить вывод в процессе уничтожения ViewModel, можно проигнорировать
            }
        }
    }
}
