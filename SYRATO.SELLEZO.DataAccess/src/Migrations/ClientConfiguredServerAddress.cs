/*
 * Migration adding an optional, unbounded ConfiguredServerAddress string column to
 * sellezo.Clients, which Down removes again.
 */
namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public sealed partial class ClientConfiguredServerAddress : DbMigration
    {
        public override void Up()
        {
            AddColumn("sellezo.Clients", "ConfiguredServerAddress", c => c.String());
        }
        
        public override void Down()
        {
            // Rolling back loses any stored addresses.
            DropColumn("sellezo.Clients", "ConfiguredServerAddress");
        }
    }
}
