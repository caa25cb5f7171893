/*
 * Appends one new TseArchive row per call from the DTO in the command. Existing archives are never
 * looked up or updated.
 */
using System;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands.TSE;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler.TSE
{
    public class AddTseDataCommandHandler : ICommandHandler<AddTseDataCommand>
    {
        private readonly IContextFactory _contextFactory;

        public AddTseDataCommandHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public void Handle(AddTseDataCommand command)
        {
            using (var context = _contextFactory.CreateTrackingContext<SellezoContext>())
            {
                // Each call gets a fresh Guid, so sending the same data twice stores it twice.
                context.TseArchives.Add(new TseArchive
                {
                    CompanyId = command.TseArchiveDto.CompanyId,
                    Id = Guid.NewGuid(),
                    CashTerminalSerialNumber = command.TseArchiveDto.CashTerminalSerialNumber,
                    CreateDate = DateTime.Today,
                    Date = command.TseArchiveDto.FromDate,
                    TseData = command.TseArchiveDto.TseData
                });

                context.SaveChanges();
            }
        }
    }
}
