/*
 * Up switches five date columns in sellezo.Software, sellezo.InstallReports and
 * sellezo.SystemInformation from datetime2(7) to the default datetime type, and Down restores
 * datetime2 with precision 7, walking the columns in reverse order.
 */
namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class DowngradeDatetime2 : DbMigration
    {
        public override void Up()
        {
            // With no storeType these columns become SQL Server datetime, so values before 1753
            // cannot convert and fractional seconds lose precision.
            AlterColumn("sellezo.Software", "InstallationDate", c => c.DateTime());
            // ReportDate and SystemInformation.Date keep nullable: false, while the other three
            // columns stay nullable.
            AlterColumn("sellezo.InstallReports", "ReportDate", c => c.DateTime(nullable: false));
            AlterColumn("sellezo.InstallReports", "TransmissionDate", c => c.DateTime());
            AlterColumn("sellezo.InstallReports", "InstallationDate", c => c.DateTime());
            AlterColumn("sellezo.SystemInformation", "Date", c => c.DateTime(nullable: false));
        }
        
        public override void Down()
        {
            AlterColumn("sellezo.SystemInformation", "Date", c => c.DateTime(nullable: false, precision: 7, storeType: "datetime2"));
            AlterColumn("sellezo.InstallReports", "InstallationDate", c => c.DateTime(precision: 7, storeType: "datetime2"));
            AlterColumn("sellezo.InstallReports", "TransmissionDate", c => c.DateTime(precision: 7, storeType: "datetime2"));
            AlterColumn("sellezo.InstallReports", "ReportDate", c => c.DateTime(nullable: false, precision: 7, storeType: "datetime2"));
            AlterColumn("sellezo.Software", "InstallationDate", c => c.DateTime(precision: 7, storeType: "datetime2"));
        }
    }
}
