namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class OsaRegistration : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(OsaRegistration));
        
        public override void Up()
        {
            CreateTable(
                "sellezo.OsaRegistrations",
                c => new
                    {
                        Osa = c.Guid(nullable: false),
                        OsaName = c.String(),
                        OsaProgramOrBulkInstaller = c.String(),
                        OsaType = c.String(),
                        OsaWizardVersion = c.String(),
                    })
                .PrimaryKey(t => t.Osa);
        }
        
        public override void Down()
        {
            DropTable("sellezo.OsaRegistrations");
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201802091231249_OsaRegistration"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
