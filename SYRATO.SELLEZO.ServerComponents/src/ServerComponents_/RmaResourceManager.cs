/*
 * Gathers resource records from every RMA service registered for one application and turns them
 * into one row per planning group. GetAllResources gets the connection list from the
 * connection-info admin service over a named pipe, then calls each connection's REST endpoint in
 * parallel and decodes the JSON. A failing service or payload is logged and gives an empty list,
 * so the other services' data still comes back. GetRmaResourcesByPlanningGroups then numbers each
 * resource and group pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Logging;
using SYRATO.ConnectionInfoServiceShared.DataContracts;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using Newtonsoft.Json;
using RestSharp;

namespace SYRATO.SELLEZO.ServerComponents_
{
    public class RmaResourceManager : IRmaResourceManager
    {
        #region Attributes

        private readonly ILog _log = LogManager.GetLogger<RmaResourceManager>();

        #endregion

        #region Methods

        public IReadOnlyList<RmaResource> GetAllResources()
        {
            var connections = ChannelFactoryBuilder
                .GetPipeFactory<SYRATO.ConnectionInfoServiceShared.OperationContracts.IConnectionInfoServiceAdminClient>(ServiceAddresses.ConnectionInfoServiceAdminPipeClient)
                .CreateChannel()
                .Execute(c => c
                .GetConnectionsByAppId(195000)
                .ToList());

            // Runs up to 12 connections at once, and the query is not ordered, so the combined
            // list does not follow the connection order.
            return connections
                .AsParallel()
                .WithExecutionMode(ParallelExecutionMode.ForceParallelism)
                .WithDegreeOfParallelism(12)
                .Select(x =>
                {
                    try
                    {
                        var client = new RestClient(x.ConnectionString);
                        var request = new RestRequest("api/MOW/GetAllResources", Method.GET);
                        var response = client.Execute(request);

                        // Only codes 200 through 399 count as success; any other code, including 0
                        // when no response arrived, becomes an exception that the catch below
                        // logs.
                        if ((int)response.StatusCode < 200 || (int)response.StatusCode >= 400)
                            throw new Exception(response.StatusDescription, response.ErrorException);

                        var rmaResources = DeserializeRmaResource(response.Content);
                        if (x.IsDefault) // Default connection has no prefix
                            return rmaResources;

                        // Add prefix for all other connections
                        foreach (var rmaResource in rmaResources)
                        {
                            // Prefixing keeps group names distinct across services, e.g.
                            // connection "North" with group "A" gives "North - A".
                            rmaResource.AssignedPlanningGroupNames = rmaResource.AssignedPlanningGroupNames.Select(y => x.Name + " - " + y).ToList();
                        }

                        return rmaResources;
                    }
                    catch (Exception e)
                    {
                        _log.Warn(m => m("Bei der Kommunikation mit dem RMA Service {0} bei Adresse {1} ist ein Fehler aufgetreten", x.Name, x.ConnectionString), e);
                        // An empty list lets SelectMany skip this connection instead of failing
                        // the whole query.
                        return new List<RmaResource>();
                    }
                })
                .SelectMany(x => x)
                .ToList();
        }

        public IReadOnlyList<RmaResourceData> GetRmaResourcesByPlanningGroups(IReadOnlyList<RmaResource> allResources)
        {
            if (!allResources.Any())
                return new List<RmaResourceData>();

            var id = 0;

            // Both projections share this counter, and ToList runs this one first, so ids continue
            // across both: R1 with groups A and B plus R2 with none gives 0 (R1, A), 1 (R1, B), 2
            // (R2, placeholder group).
            var result = allResources.SelectMany(x => x.AssignedPlanningGroupNames.Select(groupName => new RmaResourceData
            {
                Name = x.Name,
                AssignedPlanningGroupName = groupName,
                RmaResourceKeyData = new RmaResourceKeyData
                {
                    Id = id++,
                    Key = x.Key
                }
            })).ToList();

            result.AddRange(
                allResources.Where(x => !x.AssignedPlanningGroupNames.Any()).Select(y => new RmaResourceData
                {
                    Name = y.Name,
                    AssignedPlanningGroupName = "Ohne Planungsgruppe",
                    RmaResourceKeyData = new RmaResourceKeyData
                    {
                        Id = id++,
                        Key = y.Key
                    }
                }).ToList());

            return result;
        }

        /// <summary>
        /// Unwraps the Item list from the response envelope; malformed JSON or a null envelope is
        /// logged and becomes an empty list.
        /// </summary>
        private IReadOnlyList<RmaResource> DeserializeRmaResource(string responseContent)
        {
            try
            {
                return JsonConvert.DeserializeObject<RmaResourceResponse>(responseContent).Item;
            }
            catch (Exception e)
            {
                _log.Warn(m => m("Beim konvertieren der Rma Ressource ist ein Fehler aufgetreten"), e);
                return new List<RmaResource>();
            }
        }

        #endregion
    }
}
