/*
 * Returns the distinct names of software records whose publisher is one of four fixed publisher
 * strings. The records are read through a non-tracking context that is disposed before the handler
 * returns.
 */
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using System.Collections.Generic;
using System.Linq;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.DataAccess_.Context;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler
{
    public class GetUsedSyratoProductsQueryHandler : IQueryHandler<GetUsedSyratoProductsQuery , IReadOnlyList<string>>
    {
        private readonly IContextFactory _contextFactory;

        public GetUsedSyratoProductsQueryHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public IReadOnlyList<string> Handle(GetUsedSyratoProductsQuery query)
        {
            using (SellezoContext context = _contextFactory.CreateNonTrackingContext<SellezoContext>())
            {
                // Only records whose Publisher matches one of these strings are returned.
                string[] publishersToLookFor = new[] {
                    "SYRATO EDV Ing. Büro GmbH",
                    "GCS Garage + Carrosserie System GmbH",
                    "EurotaxGlass's Österreich GmbH",
                    "DF Deutsche Fiskal GmbH"
                };

                // Contains on the local array is part of the database filter, and Distinct
                // collapses several versions of one product to a single name. ToList runs the
                // query before the context is disposed.
                return context.Software
                    .Where(software => publishersToLookFor.Contains(software.Publisher))
                    .Select(y => y.Name).Distinct().ToList();
        }
    }
}
}
