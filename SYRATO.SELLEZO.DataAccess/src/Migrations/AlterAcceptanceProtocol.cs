/*
 * Adds an optional free-text Description column to the acceptance protocol table; Down removes it
 * together with any stored descriptions.
 */
namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AlterAcceptanceProtocol : DbMigration
    {
        public override void Up()
        {
            AddColumn("sellezo.AcceptanceProtocol", "Description", c => c.String());
        }
        
        public override void Down()
        {
            DropColumn("sellezo.AcceptanceProtocol", "Description");
        }
    }
}
