using System;
using System.Collections.Generic;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries
{
    public class GetClientScheduledUpdatesQuery : IQuery<IEnumerable<Guid>>
    {
        public string MachineName { get; }

        public GetClientScheduledUpdatesQuery(string machineName)
        {
            MachineName = machineName;
        }
    }
}
