using System.Collections.Generic;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands
{
    public class AddOrUpdateLanguagesForTranslationCommand : ICommand
    {
        public IReadOnlyList<LanguageForTranslation> LanguagesForTranslation { get; }

        public AddOrUpdateLanguagesForTranslationCommand(IReadOnlyList<LanguageForTranslation> languagesForTranslation)
        {
            LanguagesForTranslation = languagesForTranslation;
        }
    }
}
