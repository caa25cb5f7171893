/*
 * Up has no operations, so applying this migration leaves the schema unchanged.
 */
namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System.Data.Entity.Migrations;
    using System.Data.SqlClient;
    
    public partial class AddClientSoftwareInstallLocation1 : DbMigration
    {
        public override void Up()
        {
        }
    }
}
