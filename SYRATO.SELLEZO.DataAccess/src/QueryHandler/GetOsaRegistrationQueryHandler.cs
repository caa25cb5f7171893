using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler
{
    /// <summary>
    /// Returns the one stored registration, or an empty one (Osa = Guid.Empty, the texts empty) when the server is not
    /// registered yet: its callers read the fields without a null check.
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
                    return new SharedContracts_.DataContracts.OsaRegistration
                    {
                        Name = string.Empty,
                        Street = string.Empty,
                        Postal = string.Empty,
                        City = string.Empty
                    };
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
