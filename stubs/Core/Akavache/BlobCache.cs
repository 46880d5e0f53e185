// Replacement of Akavache: an object cache kept as JSON files in a folder (setting WEBSCAN_CACHE).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive;
using System.Reactive.Linq;
using System.Text.Json;

namespace Akavache
{
    public interface IBlobCache
    {
        IObservable<Unit> InsertObject<T>(string key, T value);
        IObservable<T> GetObject<T>(string key);
        IObservable<Unit> InvalidateObject<T>(string key);
    }

    public static class BlobCache
    {
        public static IBlobCache LocalMachine { get; set; } =
            new FileBlobCache(Environment.GetEnvironmentVariable("WEBSCAN_CACHE") ?? Path.Combine(Path.GetTempPath(), "webscan-cache"));
    }

    public class FileBlobCache(string folder) : IBlobCache
    {
        private string PathOf<T>(string key) => Path.Combine(folder, $"{typeof(T).FullName}.{key}.json");

        public IObservable<Unit> InsertObject<T>(string key, T value) => Observable.Start(() =>
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(PathOf<T>(key), JsonSerializer.Serialize(value));
        });

        public IObservable<T> GetObject<T>(string key) => Observable.Start(() => File.Exists(PathOf<T>(key))
            ? JsonSerializer.Deserialize<T>(File.ReadAllText(PathOf<T>(key)))
            : throw new KeyNotFoundException(key));

        public IObservable<Unit> InvalidateObject<T>(string key) => Observable.Start(() => File.Delete(PathOf<T>(key)));
    }
}
