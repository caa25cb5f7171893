namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class AddConcurrentLicenses : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            
            this.CreateTable(
                "sellezo.License2User",
                c => new
                {
                    Id = c.Guid(nullable: false),
                    LicenseRestrictionReferenceId = c.Guid(nullable: false),
                    ClientKey = c.String(nullable: false, maxLength: 2000),
                })
                .PrimaryKey(t => t.Id)
                .ForeignKey("sellezo.LicenseRestriction", t => t.LicenseRestrictionReferenceId)
                .Index(t => t.LicenseRestrictionReferenceId);
            
            CreateTable(
                "sellezo.LicenseRestriction",
                c => new
                    {
                        Id = c.Guid(nullable: false),
                        ConcurrentUserCount = c.Int(nullable: false),
                        Restrict = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
        }
        
        public override void Down()
        {
            this.DropForeignKey("sellezo.License2User", "LicenseRestrictionReferenceId", "sellezo.LicenseRestriction");
            this.DropIndex("sellezo.License2User", new[] { "LicenseRestrictionReferenceId" });
            DropTable("sellezo.LicenseRestriction");
            DropTable("sellezo.License2User");
        }

        string IMigrationMetadata.Id
        {
            get { return "202004080647352_AddConcurrentLicenses"; }
        }

        string IMigrationMetadata.Source
        {
            get { return null; }
        }

        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        private readonly global::System.Resources.ResourceManager Resources = new global::System.Resources.ResourceManager(typeof(AddConcurrentLicenses));
    }
}
