using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using MoreLinq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler
{
    public class GetUsedSyratoProductsByActiveClientsQueryHandler : IQueryHandler<GetUsedSyratoProductsByActiveClientsQuery, IReadOnlyList<SoftwareDto>>
    {
        private readonly IContextFactory _contextFactory;

        public GetUsedSyratoProductsByActiveClientsQueryHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public IReadOnlyList<SoftwareDto> Handle(GetUsedSyratoProductsByActiveClientsQuery query)
        {
            using (SellezoContext context = _contextFactory.CreateNonTrackingContext<SellezoContext>())
            {
                // Only software seen on at least one client refreshed fewer than 30 whole days ago
                // is kept; DiffDays counts day boundaries crossed, so a refresh late yesterday
                // counts as 1. DateTime.Now is the server's local time.
                var result = context.Software.Include(x => x.Clients).Where(y => y.Clients.Any(cl => DbFunctions.DiffDays(cl.LastRefresh, DateTime.Now) < 30))
                    .Where(x => x.Publisher == "SYRATO EDV Ing. Büro GmbH" || 
                                x.Publisher == "GCS Garage + Carrosserie System GmbH" ||
                                x.Publisher == "EurotaxGlass's Österreich GmbH")
                    .Select(y => new SoftwareDto
                    {
                        Name = y.Name,
                        Version = y.Version
                    }).ToList();

                var listToReturn = new List<SoftwareDto>();

                // The "Eurotax EWM + AW-Plus" entry is dropped only when one of the four vehicle
                // products is also in the result; on its own it stays.
                if (result.Any(x=>x.Name == "Eurotax EWM + AW-Plus"))
                {
                    if (result.Any(x => x.Name == "Vehicle Calculation System" || 
                                        x.Name == "Vehicle Trading System" ||  
                                        x.Name == "VxS Austria, VxS Germany" || 
                                        x.Name == "Vehicle Easy System"))
                    {
                        result.RemoveAll(x => x.Name == "Eurotax EWM + AW-Plus");
                    }
                }

                //Take only the last version of one product (if we have more than one version for one product in the database):
                foreach (var group in result.GroupBy(x=>x.Name).ToList())
                {
                    // A single number like "5" counts as 5.0; text that isn't a numeric version,
                    // such as "1.2a", ranks lowest instead of failing the whole query.
                    // MaxBy returns every entry tied for the highest version, so identical rows
                    // all stay. Example: 1.10.0 beats 1.9.3 because parts compare as numbers.
                    var groupInTable = group.MaxBy(x => ParseVersion(x.Version)).ToList();
                    listToReturn.AddRange(groupInTable);
                }

                // Result is in groups of the same name, not sorted.
                return listToReturn;
            }
        }

        internal static Version ParseVersion(string text)
        {
            Version version;
            if (Version.TryParse(text, out version))
                return version;
            int major;
            if (int.TryParse(text, out major) && major >= 0)
                return new Version(major, 0);
            return new Version(0, 0);
        }
    }
}
