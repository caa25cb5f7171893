/*
 * Adds two optional user identifier columns to sellezo.Users and drops them on downgrade.
 */
namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class ExtendUser : DbMigration
    {
        public override void Up()
        {
            // Both columns are nullable, so existing rows are left with null.
            AddColumn("sellezo.Users", "VcsUserId", c => c.String(maxLength: 50));
            AddColumn("sellezo.Users", "TcsUserId", c => c.Guid());
        }
        
        public override void Down()
        {
            DropColumn("sellezo.Users", "TcsUserId");
            DropColumn("sellezo.Users", "VcsUserId");
        }
    }
}
