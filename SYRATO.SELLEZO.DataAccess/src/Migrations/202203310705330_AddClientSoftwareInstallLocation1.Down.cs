/*
 * Down has no operations, so rolling back this migration leaves the schema unchanged.
 */
namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System.Data.Entity.Migrations;
    using System.Data.SqlClient;
    
    public partial class AddClientSoftwareInstallLocation1 : DbMigration
    {
        public override void Down()
        {
        }
    }
}
