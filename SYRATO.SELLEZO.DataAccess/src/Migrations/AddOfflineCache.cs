namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class AddOfflineCache : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            
            this.CreateTable(
                "sellezo.OfflineCache",
                c => new
                {
                    Id = c.Guid(nullable: false, identity: true),
                    CacheContent = c.String(),
                    ClientKey = c.String(nullable: false),
                })
                .PrimaryKey(t => t.Id);
            
        }
        
        public override void Down()
        {
            DropTable("sellezo.OfflineCache");
        }

        string IMigrationMetadata.Id
        {
            get { return "202107011052578_AddOfflineCache"; }
        }

        string IMigrationMetadata.Source
        {
            get { return null; }
        }

        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        private readonly global::System.Resources.ResourceManager Resources = new global::System.Resources.ResourceManager(typeof(AddOfflineCache));
    }
}
