/*
 * Adds optional Username and Password columns of up to 100 characters each to sellezo.Users, and
 * removes them on downgrade.
 */
namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class ExtendUserNamePass : DbMigration
    {
        public override void Up()
        {
            AddColumn("sellezo.Users", "Username", c => c.String(maxLength: 100));
            AddColumn("sellezo.Users", "Password", c => c.String(maxLength: 100));
        }
        
        public override void Down()
        {
            // Columns are dropped in the reverse of the order in which Up adds them.
            DropColumn("sellezo.Users", "Password");
            DropColumn("sellezo.Users", "Username");
        }
    }
}
