/*
 * Resolves an application id to its product name from a local cache with a two-hour expiry,
 * querying the product client and filling the cache on a miss. If that cached path throws, it asks
 * the client directly without caching.
 */
using System;
using System.Linq;
using Common.Logging;
using SYRATO.PCSv2Clients.SharedContracts;
using SYRATO.PCSv2Clients.SharedContracts.OperationContracts;
using SYRATO.SELLEZO.OperationContracts_.Shared;

namespace SYRATO.SELLEZO.SharedComponents_;

public class PcsV2ProductInfoManager : IPcsV2ProductInfoManager
{
   private readonly IPCSv2Client _pcSv2Client;
   private readonly ILocalCache _localCache;
   /// <summary>
   /// One lock covers all ids, so lookups run one at a time, and concurrent misses for the same id
   /// query the client only once.
   /// </summary>
   private readonly object _cacheLock = new object();
   private readonly ILog _log = LogManager.GetLogger<PcsV2ProductInfoManager>();

   public PcsV2ProductInfoManager(IPCSv2Client pcSv2Client, ILocalCache localCache)
   {
      _pcSv2Client = pcSv2Client;
      _localCache = localCache;
   }

   public string GetProductNameByApplicationId(int applicationId)
   {
      try
      {
         return LoadProductNameByApplicationId(applicationId);
      }
      catch (Exception e)
      {
         // If the direct call also throws, the exception reaches the caller; no match gives an
         // empty string here, while the cached path can return null.
         _log.Error(m => m("Fehler beim Zugriff auf den lokalen Cache."), e);
         // direct access PCS V2 if cache does not work
         var product = _pcSv2Client.GetProducts().FirstOrDefault(x => x.ApplicationId == applicationId);

         return product?.ApplicationName ?? string.Empty;
      }
   }

   private string? LoadProductNameByApplicationId(int applicationId)
   {
      lock (_cacheLock)
      {
         // The key is just the id as text, so id 42 is cached under "42".
         var cacheKey = $"{applicationId}";
         if (_localCache.Contains(cacheKey))
         {
            return _localCache.Get<string>(cacheKey);
         }

         var product = _pcSv2Client.GetProducts().FirstOrDefault(x => x.ApplicationId == applicationId);

         // Expiry is absolute, two hours after this miss, and reads do not renew it.
         _localCache.Set(cacheKey, product?.ApplicationName, DateTimeOffset.Now.AddHours(2)); //jede produktinformation (für 2 std) im serverspeicher halten

         return product?.ApplicationName;
      }
   }
}
