using System;
using System.Linq;
using Common.Logging;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler
{
    public class GetEmailQueryHandler: IQueryHandler<GetEmailQuery, string>
    {
        private readonly IContextFactory _contextFactory;
        private readonly ILog _log = LogManager.GetLogger<GetEmailQueryHandler>();

        public GetEmailQueryHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public string Handle(GetEmailQuery query)
        {
            using var context = _contextFactory.CreateNonTrackingContext<SellezoContext>();
            // Any database failure is logged and turned into an empty string, so callers see an
            // error the same way as a missing address.
            try
            {
                // Only the first registration row is read.
                var email = context.OsaRegistration.FirstOrDefault();
                if (email == null || string.IsNullOrWhiteSpace(email.Email))
                {
                    return string.Empty;
                }

                return email.Email;
            }
            catch (Exception e)
            {
                _log.Error(m=>m("Fehler beim Abruf der Email-Adresse"), e);
                return string.Empty;
            }
        }
    }
}
