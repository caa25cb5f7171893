/*
 * Reverts AddClientScheduledUpdates by dropping the sellezo.ClientScheduledUpdates table together
 * with every row it holds.
 */
namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System.Data.Entity.Migrations;
    using System.Data.SqlClient;
    
    public partial class AddClientScheduledUpdates : DbMigration
    {
        public override void Down()
        {
            DropTable("sellezo.ClientScheduledUpdates");
        }
    }
}
