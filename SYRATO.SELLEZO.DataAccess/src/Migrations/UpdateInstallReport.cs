/*
 * Reshapes the install report table. Up replaces the setup name, success flag, status and software
 * link with product name, version and publisher, and removes the foreign keys to software and
 * clients. Down restores the old columns, indexes and keys in reverse order, but not the data that
 * Up removed.
 */
namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class UpdateInstallReport : DbMigration
    {
        public override void Up()
        {
            // Both foreign keys and their indexes are dropped before SoftwareId, because a column
            // used by a constraint or index cannot be dropped; MachineName itself stays, only
            // unlinked from Clients.
            DropForeignKey("sellezo.InstallReports", "SoftwareId", "sellezo.Software");
            DropForeignKey("sellezo.InstallReports", "MachineName", "sellezo.Clients");
            DropIndex("sellezo.InstallReports", new[] { "MachineName" });
            DropIndex("sellezo.InstallReports", new[] { "SoftwareId" });
            AddColumn("sellezo.InstallReports", "ProductName", c => c.String(nullable: false, maxLength: 250));
            AddColumn("sellezo.InstallReports", "Version", c => c.String(nullable: false, maxLength: 20));
            AddColumn("sellezo.InstallReports", "Publisher", c => c.String(maxLength: 250));
            DropColumn("sellezo.InstallReports", "SetupName");
            DropColumn("sellezo.InstallReports", "Success");
            DropColumn("sellezo.InstallReports", "Status");
            DropColumn("sellezo.InstallReports", "SoftwareId");
        }
        
        public override void Down()
        {
            AddColumn("sellezo.InstallReports", "SoftwareId", c => c.Guid());
            AddColumn("sellezo.InstallReports", "Status", c => c.String(nullable: false, maxLength: 50));
            AddColumn("sellezo.InstallReports", "Success", c => c.Boolean(nullable: false));
            AddColumn("sellezo.InstallReports", "SetupName", c => c.String(nullable: false, maxLength: 150));
            DropColumn("sellezo.InstallReports", "Publisher");
            DropColumn("sellezo.InstallReports", "Version");
            DropColumn("sellezo.InstallReports", "ProductName");
            CreateIndex("sellezo.InstallReports", "SoftwareId");
            CreateIndex("sellezo.InstallReports", "MachineName");
            // Keys are added after their indexes; with cascadeDelete, deleting a client also
            // deletes its install reports.
            AddForeignKey("sellezo.InstallReports", "MachineName", "sellezo.Clients", "MachineName", cascadeDelete: true);
            AddForeignKey("sellezo.InstallReports", "SoftwareId", "sellezo.Software", "Id");
        }
    }
}
