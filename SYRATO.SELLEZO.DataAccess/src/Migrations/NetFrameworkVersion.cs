namespace SYRATO.SELLEZO.DataAccess_.Migrations {
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class NetFrameworkVersion : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(NetFrameworkVersion));
        
        string IMigrationMetadata.Id
        {
            get { return "201809131005579_NetFrameworkVersion"; }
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
            AddColumn("sellezo.Clients", "NetFrameworkVersion", c => c.Int(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("sellezo.Clients", "NetFrameworkVersion");
        }
    }
}
