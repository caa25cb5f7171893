namespace SYRATO.SELLEZO.DataAccess_.Migrations {
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class AddedUserLanguage : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddedUserLanguage));
        
        string IMigrationMetadata.Id
        {
            get { return "201808290846465_AddedUserLanguage"; }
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
            AddColumn("sellezo.Users", "Language", c => c.String(nullable: false, maxLength: 100, defaultValue: "de"));
        }
        
        public override void Down()
        {
            DropColumn("sellezo.Users", "Language");
        }
    }
}
