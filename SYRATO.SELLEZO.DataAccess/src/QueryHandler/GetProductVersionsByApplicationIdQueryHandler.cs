/*
 * Computes the distinct versions that active clients use of the products registered under one
 * application id. Product infos filtered by that id are inner-joined by name with the used-product
 * list from another query, and each match is parsed to a Version before duplicates are removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Server;
using MoreLinq;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler
{
    public class GetProductVersionsByApplicationIdQueryHandler : IQueryHandler<GetProductVersionsByApplicationIdQuery, IReadOnlyList<Version>>
    {
        private readonly IQueryProcessor _queryProcessor;
        private readonly IProductInfoManager _productInfoManager;

        public GetProductVersionsByApplicationIdQueryHandler(IQueryProcessor queryProcessor,
            IProductInfoManager productInfoManager)
        {
            _queryProcessor = queryProcessor;
            _productInfoManager = productInfoManager;
        }

        public IReadOnlyList<Version> Handle(GetProductVersionsByApplicationIdQuery query)
        {
            var syratoProductInfos = _productInfoManager.GetSyratoProducts().Where(x => x.ApplicationId == query.ApplicationId);

            // ToList materializes the list at once, so the nested query runs here, before the join
            // is built.
            var clientUsedProducts = _queryProcessor.Process(new GetUsedSyratoProductsByActiveClientsQuery()).ToList();

            // Products are matched by name: the info's ApplicationName must equal the reported
            // Name. A single number like "5" counts as 5.0 and other text as 0.0, as in that query.
            var joined = syratoProductInfos.Join(clientUsedProducts, info => info.ApplicationName, used => used.Name, (info, used) => GetUsedSyratoProductsByActiveClientsQueryHandler.ParseVersion(used.Version));

            // Version compares by value, so two clients both on "5.1" give a single 5.1 entry, and
            // the order of first occurrence is kept.
            return joined.DistinctBy(x => x).ToList();
        }
    }
}
