using System.Collections.Generic;
using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler
{
    public class GetActiveLanguagesForTranslationQueryHandler : IQueryHandler<GetActiveLanguagesForTranslationQuery, IReadOnlyList<SharedContracts_.DataContracts.LanguageForTranslation>>
    {
        private readonly IContextFactory _contextFactory;

        public GetActiveLanguagesForTranslationQueryHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public IReadOnlyList<SharedContracts_.DataContracts.LanguageForTranslation> Handle(GetActiveLanguagesForTranslationQuery query)
        {
            using (var context = _contextFactory.CreateNonTrackingContext<SellezoContext>())
            {
                return context.LanguagesForTranslation.Select(x => x.LanguageCode).ToArray()
                    .Select(x => new SharedContracts_.DataContracts.LanguageForTranslation { LanguageCode = x }).ToList();
            }
        }
    }
}
