/*
 * Up creates sellezo.JpsResourceKeys and adds two optional Guid columns to sellezo.Users, and only
 * JspResourceId gets an index and a foreign key to that table; Down undoes each step in reverse.
 */
namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class ExtendUserverwaltung : DbMigration
    {
        public override void Up()
        {
            CreateTable(
                "sellezo.JpsResourceKeys",
                c => new
                    {
                        Id = c.Guid(nullable: false),
                        ConfirmationCode = c.Int(nullable: false),
                        ResetCode = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);

            AddColumn("sellezo.Users", "RmaResourceId", c => c.Guid());
            // This column is nullable, so existing users get null and the foreign key added below
            // holds for them.
            AddColumn("sellezo.Users", "JspResourceId", c => c.Guid());
            CreateIndex("sellezo.Users", "JspResourceId");
            AddForeignKey("sellezo.Users", "JspResourceId", "sellezo.JpsResourceKeys", "Id");
        }
        
        public override void Down()
        {
            // The foreign key must go before the table it points to can be dropped.
            DropForeignKey("sellezo.Users", "JspResourceId", "sellezo.JpsResourceKeys");
            DropIndex("sellezo.Users", new[] { "JspResourceId" });
            DropColumn("sellezo.Users", "JspResourceId");
            DropColumn("sellezo.Users", "RmaResourceId");
            DropTable("sellezo.JpsResourceKeys");
        }
    }
}
