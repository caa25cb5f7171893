namespace SYRATO.SELLEZO.DataAccess_.Migrations {
    using System.CodeDom.Compiler;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Builders;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Data.Entity.Migrations.Model;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class AddClientScheduledUpdates : IMigrationMetadata {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddClientScheduledUpdates));
        
        string IMigrationMetadata.Id {
            get { return "202203011332549_AddClientScheduledUpdates"; }
        }
        
        string IMigrationMetadata.Source {
            get { return null; }
        }
        
        string IMigrationMetadata.Target {
            get { return Resources.GetString("Target"); }
        }
    }
}
