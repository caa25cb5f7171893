/*
 * Stores the system information text carried by the command as a new row, stamped with the local
 * time and a freshly generated Guid key. The row is added to a new tracking context, saved and the
 * context is disposed, all inside the single Handle call.
 */
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using System;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler
{
    internal class AddSystemInfoCommandHandler : ICommandHandler<AddSystemInfoCommand>
    {
        private readonly IContextFactory _contextFactory;

        public AddSystemInfoCommandHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public void Handle(AddSystemInfoCommand command)
        {
            using (var dataContext = _contextFactory.CreateTrackingContext<SellezoContext>())
            {
                // DateTime.Now is local time, not UTC, and the key is assigned here, so two calls
                // with identical text still produce two distinct rows.
                var systemInformation = new SystemInformation
                {
                    Date = DateTime.Now,
                    SystemInfo = command.SystemInfo,
                    SystemInfoId = Guid.NewGuid()
                };

                dataContext.SystemInformations.Add(systemInformation);
                dataContext.SaveChanges();
            }
        }
    }
}
