/*
 * Up creates the sellezo.Setting table, keyed by a Guid Id with a single Key string, and Down
 * drops it again.
 */
namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddTableSetting : DbMigration
    {
        public override void Up()
        {
            // Key is given no options, so it stays nullable.
            CreateTable(
                "sellezo.Setting",
                c => new
                    {
                        Id = c.Guid(nullable: false),
                        Key = c.String(),
                    })
                .PrimaryKey(t => t.Id);
        }
        
        public override void Down()
        {
            DropTable("sellezo.Setting");
        }
    }
}
