/*
 * Widens InstallReports.Version to 4000 characters, keeping it non-nullable; Down narrows it back
 * to 20, which the database rejects while any stored value is longer.
 */
namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class UpdateInstallReportVersionColumn : DbMigration
    {
        public override void Up()
        {
            AlterColumn("sellezo.InstallReports", "Version", c => c.String(nullable: false, maxLength: 4000));
        }
        
        public override void Down()
        {
            AlterColumn("sellezo.InstallReports", "Version", c => c.String(nullable: false, maxLength: 20));
        }
    }
}
