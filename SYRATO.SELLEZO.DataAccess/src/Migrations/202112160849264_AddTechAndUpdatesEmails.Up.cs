/*
 * Adds TechEmail and UpdatesEmail to sellezo.OsaRegistrations as nullable string columns with no
 * length limit, so existing rows start with null in both.
 */
namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.SqlClient;
    
    public partial class AddTechAndUpdatesEmails : DbMigration
    {
        public override void Up()
        {
            AddColumn("sellezo.OsaRegistrations", "TechEmail", c => c.String());
            AddColumn("sellezo.OsaRegistrations", "UpdatesEmail", c => c.String());
        }
    }
}
