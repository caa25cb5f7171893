/*
 * Empties the Software and InstallReports tables by deleting every row through plain SQL, leaving
 * the schema of both tables unchanged.
 */
namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class ClearSoftwareAndInstallReportsTable : DbMigration
    {
        public override void Up()
        {
            Sql("DELETE FROM [sellezo].[Software]");
            Sql("DELETE FROM [sellezo].[InstallReports]");
        }
        
        public override void Down()
        {

        }
    }
}
