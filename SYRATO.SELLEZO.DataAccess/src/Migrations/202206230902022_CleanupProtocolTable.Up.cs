/*
 * Rebuilds sellezo.Protocol from scratch: the existing table is dropped, then recreated with a
 * Guid key and nullable entry, control, document type, timestamp and user columns.
 */
namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.SqlClient;
    
    public partial class CleanupProtocolTable : DbMigration
    {
        public override void Up()
        {
            // The drop must come first because CreateTable fails on a table name that already
            // exists, and every row in the old table is lost.
            DropTable("sellezo.Protocol");
            // String columns are capped at 200 characters; CreatedAt, DeletedAt and ModifiedAt use
            // the provider's default datetime type.
            CreateTable(
                "sellezo.Protocol",
                c => new
                    {
                        Id = c.Guid(nullable: false),
                        ServerGuid = c.String(maxLength: 200),
                        EntryUndoRedo = c.Int(),
                        EntryView = c.String(maxLength: 200),
                        ControlFunction = c.String(maxLength: 200),
                        ControlMethod = c.String(maxLength: 200),
                        DocumentType = c.Int(),
                        CreatedAt = c.DateTime(),
                        DeletedAt = c.DateTime(),
                        ModifiedAt = c.DateTime(),
                        User = c.String(maxLength: 200),
                    })
                .PrimaryKey(t => t.Id);
            
        }
    }
}
