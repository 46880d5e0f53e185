/*
 * Keeps the signed-in user as a single object in the Akavache local-machine cache under a fixed
 * key. Save overwrites it, Get reads it back and Delete invalidates it.
 */
using System;
using System.Reactive;
using Akavache;
using WebScan.Models;
using WebScan.Storage.Interfaces;

namespace WebScan.Storage
{
    public class UserStorage : IUserStorage
    {
        private const string UserStorageKey = "UserStorageKey";

        private readonly IBlobCache _blobCache;

        public UserStorage(IBlobCache blobCache = null)
        {
            _blobCache = blobCache ?? BlobCache.LocalMachine;
        }

        public IObservable<Unit> Save(User value) => _blobCache.InsertObject(UserStorageKey, value);

        /// <summary>
        /// Fails with the cache's key-not-found error when no user has been saved.
        /// </summary>
        public IObservable<User> Get() => _blobCache.GetObject<User>(UserStorageKey);

        public IObservable<Unit> Delete() => _blobCache.InvalidateObject<User>(UserStorageKey);
    }
}
