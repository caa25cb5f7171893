namespace SYRATO.SELLEZO.DataAccess_.Migrations {
    using System.CodeDom.Compiler;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Builders;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Data.Entity.Migrations.Model;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed partial class CleanupProtocolTable : IMigrationMetadata {
        private readonly ResourceManager Resources = new ResourceManager(typeof(CleanupProtocolTable));
        
        string IMigrationMetadata.Id {
            get { return "202206230902022_CleanupProtocolTable"; }
        }
        
        string IMigrationMetadata.Source {
            get { return null; }
        }
        
        string IMigrationMetadata.Target {
            get { return Resources.GetString("Target"); }
        }
    }
}
