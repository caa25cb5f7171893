namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed partial class AlterAcceptanceProtocol : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AlterAcceptanceProtocol));
        
        string IMigrationMetadata.Id
        {
            get { return "201811080708542_AlterAcceptanceProtocol"; }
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
