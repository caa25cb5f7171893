using System.Collections.Generic;
using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler
{
    public class GetAllAcceptanceProtocolsQueryHandler : IQueryHandler<GetAllAcceptanceProtocolsQuery, IEnumerable<SharedContracts_.DataContracts.AcceptanceProtocol>>
    {
        private IContextFactory _contextFactory;

        public GetAllAcceptanceProtocolsQueryHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public IEnumerable<SharedContracts_.DataContracts.AcceptanceProtocol> Handle(GetAllAcceptanceProtocolsQuery query)
        {
            // The context is only read from and is disposed when Handle returns.
            using var sellezoContext = _contextFactory.CreateNonTrackingContext<SellezoContext>();
            // ToArray runs the whole projection, nested collections included, while the context is
            // still open; deferred enumeration would hit a disposed context.
            return sellezoContext.AcceptanceProtocols.Select(x => new SharedContracts_.DataContracts.AcceptanceProtocol
            {
                Id = x.Id,
                FailedAcceptanceProtocols = x.FailedAcceptanceProtocols.Select(f => new SharedContracts_.DataContracts.FailedAcceptanceProtocol()
                {
                    Id = f.Id,
                    TestDescription = f.TestDescription
                }),
                Description = x.Description,
                Created = x.Created,
                SuccessfulAcceptanceProtocols = x.SuccessfulAcceptanceProtocols.Select(s => new SharedContracts_.DataContracts.SuccessfulAcceptanceProtocol
                {
                    Id = s.Id,
                    TestDescription = s.TestDescription
                })
            }).ToArray();
        }
    }
}
