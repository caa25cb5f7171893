/*
 * Persists a new acceptance protocol from an AddAcceptanceProtocolCommand. It builds fresh
 * entities from the command's description and from the test descriptions of its failed and
 * successful child entries, then saves them through one tracking context.
 */
using System.Linq;

using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler
{
    public class AddAcceptanceProtocolCommandHandler : ICommandHandler<AddAcceptanceProtocolCommand>
    {
        private readonly IContextFactory _contextFactory;

        public AddAcceptanceProtocolCommandHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public void Handle(AddAcceptanceProtocolCommand command)
        {
            using (SellezoContext context = _contextFactory.CreateTrackingContext<SellezoContext>())
            {
                // Only Description and each child's TestDescription are copied. A null child
                // collection stays null through the ?. operator rather than becoming an empty
                // array. command.AcceptanceProtocol itself must be non-null.
                var entity = new AcceptanceProtocol()
                {
                    Description = command.AcceptanceProtocol.Description,
                    FailedAcceptanceProtocols = command.AcceptanceProtocol.FailedAcceptanceProtocols
                        ?.Select(x => new FailedAcceptanceProtocol()
                        {
                            TestDescription = x.TestDescription,

                        }).ToArray(),
                    SuccessfulAcceptanceProtocols = command.AcceptanceProtocol.SuccessfulAcceptanceProtocols?.Select(
                        x => new SuccessfulAcceptanceProtocol() { TestDescription = x.TestDescription }).ToArray()
                };
                context.AcceptanceProtocols.Add(entity);

                // The children are inserted in the same SaveChanges as their parent because they
                // are reachable from the added entity.
                context.SaveChanges();
            }
        }
    }
}
