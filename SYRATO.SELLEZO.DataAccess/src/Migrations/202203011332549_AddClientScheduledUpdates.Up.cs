/*
 * Creates the sellezo.ClientScheduledUpdates table, keyed by a required Guid Id, with optional
 * ClientId, ScheduledUpdateId and CreatedAt columns; Down drops the whole table again.
 */
namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.SqlClient;
    
    public partial class AddClientScheduledUpdates : DbMigration
    {
        public override void Up()
        {
            // Only Id is non-nullable. ClientId is capped at 200 characters, and CreatedAt uses
            // datetime2 with precision 7 rather than the provider's default datetime.
            CreateTable(
                "sellezo.ClientScheduledUpdates",
                c => new
                    {
                        Id = c.Guid(nullable: false),
                        ClientId = c.String(maxLength: 200),
                        ScheduledUpdateId = c.Guid(),
                        CreatedAt = c.DateTime(precision: 7, storeType: "datetime2"),
                    })
                .PrimaryKey(t => t.Id);
            
        }
    }
}
