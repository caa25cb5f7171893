using System;
using System.Collections.Generic;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries
{
    public class GetProductVersionsByApplicationIdQuery : IQuery<IReadOnlyList<Version>>
    {
        public int ApplicationId { get; }

        public GetProductVersionsByApplicationIdQuery(int applicationId)
        {
            ApplicationId = applicationId;
        }
    }
}
