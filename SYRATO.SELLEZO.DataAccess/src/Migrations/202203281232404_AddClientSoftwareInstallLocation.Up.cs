/*
 * Adds a nullable string column with no length limit, InstallLocation, to sellezo.Software;
 * existing rows start with null.
 */
namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddClientSoftwareInstallLocation : DbMigration
    {
        public override void Up()
        {
            AddColumn("sellezo.Software", "InstallLocation", c => c.String());
        }
    }
}
