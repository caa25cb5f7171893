namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class AddTseArchive : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            
            this.CreateTable(
                "tse.TseArchive",
                c => new
                {
                    Id = c.Guid(nullable: false, identity: true),
                    SerialNumber = c.Int(nullable: false),
                    CheckAlgId = c.String(nullable: false, maxLength: 32, fixedLength: true),
                    SignedDate = c.DateTime(nullable: false, storeType: "date"),
                    GenerationTimeStamp = c.DateTime(nullable: false),
                    Thumbprint = c.Binary(nullable: false),
                })
                .PrimaryKey(t => t.Id);
            
        }
        
        public override void Down()
        {
            DropTable("tse.TseArchive");
        }

        string IMigrationMetadata.Id
        {
            get { return "202107081022363_AddTseArchive"; }
        }

        string IMigrationMetadata.Source
        {
            get { return null; }
        }

        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        private readonly global::System.Resources.ResourceManager Resources = new global::System.Resources.ResourceManager(typeof(AddTseArchive));
    }
}
