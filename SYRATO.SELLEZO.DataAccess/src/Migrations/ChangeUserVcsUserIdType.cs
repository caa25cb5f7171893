/*
 * Changes the type of sellezo.Users.VcsUserId from a string to a nullable int, and changes it back
 * on downgrade.
 */
namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class ChangeUserVcsUserIdType : DbMigration
    {
        public override void Up()
        {
            AlterColumn("sellezo.Users", "VcsUserId", c => c.Int());
        }
        
        public override void Down()
        {
            // Restores the 50-character string shape that ExtendUser gave the column.
            AlterColumn("sellezo.Users", "VcsUserId", c => c.String(maxLength: 50));
        }
    }
}
