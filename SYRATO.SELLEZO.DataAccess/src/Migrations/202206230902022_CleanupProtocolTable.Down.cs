/*
 * Down performs no schema operations, so rolling back keeps the sellezo.Protocol table as Up
 * created it.
 */
namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System.Data.Entity.Migrations;
    using System.Data.SqlClient;
    
    public partial class CleanupProtocolTable : DbMigration
    {
        public override void Down()
        {
        }
    }
}
