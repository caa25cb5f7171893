namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class InitSELLEZO : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(InitSELLEZO));
        
        string IMigrationMetadata.Id
        {
            get { return "201612120939557_InitSELLEZO"; }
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
                "sellezo.Clients",
                c => new
                    {
                        MachineName = c.String(nullable: false, maxLength: 128),
                        MotherboardName = c.String(),
                        MotherboardSerial = c.String(),
                        DiskDriveSerial = c.String(),
                        OSProductID = c.String(),
                        OSUserName = c.String(),
                        OSSystemDrive = c.String(),
                        RecordCreationDate = c.DateTime(nullable: false),
                        Hardware_Id = c.Guid(),
                    })
                .PrimaryKey(t => t.MachineName)
                .ForeignKey("sellezo.Hardware", t => t.Hardware_Id)
                .Index(t => t.Hardware_Id);
            
            CreateTable(
                "sellezo.Hardware",
                c => new
                    {
                        Id = c.Guid(nullable: false),
                        MachineName = c.String(),
                        OSProductID = c.String(),
                        OSUserName = c.String(),
                        OSSystemDrive = c.String(),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "sellezo.Software",
                c => new
                    {
                        Id = c.Guid(nullable: false),
                        Title = c.String(),
                        Version = c.String(),
                        ExecutablePath = c.String(),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "sellezo.TaskEventRecords",
                c => new
                    {
                        Id = c.Guid(nullable: false),
                        MachineName = c.String(maxLength: 128),
                        Event = c.String(),
                        Message = c.String(),
                        RecordCreationDate = c.DateTime(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("sellezo.Clients", t => t.MachineName)
                .Index(t => t.MachineName);
            
            CreateTable(
                "sellezo.FileInformations",
                c => new
                    {
                        Id = c.Guid(nullable: false),
                        Title = c.String(),
                        Version = c.String(),
                        CurrentVersion = c.String(),
                        Description = c.String(),
                        RegisterDate = c.DateTime(nullable: false),
                        DownloadDate = c.DateTime(nullable: false),
                        ExecutablePath = c.String(),
                        LocalFilePath = c.String(),
                        LatestVersion = c.String(),
                        ClientFilterType = c.Int(nullable: false),
                        ErrorHandlingType = c.Int(nullable: false),
                        State = c.Int(nullable: false),
                        Status = c.Int(nullable: false),
                        Result = c.String(),
                        DownloadRetryAttempts = c.Int(nullable: false),
                        DownloadRequestTimeout = c.Int(nullable: false),
                        DownloadRetryAttemptInterval = c.Int(nullable: false),
                        DownloadIdleTimeout = c.Int(nullable: false),
                        LogFile = c.String(),
                        MaxLogFileSizeInBytes = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "sellezo.SoftwareClients",
                c => new
                    {
                        Client_MachineName = c.String(nullable: false, maxLength: 128),
                        Software_Id = c.Guid(nullable: false),
                    })
                .PrimaryKey(t => new { t.Client_MachineName, t.Software_Id })
                .ForeignKey("sellezo.Clients", t => t.Client_MachineName, cascadeDelete: true)
                .ForeignKey("sellezo.Software", t => t.Software_Id, cascadeDelete: true)
                .Index(t => t.Client_MachineName)
                .Index(t => t.Software_Id);
        }
        
        public override void Down()
        {
            DropForeignKey("sellezo.TaskEventRecords", "MachineName", "sellezo.Clients");
            DropForeignKey("sellezo.SoftwareClients", "Software_Id", "sellezo.Software");
            DropForeignKey("sellezo.SoftwareClients", "Client_MachineName", "sellezo.Clients");
            DropForeignKey("sellezo.Clients", "Hardware_Id", "sellezo.Hardware");
            DropIndex("sellezo.SoftwareClients", new[] { "Software_Id" });
            DropIndex("sellezo.SoftwareClients", new[] { "Client_MachineName" });
            DropIndex("sellezo.TaskEventRecords", new[] { "MachineName" });
            DropIndex("sellezo.Clients", new[] { "Hardware_Id" });
            DropTable("sellezo.SoftwareClients");
            DropTable("sellezo.FileInformations");
            DropTable("sellezo.TaskEventRecords");
            DropTable("sellezo.Software");
            DropTable("sellezo.Hardware");
            DropTable("sellezo.Clients");
        }
    }
}
