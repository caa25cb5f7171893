namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class OsIs64BitSystem : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(OsIs64BitSystem));
        
        public override void Up()
        {
            AddColumn("sellezo.Clients", "OsIs64BitSystem", c => c.Boolean(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("sellezo.Clients", "OsIs64BitSystem");
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201807240807462_OsIs64BitSystem"; }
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
