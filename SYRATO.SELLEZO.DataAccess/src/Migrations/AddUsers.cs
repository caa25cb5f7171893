/*
 * Creates the sellezo.Users table on upgrade and drops it again on downgrade.
 */
namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddUsers : DbMigration
    {
        public override void Up()
        {
            // The Guid Id is the primary key; all three text columns are required, with FirstName
            // capped at 50 characters and the others at 100.
            CreateTable(
                "sellezo.Users",
                c => new
                    {
                        Id = c.Guid(nullable: false),
                        FirstName = c.String(nullable: false, maxLength: 50),
                        LastName = c.String(nullable: false, maxLength: 100),
                        Email = c.String(nullable: false, maxLength: 100),
                    })
                .PrimaryKey(t => t.Id);
            
        }
        
        public override void Down()
        {
            DropTable("sellezo.Users");
        }
    }
}
