/*
 * Stores the SQL maintenance settings text in the Setting row whose Id is
 * SqlMaintenanceConstants.IdForDatabase. The row is inserted when missing and overwritten
 * otherwise. The context is used only to check whether the row exists; both writes are raw SQL
 * that runs immediately.
 */
using System.Data.SqlClient;
using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler
{
    internal class SaveSqlMaintenanceSettingsCommandHandler : ICommandHandler<SaveSqlMaintenanceSettingsCommand>
    {
        private readonly IContextFactory _contextFactory;

        public SaveSqlMaintenanceSettingsCommandHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public void Handle(SaveSqlMaintenanceSettingsCommand command)
        {
            using (var context = _contextFactory.CreateTrackingContext<SellezoContext>())
            {
                // The existence check goes through the context, but ExecuteSqlCommand bypasses
                // change tracking. That is why no SaveChanges follows either branch.
                if (context.Settings.FirstOrDefault(x => x.Id == SqlMaintenanceConstants.IdForDatabase) == null)
                {
                    const string sql = "INSERT INTO sellezo.Setting(Id,Parameter) VALUES (@Id,@Parameter)";

                    context.Database.ExecuteSqlCommand(sql,
                        new SqlParameter("@Id", SqlMaintenanceConstants.IdForDatabase),
                        new SqlParameter("@Parameter", command.Settings));
                }
                else
                {
                    // Only the Parameter column is overwritten. The Id stays the fixed maintenance
                    // key.
                    context.Database.ExecuteSqlCommand("UPDATE sellezo.Setting SET Parameter = @Parameter WHERE Id = @Id",
                        new SqlParameter("@Id", SqlMaintenanceConstants.IdForDatabase),
                        new SqlParameter("@Parameter", command.Settings));
                }
            }
        }
    }
}
