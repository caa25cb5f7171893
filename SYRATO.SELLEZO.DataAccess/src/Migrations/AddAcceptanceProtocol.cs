/*
 * Creates an acceptance protocol table and two child tables, one for failed entries and one for
 * successful entries, each linking to its parent through a nullable key. Up creates the parent
 * first so the child foreign keys have a target, then sets a database default for the creation
 * time. Down removes the links and indexes before dropping the tables, parent last.
 */
namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddAcceptanceProtocol : DbMigration
    {
        public override void Up()
        {
            // identity: true lets the database generate the Guid key, so inserts may leave Id out.
            CreateTable(
                "sellezo.AcceptanceProtocol",
                c => new
                    {
                        Id = c.Guid(nullable: false, identity: true),
                        Created = c.DateTime(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            // The child Id is not generated by the database and must be supplied on insert; a null
            // AcceptanceProtocol_Id leaves the row without a parent.
            CreateTable(
                "sellezo.FailedAcceptanceProtocol",
                c => new
                    {
                        Id = c.Guid(nullable: false),
                        Message = c.String(),
                        AcceptanceProtocol_Id = c.Guid(),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("sellezo.AcceptanceProtocol", t => t.AcceptanceProtocol_Id)
                .Index(t => t.AcceptanceProtocol_Id);
            
            CreateTable(
                "sellezo.SuccessfulAcceptanceProtocol",
                c => new
                    {
                        Id = c.Guid(nullable: false),
                        Message = c.String(),
                        AcceptanceProtocol_Id = c.Guid(),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("sellezo.AcceptanceProtocol", t => t.AcceptanceProtocol_Id)
                .Index(t => t.AcceptanceProtocol_Id);
            // Rows inserted without a Created value get the database server's current time.
            Sql("ALTER TABLE sellezo.AcceptanceProtocol ADD CONSTRAINT DefaultDate DEFAULT GETDATE() FOR Created");
        }
        
        public override void Down()
        {
            // Keys and indexes go first because the parent table cannot be dropped while child
            // foreign keys still reference it.
            DropForeignKey("sellezo.SuccessfulAcceptanceProtocol", "AcceptanceProtocol_Id", "sellezo.AcceptanceProtocol");
            DropForeignKey("sellezo.FailedAcceptanceProtocol", "AcceptanceProtocol_Id", "sellezo.AcceptanceProtocol");
            DropIndex("sellezo.SuccessfulAcceptanceProtocol", new[] { "AcceptanceProtocol_Id" });
            DropIndex("sellezo.FailedAcceptanceProtocol", new[] { "AcceptanceProtocol_Id" });
            DropTable("sellezo.SuccessfulAcceptanceProtocol");
            DropTable("sellezo.FailedAcceptanceProtocol");
            DropTable("sellezo.AcceptanceProtocol");
        }
    }
}
