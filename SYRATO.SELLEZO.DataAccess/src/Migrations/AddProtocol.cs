/*
 * Entity Framework migration that creates the sellezo.Protocol table, keyed by a required Guid Id.
 * The table has optional create, confirm and modify columns, each holding a log string of up to
 * 200 characters, an integer id and a date, plus a generator id string. Down drops the table
 * again.
 */
namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public sealed partial class AddProtocol : DbMigration
    {
        public override void Up()
        {
            CreateTable(
                "sellezo.Protocol",
                c => new
                    {
                        Id = c.Guid(nullable: false),
                        CreateLog = c.String(maxLength: 200),
                        CreateId = c.Int(),
                        ConfirmLog = c.String(maxLength: 200),
                        ConfirmId = c.Int(),
                        ModifyLog = c.String(maxLength: 200),
                        ModifyId = c.Int(),
                        CreateDate = c.DateTime(),
                        ConfirmDate = c.DateTime(),
                        ModifyDate = c.DateTime(),
                        GeneratorId = c.String(maxLength: 200),
                    })
                .PrimaryKey(t => t.Id);
            
        }
        
        public override void Down()
        {
            // Dropping the table discards every stored protocol row.
            DropTable("sellezo.Protocol");
        }
    }
}
