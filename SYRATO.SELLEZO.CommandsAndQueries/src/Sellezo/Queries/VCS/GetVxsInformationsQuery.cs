using System;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.VCS
{
    public class GetVxsInformationsQuery : IQuery<VxsInfos>
    {
        public Guid OsaId { get; }

        public GetVxsInformationsQuery(Guid osaId)
        {
            OsaId = osaId;
        }
    }
}
