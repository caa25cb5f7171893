namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class UserToLicenseAssignmentRelation : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(UserToLicenseAssignmentRelation));

        string IMigrationMetadata.Id
        {
            get { return "201704101429138_UserToLicenseAssignmentRelation"; }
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
            CreateIndex("sellezo.LicenseAssignments", "UserId");
            AddForeignKey("sellezo.LicenseAssignments", "UserId", "sellezo.Users", "Id", cascadeDelete: true);
        }
        
        public override void Down()
        {
            DropForeignKey("sellezo.LicenseAssignments", "UserId", "sellezo.Users");
            DropIndex("sellezo.LicenseAssignments", new[] { "UserId" });
        }
    }
}
