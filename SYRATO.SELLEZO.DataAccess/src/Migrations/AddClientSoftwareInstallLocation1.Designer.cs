namespace SYRATO.SELLEZO.DataAccess_.Migrations {
    using System.CodeDom.Compiler;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Builders;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Data.Entity.Migrations.Model;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class AddClientSoftwareInstallLocation1 : IMigrationMetadata {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddClientSoftwareInstallLocation1));
        
        string IMigrationMetadata.Id {
            get { return "202203310705330_AddClientSoftwareInstallLocation1"; }
        }
        
        string IMigrationMetadata.Source {
            get { return null; }
        }
        
        string IMigrationMetadata.Target {
            get { return Resources.GetString("Target"); }
        }
    }
}
