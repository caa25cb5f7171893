/*
 * Reverts AddTechAndUpdatesEmails by removing the two e-mail columns from
 * sellezo.OsaRegistrations, so any values stored in them are lost.
 */
namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System.Data.Entity.Migrations;
    using System.Data.SqlClient;
    
    public partial class AddTechAndUpdatesEmails : DbMigration
    {
        public override void Down()
        {
            DropColumn("sellezo.OsaRegistrations", "UpdatesEmail");
            DropColumn("sellezo.OsaRegistrations", "TechEmail");
        }
    }
}
