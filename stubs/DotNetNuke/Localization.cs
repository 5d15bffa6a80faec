// Stand-in for the DotNetNuke host: resource strings, read from the module's App_LocalResources
// .resx files, and the data cache.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Caching;
using System.Web.Hosting;
using System.Xml.Linq;

namespace DotNetNuke.Services.Localization
{
    public static class Localization
    {
        private static readonly ConcurrentDictionary<string, Dictionary<string, string>> Files =
            new ConcurrentDictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// The value of the key in "{resourceFile}.resx"; a key without a dot is looked up as
        /// "key.Text". Null when the key is not there.
        /// </summary>
        public static string GetString(string key, string resourceFile)
        {
            if (!key.Contains(".")) key += ".Text";
            var path = HostingEnvironment.MapPath(resourceFile + ".resx");
            var strings = Files.GetOrAdd(path + "|" + File.GetLastWriteTimeUtc(path).Ticks, _ =>
                XDocument.Load(path).Root.Elements("data")
                    .ToDictionary(d => (string)d.Attribute("name"), d => (string)d.Element("value")));
            string value;
            return strings.TryGetValue(key, out value) ? value : null;
        }
    }
}

namespace DotNetNuke.Common.Utilities
{
    public static class DataCache
    {
        private static MemoryCache Cache { get { return MemoryCache.Default; } }

        public static T GetCache<T>(string cacheKey)
        {
            var value = Cache.Get(cacheKey);
            return value == null ? default(T) : (T)value;
        }

        public static void SetCache(string cacheKey, object value, DateTime absoluteExpiration)
        {
            Cache.Set(cacheKey, value, new DateTimeOffset(absoluteExpiration));
        }

        /// <summary>Removes every entry.</summary>
        public static void ClearCache()
        {
            ClearCache("");
        }

        /// <summary>Removes the entries whose key starts with the prefix.</summary>
        public static void ClearCache(string cachePrefix)
        {
            foreach (var key in Cache.Select(x => x.Key).Where(k => k.StartsWith(cachePrefix, StringComparison.Ordinal)).ToList())
                Cache.Remove(key);
        }
    }
}
