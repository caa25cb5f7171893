/*
 * CQRS query that carries a sequence of OsaId Guids and returns a read-only list of EvsaNexDto.
 */
using System;
using System.Collections.Generic;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.LicensingApp.Queries
{
    public class GetEvsaNexQuery : IQuery<IReadOnlyList<EvsaNexDto>>
    {
        /// <summary>
        /// This is held as an IEnumerable, so a deferred sequence is re-evaluated each time a
        /// handler enumerates it.
        /// </summary>
        public IEnumerable<Guid> OsaIds { get; }

        public GetEvsaNexQuery(IEnumerable<Guid> osaIds)
        {
            OsaIds = osaIds;
        }
    }
}
