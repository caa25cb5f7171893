/*
 * Returns the 200 most recent protocol entries, newest first, as DTOs whose stored status is cast
 * to ClientStatus.
 */
using System.Collections.Generic;
using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler
{
    public class ProtocolsQueryHandler : IQueryHandler<ProtocolsQuery, IEnumerable<ProtocolDto>>
    {
        private readonly IContextFactory _contextFactory;

        public ProtocolsQueryHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public IEnumerable<ProtocolDto> Handle(ProtocolsQuery query)
        {
            using (SellezoContext sellezoContext = _contextFactory.CreateNonTrackingContext<SellezoContext>())
            {
                // Ordering before Take makes the database keep the newest rows; with Take first,
                // the 200 would be arbitrary. Entries with the same TimeStamp have no fixed order
                // among themselves. The cast to ClientStatus is a plain numeric cast, so a stored
                // value with no matching enum member is passed on unchanged.
                return sellezoContext.Protocols.OrderByDescending(x => x.TimeStamp).Take(200).Select(p => new ProtocolDto
                {
                    MachineName = p.MachineName,
                    Action = p.Action,
                    Arguments = p.Arguments,
                    ExitCode = p.ExitCode,
                    ProcessName = p.ProcessName,
                    TimeStamp = p.TimeStamp,
                    Status = (ClientStatus) p.Status
                }).ToArray();
            }
        }
    }
}
