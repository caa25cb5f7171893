/*
 * Drops the Uri, StartTime and ExitTime columns from Protocol and deletes older rows; Down adds
 * the columns back as nullable and empty, and does not restore deleted rows.
 */
namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class UpdateProtocols : DbMigration
    {
        public override void Up()
        {
            DropColumn("sellezo.Protocol", "ExitTime");
            DropColumn("sellezo.Protocol", "StartTime");
            DropColumn("sellezo.Protocol", "Uri");
            // The yyyymmdd string literal is read by SQL Server as the same date whatever the
            // session's language settings.
            Sql("DELETE FROM sellezo.Protocol WHERE TimeStamp < '20190101'");
        }
        
        public override void Down()
        {
            AddColumn("sellezo.Protocol", "Uri", c => c.String(maxLength: 200));
            AddColumn("sellezo.Protocol", "StartTime", c => c.DateTime());
            AddColumn("sellezo.Protocol", "ExitTime", c => c.DateTime());
        }
    }
}
