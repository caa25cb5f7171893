/*
 * Creates a Connections table keyed by name and a DefaultConnections table that maps each database
 * type to one connection; downgrade drops both in reverse order.
 */
namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class ConnectionsAdded : DbMigration
    {
        public override void Up()
        {
            // Name is the key and is capped at 128 characters, the same length as
            // DefaultConnections.Connection_Name, which refers to it.
            CreateTable(
                "sellezo.Connections",
                c => new
                    {
                        Name = c.String(nullable: false, maxLength: 128),
                        Port = c.Int(nullable: false),
                        Description = c.String(nullable: false),
                    })
                .PrimaryKey(t => t.Name);
            
            // DatabaseType alone is the key, so each type has at most one default connection;
            // deleting a connection also deletes the defaults that point at it.
            CreateTable(
                "sellezo.DefaultConnections",
                c => new
                    {
                        DatabaseType = c.Int(nullable: false),
                        Connection_Name = c.String(nullable: false, maxLength: 128),
                    })
                .PrimaryKey(t => t.DatabaseType)
                .ForeignKey("sellezo.Connections", t => t.Connection_Name, cascadeDelete: true)
                .Index(t => t.Connection_Name);
            
        }
        
        public override void Down()
        {
            // Foreign key and index go first, then the referencing table before sellezo.Connections.
            DropForeignKey("sellezo.DefaultConnections", "Connection_Name", "sellezo.Connections");
            DropIndex("sellezo.DefaultConnections", new[] { "Connection_Name" });
            DropTable("sellezo.DefaultConnections");
            DropTable("sellezo.Connections");
        }
    }
}
