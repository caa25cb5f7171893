/*
 * Adds an InstallationDate column to both Software and InstallReports; Down drops them again,
 * discarding any stored values.
 */
namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System.Data.Entity.Migrations;

    public partial class UpdateSoftwareAndInstallReport : DbMigration
    {
        public override void Up()
        {
            // No nullable argument is passed, so the column allows nulls and existing rows start
            // with null.
            AddColumn("sellezo.Software", "InstallationDate", c => c.DateTime(precision: 7, storeType: "datetime"));
            AddColumn("sellezo.InstallReports", "InstallationDate", c => c.DateTime(precision: 7, storeType: "datetime"));
        }
        
        public override void Down()
        {
            DropColumn("sellezo.InstallReports", "InstallationDate");
            DropColumn("sellezo.Software", "InstallationDate");
        }
    }
}
