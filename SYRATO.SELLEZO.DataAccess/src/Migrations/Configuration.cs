/*
 * Migration settings for SellezoContext: schema changes need explicit migrations, automatic ones
 * may not drop data, and Seed adds nothing.
 */
using System.Data.Entity.Migrations;
using SYRATO.SELLEZO.DataAccess_.Context;

namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    internal sealed class Configuration : DbMigrationsConfiguration<SellezoContext>
    {
        public Configuration()
        {
            AutomaticMigrationDataLossAllowed = false;
            AutomaticMigrationsEnabled = false;
        }

        protected override void Seed(SellezoContext context)
        {
        }
    }
}
