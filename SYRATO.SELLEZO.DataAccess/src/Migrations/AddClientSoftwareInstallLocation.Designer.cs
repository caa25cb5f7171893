namespace SYRATO.SELLEZO.DataAccess_.Migrations {
    using System.CodeDom.Compiler;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Builders;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Data.Entity.Migrations.Model;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed partial class AddClientSoftwareInstallLocation : IMigrationMetadata {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddClientSoftwareInstallLocation));
        
        string IMigrationMetadata.Id {
            get { return "202203281232404_AddClientSoftwareInstallLocation"; }
        }
        
        string IMigrationMetadata.Source {
            get { return null; }
        }
        
        string IMigrationMetadata.Target {
            get { return Resources.GetString("Target"); }
        }
    }
}
