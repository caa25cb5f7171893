namespace SYRATO.SELLEZO.DataAccess_.Migrations {
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class AddInstallReport : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddInstallReport));
        
        string IMigrationMetadata.Id
        {
            get { return "201809260725551_AddInstallReport"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        public override void Up()
        {
            CreateTable(
                "sellezo.InstallReports",
                c => new
                    {
                        Id = c.Guid(nullable: false),
                        MachineName = c.String(nullable: false, maxLength: 128),
                        Username = c.String(nullable: false, maxLength: 150),
                        Domain = c.String(nullable: false, maxLength: 20),
                        IsPcs = c.Boolean(nullable: false),
                        SoftwareId = c.String(nullable: false, maxLength: 50),
                        CreateEntryTimestamp = c.DateTime(nullable: false, precision: 7, storeType: "datetime"),
                        OperatingSystemVersion = c.DateTime(precision: 7, storeType: "datetime"),
                        ClientRuntimeId = c.Guid(),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("sellezo.Software", t => t.SoftwareId)
                .ForeignKey("sellezo.Clients", t => t.MachineName, cascadeDelete: true)
                .Index(t => t.MachineName)
                .Index(t => t.SoftwareId);
        }
        
        public override void Down()
        {
            DropForeignKey("sellezo.InstallReports", "MachineName", "sellezo.Clients");
            DropForeignKey("sellezo.InstallReports", "SoftwareId", "sellezo.Software");
            DropIndex("sellezo.InstallReports", new[] { "SoftwareId" });
            DropIndex("sellezo.InstallReports", new[] { "MachineName" });
            DropTable("sellezo.InstallReports");
        }
    }
}
