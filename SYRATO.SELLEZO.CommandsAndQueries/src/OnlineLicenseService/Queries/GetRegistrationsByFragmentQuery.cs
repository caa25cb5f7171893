/*
 * Query typed to return a read-only list of RegistrationDto, keyed by a Guid FragmentId that is
 * fixed after construction.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using System;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetRegistrationsByFragmentQuery : IQuery<IReadOnlyList<RegistrationDto>>
    {
        public Guid FragmentId { get; }

        public GetRegistrationsByFragmentQuery(Guid fragmentId)
        {
            FragmentId = fragmentId;
        }
    }
}
