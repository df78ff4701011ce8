/*
 * Loads resources through Resources.Load and keeps every non-null result by path, so later
 * requests for the same path skip loading. Failed loads are not cached and are retried on each
 * call.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ResourceCaches
{
    internal class CacheImpl : Provider, ResourceCache
    {
        private readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();

        public T GetResource<T>(string resourcePath) where T : Object
        {
            if (_cache.ContainsKey(resourcePath))
            {
                // A path cached under one type and then requested as an incompatible type makes
                // this cast throw.
                return (T) _cache[resourcePath];
            }

            var res = Resources.Load<T>(resourcePath);
            if (res != null)
            {
                _cache.Add(resourcePath, res);
            }

            return res;
        }

        public void Start()
        {
        }

        public void Destroy()
        {
        }
    }
}
