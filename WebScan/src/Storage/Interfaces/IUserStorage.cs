/*
 * Keeps a single user, with save, read and delete each returned as an observable.
 */
using System;
using System.Reactive;
using WebScan.Models;

namespace WebScan.Storage.Interfaces
{
    public interface IUserStorage
    {
        IObservable<Unit> Save(User value);
        IObservable<User> Get();
        IObservable<Unit> Delete();
    }
}
