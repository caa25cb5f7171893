namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class AddEmailAddress : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            AddColumn("sellezo.OsaRegistrations", "Email", c => c.String());
        }
        
        public override void Down()
        {
            DropColumn("sellezo.OsaRegistrations", "Email");
        }

        string IMigrationMetadata.Id
        {
            get { return "202005150721191_AddEmailAddress"; }
        }

        string IMigrationMetadata.Source
        {
            get { return null; }
        }

        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        private readonly global::System.Resources.ResourceManager Resources = new global::System.Resources.ResourceManager(typeof(AddEmailAddress));
    }
}
