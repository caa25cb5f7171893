namespace SYRATO.SELLEZO.DataAccess_.Migrations {
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class Update64BitColumn : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Update64BitColumn));
        
        string IMigrationMetadata.Id
        {
            get { return "201809060829311_Update64BitColumn"; }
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
            AlterColumn("sellezo.Clients", "OsIs64BitSystem", c => c.Boolean());
            Sql("UPDATE sellezo.Clients SET OsIs64BitSystem = NULL WHERE OsIs64BitSystem = 0");
        }
        
        public override void Down()
        {
            Sql("UPDATE sellezo.Clients SET OsIs64BitSystem = 0 WHERE OsIs64BitSystem IS NULL");
            AlterColumn("sellezo.Clients", "OsIs64BitSystem", c => c.Boolean(nullable: false));
        }
    }
}
