/*
 * Wraps MemoryCache.Default, the process-wide cache, so all LocalCache instances see the same
 * entries; Set replaces an existing key and expires it at the given absolute time.
 */
using System;
using System.Runtime.Caching;
using SYRATO.SELLEZO.OperationContracts_.Shared;

namespace SYRATO.SELLEZO.SharedComponents_;

public class LocalCache : ILocalCache
{
    private readonly ObjectCache _cache = MemoryCache.Default;

    public bool Contains(string key)
    {
        return _cache.Contains(key);
    }
    
    public T Get<T>(string key)
    {
        return (T) _cache[key];
    }

    public void Set(string key, object value, DateTimeOffset expirationTime)
    {
        _cache.Set(key, value, expirationTime);
    }

    public void Remove(string key)
    {
        _cache.Remove(key);
    }
}
