namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class LicenseRestrictionCascadeOnDelete : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            DropForeignKey("sellezo.License2User", "LicenseRestrictionReferenceId", "sellezo.LicenseRestriction");
            AddForeignKey("sellezo.License2User", "LicenseRestrictionReferenceId", "sellezo.LicenseRestriction", "Id", cascadeDelete: true);
        }
        
        public override void Down()
        {
            DropForeignKey("sellezo.License2User", "LicenseRestrictionReferenceId", "sellezo.LicenseRestriction");
            AddForeignKey("sellezo.License2User", "LicenseRestrictionReferenceId", "sellezo.LicenseRestriction", "Id");
        }

        string IMigrationMetadata.Id
        {
            get { return "202006260717175_LicenseRestrictionCascadeOnDelete"; }
        }

        string IMigrationMetadata.Source
        {
            get { return null; }
        }

        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        private readonly global::System.Resources.ResourceManager Resources = new global::System.Resources.ResourceManager(typeof(LicenseRestrictionCascadeOnDelete));
    }
}
