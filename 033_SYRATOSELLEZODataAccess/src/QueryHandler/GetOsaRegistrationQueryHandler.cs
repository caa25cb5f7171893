using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler
{
    /// <summary>
    /// Returns the one stored registration, or null when the server is not registered yet.
    /// </summary>
    public class GetOsaRegistrationQueryHandler : IQueryHandler<GetOsaRegistrationQuery, SharedContracts_.DataContracts.OsaRegistration>
    {
        private readonly IContextFactory _contextFactory;

        public GetOsaRegistrationQueryHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public SharedContracts_.DataContracts.OsaRegistration Handle(GetOsaRegistrationQuery query)
        {
            using (var context = _contextFactory.CreateNonTrackingContext<SellezoContext>())
            {
                var row = context.OsaRegistration.FirstOrDefault();
                if (row == null)
                {
                    return null;
                }

                return new SharedContracts_.DataContracts.OsaRegistration
                {
                    Osa = row.Osa,
                    Name = row.Name,
                    Street = row.Street,
                    Postal = row.Postal,
                    City = row.City
                };
            }
        }
    }
}
