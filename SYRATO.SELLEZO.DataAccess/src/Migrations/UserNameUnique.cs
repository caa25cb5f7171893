/*
 * Migration making sellezo.Users.Username required and unique, after first cleaning up existing
 * rows so that the index can be built.
 */
namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public sealed partial class UserNameUnique : DbMigration
    {
        public override void Up()
        {
            // The column becomes non-nullable below, so rows without a username are deleted.
            Sql("DELETE sellezo.Users WHERE Username IS NULL;");
            // Duplicate usernames get their Id appended, so two rows named 'user' with Ids 3 and 7
            // become 'user3' and 'user7'.
            Sql("UPDATE sellezo.Users SET Username = Username + convert(nvarchar(50), Id) WHERE Username IN (SELECT Username FROM sellezo.Users GROUP BY Username HAVING Count(*) > 1);");
            AlterColumn("sellezo.Users", "Username", c => c.String(nullable: false, maxLength: 100));
            CreateIndex("sellezo.Users", "Username", unique: true);
        }
        
        public override void Down()
        {
            // Deleted rows and renamed usernames are not restored.
            DropIndex("sellezo.Users", new[] { "Username" });
            AlterColumn("sellezo.Users", "Username", c => c.String(maxLength: 100));
        }
    }
}
