namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddLicenseAssignment : DbMigration
    {
        public override void Up()
        {
            // The composite key lets a product be assigned to the same user only once. UserId has
            // no foreign key to sellezo.Users.
            CreateTable(
                "sellezo.LicenseAssignments",
                c => new
                    {
                        ProductId = c.Int(nullable: false),
                        UserId = c.Guid(nullable: false),
                    })
                .PrimaryKey(t => new { t.ProductId, t.UserId });
            
        }
        
        public override void Down()
        {
            DropTable("sellezo.LicenseAssignments");
        }
    }
}
