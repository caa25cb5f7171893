namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class AddRegAsmPossible : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            AddColumn("sellezo.Clients", "RegAsmPossible", c => c.Boolean());
        }
        
        public override void Down()
        {
            DropColumn("sellezo.Clients", "RegAsmPossible");
        }

        string IMigrationMetadata.Id
        {
            get { return "202107290858114_AddRegAsmPossible"; }
        }

        string IMigrationMetadata.Source
        {
            get { return null; }
        }

        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        private readonly global::System.Resources.ResourceManager Resources = new global::System.Resources.ResourceManager(typeof(AddRegAsmPossible));
    }
}
