/*
 * Reverts AddClientSoftwareInstallLocation by dropping InstallLocation from sellezo.Software, so
 * any values stored in it are lost.
 */
namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class AddClientSoftwareInstallLocation : DbMigration
    {
        public override void Down()
        {
            DropColumn("sellezo.Software", "InstallLocation");
        }
    }
}
