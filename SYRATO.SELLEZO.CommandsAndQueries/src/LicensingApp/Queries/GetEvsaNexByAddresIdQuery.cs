/*
 * CQRS query that asks for EvsaNexDto records by AddresId.
 */
using System.Collections.Generic;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.LicensingApp.Queries
{
    public class GetEvsaNexByAddresIdQuery : IQuery<IEnumerable<EvsaNexDto>>
    {
        /// <summary>
        /// This value is nullable, so a query can be built with no address; the constructor passes
        /// null through unchanged.
        /// </summary>
        public int? AddresId { get; }

        public GetEvsaNexByAddresIdQuery(int? addresId)
        {
            AddresId = addresId;
        }
    }
}
