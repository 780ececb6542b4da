// Stand-in for Awesome.Iiko.Cache (not served by NuGet): a cache whose entries live as JSON files
// in a folder under a region name, and a first-in first-out queue kept in such a cache.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Serilog;

namespace Awesome.Iiko.Cache
{
    public interface ICache<T> where T : class
    {
        /// <summary>
        /// The keys held, in ordinal order; entries older than the clean interval are removed first.
        /// </summary>
        IReadOnlyList<string> Keys { get; }

        /// <summary>
        /// Null when the key is not held.
        /// </summary>
        T Get(string key);

        void Set(string key, T value);

        void Remove(string key);
    }

    public class CacheBuilder
    {
        private string folderPath;
        private string regionName;
        private ILogger logger;
        private TimeSpan? cleanInterval;

        public CacheBuilder SetFolderPath(string path)
        {
            folderPath = path;
            return this;
        }

        public CacheBuilder SetRegionName(string name)
        {
            regionName = name;
            return this;
        }

        public CacheBuilder SetLogger(ILogger cacheLogger)
        {
            logger = cacheLogger;
            return this;
        }

        public CacheBuilder SetCleanInterval(TimeSpan interval)
        {
            cleanInterval = interval;
            return this;
        }

        public ICache<T> GetCache<T>() where T : class =>
            new FileCache<T>(Path.Combine(folderPath, regionName), cleanInterval, logger);
    }

    internal class FileCache<T> : ICache<T> where T : class
    {
        // Type names are kept for values held as interfaces, so they come back as the same concrete type.
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };

        private readonly string folder;
        private readonly TimeSpan? cleanInterval;
        private readonly ILogger logger;

        public FileCache(string folder, TimeSpan? cleanInterval, ILogger logger)
        {
            this.folder = folder;
            this.cleanInterval = cleanInterval;
            this.logger = logger;
            Directory.CreateDirectory(folder);
        }

        public IReadOnlyList<string> Keys
        {
            get
            {
                var keys = new List<string>();
                foreach (var file in new DirectoryInfo(folder).GetFiles("*.json"))
                {
                    if (cleanInterval != null && file.LastWriteTimeUtc < DateTime.UtcNow - cleanInterval)
                    {
                        logger?.Information("Cache entry {File} is older than {Interval}, removed", file.Name, cleanInterval);
                        file.Delete();
                        continue;
                    }

                    keys.Add(Path.GetFileNameWithoutExtension(file.Name));
                }

                keys.Sort(StringComparer.Ordinal);
                return keys;
            }
        }

        public T Get(string key)
        {
            var path = PathOf(key);
            return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path), Settings) : null;
        }

        public void Set(string key, T value) => File.WriteAllText(PathOf(key), JsonConvert.SerializeObject(value, typeof(T), Settings));

        public void Remove(string key) => File.Delete(PathOf(key));

        private string PathOf(string key) => Path.Combine(folder, key + ".json");
    }

    public interface ICachedQueue<T> where T : class
    {
        void Enqueue(T item);

        /// <summary>
        /// The first item, or null when the queue is empty.
        /// </summary>
        T Peek();

        T Dequeue();
    }

    /// <summary>
    /// Items are held in the cache under rising numbers, so a queue made anew on the same cache
    /// finds them in the same order.
    /// </summary>
    public class CachedQueue<T> : ICachedQueue<T> where T : class
    {
        private readonly ICache<T> cache;

        public CachedQueue(ICache<T> cache)
        {
            this.cache = cache;
        }

        public void Enqueue(T item)
        {
            lock (cache)
            {
                var last = cache.Keys.LastOrDefault();
                var next = last == null ? 0 : long.Parse(last) + 1;
                cache.Set(next.ToString("D19"), item);
            }
        }

        public T Peek()
        {
            lock (cache)
            {
                var first = cache.Keys.FirstOrDefault();
                return first == null ? null : cache.Get(first);
            }
        }

        public T Dequeue()
        {
            lock (cache)
            {
                var first = cache.Keys.FirstOrDefault();
                if (first == null)
                    return null;
                var item = cache.Get(first);
                cache.Remove(first);
                return item;
            }
        }
    }
}
