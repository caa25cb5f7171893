namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class RefactoredFileInformations : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(RefactoredFileInformations));
        
        public override void Up()
        {
            Sql("DELETE FROM sellezo.FileInformations");
            AddColumn("sellezo.FileInformations", "Sha256Hash", c => c.Binary(nullable: false, maxLength: 32, fixedLength: true));
            DropColumn("sellezo.FileInformations", "FullName");
            DropColumn("sellezo.FileInformations", "FileExtension");
            DropColumn("sellezo.FileInformations", "CreationTime");
            DropColumn("sellezo.FileInformations", "LastWriteTime");
            DropColumn("sellezo.FileInformations", "FileVersion");
            DropColumn("sellezo.FileInformations", "DownloadLink");
            DropColumn("sellezo.FileInformations", "ProductVersion");
            DropColumn("sellezo.FileInformations", "ProductMajorPart");
            DropColumn("sellezo.FileInformations", "ProductMinorPart");
            DropColumn("sellezo.FileInformations", "ProductBuildPart");
            DropColumn("sellezo.FileInformations", "ProductPrivatePart");
        }
        
        public override void Down()
        {
            AddColumn("sellezo.FileInformations", "ProductPrivatePart", c => c.Int(nullable: false));
            AddColumn("sellezo.FileInformations", "ProductBuildPart", c => c.Int(nullable: false));
            AddColumn("sellezo.FileInformations", "ProductMinorPart", c => c.Int(nullable: false));
            AddColumn("sellezo.FileInformations", "ProductMajorPart", c => c.Int(nullable: false));
            AddColumn("sellezo.FileInformations", "ProductVersion", c => c.String());
            AddColumn("sellezo.FileInformations", "DownloadLink", c => c.String());
            AddColumn("sellezo.FileInformations", "FileVersion", c => c.String());
            AddColumn("sellezo.FileInformations", "LastWriteTime", c => c.DateTime(nullable: false));
            AddColumn("sellezo.FileInformations", "CreationTime", c => c.DateTime(nullable: false));
            AddColumn("sellezo.FileInformations", "FileExtension", c => c.String());
            AddColumn("sellezo.FileInformations", "FullName", c => c.String());
            DropColumn("sellezo.FileInformations", "Sha256Hash");
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201710161256102_RefactoredFileInformations"; }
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
