/*
 * Replaces the whole stored list of translation languages with the language codes carried by the
 * command, all within one tracking context.
 */
using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler
{
    public class AddOrUpdateLanguagesForTranslationCommandHandler : ICommandHandler<AddOrUpdateLanguagesForTranslationCommand>
    {
        private readonly IContextFactory _contextFactory;

        public AddOrUpdateLanguagesForTranslationCommandHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public void Handle(AddOrUpdateLanguagesForTranslationCommand command)
        {
            using (var context = _contextFactory.CreateTrackingContext<SellezoContext>())
            {
                // Every existing row is marked for deletion first, so the table ends up holding
                // exactly the codes sent. An empty command list leaves the table empty.
                context.LanguagesForTranslation.RemoveRange(context.LanguagesForTranslation);

                var codes = command.LanguagesForTranslation.Select(x => new LanguageForTranslation { LanguageCode = x.LanguageCode }).ToArray();
                context.LanguagesForTranslation.AddRange(codes);

                // The removals and the inserts are sent together by this one SaveChanges call.
                context.SaveChanges();
            }
        }
    }
}
