/*
 * CQRS query that returns an int count for the text held in its settable Filter property.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.LicensingApp.Queries
{
    public class GetFilteredEvsaNexsCountQuery : IQuery<int>
    {
        public string Filter { get; set; }
    }
}
