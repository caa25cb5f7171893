/*
 * Mutable CQRS query for EvsaNexDto records. It carries a text filter, a sort column and
 * direction, an Ordering list and Skip/Take paging, and each property keeps its default until set.
 */
using System.Collections.Generic;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.LicensingApp.Queries
{
    public class GetAllEvsaNexsQuery : IQuery<IEnumerable<EvsaNexDto>>
    {
        public string Filter { get; set; }
        public string Direction { get; set; }
        public int Column { get; set; }
        public int Skip { get; set; }
        public int Take { get; set; }
        public IEnumerable<Ordering> Ordering { get; set; }
    }
}
