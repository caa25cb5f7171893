/*
 * Up adds a required IsSellezoAdmin boolean column to sellezo.Users, and Down drops it again along
 * with every stored value.
 */
namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddSellezoAdminUserFlag : DbMigration
    {
        public override void Up()
        {
            AddColumn("sellezo.Users", "IsSellezoAdmin", c => c.Boolean(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("sellezo.Users", "IsSellezoAdmin");
        }
    }
}
