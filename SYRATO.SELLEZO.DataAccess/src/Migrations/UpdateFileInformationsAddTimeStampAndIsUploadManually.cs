namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class UpdateFileInformationsAddTimeStampAndIsUploadManually : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            AddColumn("sellezo.FileInformations", "TimeStamp", c => c.DateTime(nullable: false, defaultValueSql: "GETDATE()"));
            AddColumn("sellezo.FileInformations", "IsUploadManually", c => c.Boolean(nullable: false));

        }
        
        public override void Down()
        {
            DropColumn("sellezo.FileInformations", "IsUploadManually");
            DropColumn("sellezo.FileInformations", "TimeStamp");
        }

        string IMigrationMetadata.Id
        {
            get { return "202110271216074_UpdateFileInformationsAddTimeStampAndIsUploadManually"; }
        }

        string IMigrationMetadata.Source
        {
            get { return null; }
        }

        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        private readonly global::System.Resources.ResourceManager Resources = new global::System.Resources.ResourceManager(typeof(UpdateFileInformationsAddTimeStampAndIsUploadManually));
    }
}
