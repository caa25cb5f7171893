/*
 * Deletes one file information record by id and throws ObjectNotFoundException, naming the id,
 * when no record matches.
 */
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using System.Data.Entity;
using System.Data.Entity.Core;
using System.Linq;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler
{
    public class RemoveFileInformationCommandHandler : ICommandHandler<RemoveFileInformationCommand>
    {
        private readonly IContextFactory _contextFactory;

        public RemoveFileInformationCommandHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public void Handle(RemoveFileInformationCommand command)
        {
            using (var dataContext = _contextFactory.CreateTrackingContext<SellezoContext>())
            {
                // Lookup and removal share one tracking context, so the entity loaded here is the
                // one marked deleted. Nothing related is loaded, which leaves dependent data to
                // the model's delete rules at SaveChanges.
                var fileInfo = dataContext.FileInformations.FirstOrDefault(x => x.Id == command.Id);

                if (fileInfo == null)
                {
                    throw new ObjectNotFoundException($"FileInformation mit der ID '{command.Id}' nicht gefunden.");
                }

                dataContext.FileInformations.Remove(fileInfo);
                dataContext.SaveChanges();
            }
        }
    }
}
