namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class SystemInformations : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(SystemInformations));
        
        public override void Up()
        {
            CreateTable(
                "sellezo.SystemInformation",
                c => new
                    {
                        SystemInfoId = c.Guid(nullable: false),
                        Description = c.String(nullable: false),
                        LastUpdate = c.DateTime(nullable: false, precision: 7, storeType: "datetime"),
                    })
                .PrimaryKey(t => t.SystemInfoId);
            
        }
        
        public override void Down()
        {
            DropTable("sellezo.SystemInformation");
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201807050919138_SystemInformations"; }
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
