using System.Collections.Generic;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.OperationContracts_.Server
{
    public interface ILanguageManager
    {
        IReadOnlyList<Language> GetDefaultLanguages();

        IReadOnlyList<LanguageWithActiveFlag> GetLanguagesWithActiveFlag();

        void UpdateLanguagesForTranslation(IReadOnlyList<LanguageForTranslation> languages);

        IReadOnlyList<Language> GetActiveLanguages();
    }
}
