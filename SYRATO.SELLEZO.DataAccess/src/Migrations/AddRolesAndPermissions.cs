/*
 * Reworks the role tables so roles are keyed by Id alone rather than Id plus Name, gives each
 * role–permission link its own Guid key, and removes the Permissions and Applications tables. Both
 * directions keep one order: drop the foreign keys and indexes that depend on a key, swap the
 * primary keys, then rebuild indexes and foreign keys, with column and table drops left until
 * nothing refers to them.
 */
namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddRolesAndPermissions : DbMigration
    {
        public override void Up()
        {
            // These go first because the database refuses to drop a primary key or index that a
            // foreign key still relies on.
            DropForeignKey("sellezo.Permissions", "ApplicationId", "sellezo.Applications");
            DropForeignKey("sellezo.RolePermissions", "PermissionId", "sellezo.Permissions");
            DropForeignKey("sellezo.RolePermissions", new[] { "RoleId", "RoleName" }, "sellezo.Roles");
            DropForeignKey("sellezo.UserRoles", new[] { "Role_Id", "Role_Name" }, "sellezo.Roles");
            DropIndex("sellezo.Permissions", new[] { "ApplicationId" });
            DropIndex("sellezo.RolePermissions", new[] { "RoleId", "RoleName" });
            DropIndex("sellezo.RolePermissions", new[] { "PermissionId" });
            DropIndex("sellezo.UserRoles", new[] { "Role_Id", "Role_Name" });
            DropPrimaryKey("sellezo.RolePermissions");
            DropPrimaryKey("sellezo.Roles");
            DropPrimaryKey("sellezo.UserRoles");
            // The newid() default gives each existing row a fresh Guid, so the column can be
            // non-nullable and become the primary key at once.
            AddColumn("sellezo.RolePermissions", "Id", c => c.Guid(nullable: false, defaultValueSql: "newid()"));
            AddPrimaryKey("sellezo.RolePermissions", "Id");
            AddPrimaryKey("sellezo.Roles", "Id");
            // With the name columns out of the keys, this and the Roles key above fail if two rows
            // share the remaining key values and differed only by name.
            AddPrimaryKey("sellezo.UserRoles", new[] { "User_Id", "Role_Id" });
            CreateIndex("sellezo.Roles", new[] { "Id", "Name" }, unique: true);
            CreateIndex("sellezo.RolePermissions", new[] { "RoleId", "PermissionId" }, unique: true);
            CreateIndex("sellezo.UserRoles", "Role_Id");
            AddForeignKey("sellezo.RolePermissions", "RoleId", "sellezo.Roles", "Id");
            AddForeignKey("sellezo.UserRoles", "Role_Id", "sellezo.Roles", "Id");
            // Name columns go only after every key and index that held them has been rebuilt
            // without them.
            DropColumn("sellezo.RolePermissions", "RoleName");
            DropColumn("sellezo.UserRoles", "Role_Name");
            // Dropped last, once no foreign key points at them; RolePermissions.PermissionId
            // remains as a plain column.
            DropTable("sellezo.Applications");
            DropTable("sellezo.Permissions");
        }
        
        public override void Down()
        {
            // Permissions is recreated empty, so any remaining link would break the PermissionId
            // foreign key added at the end.
            Sql("DELETE FROM sellezo.RolePermissions");
            CreateTable(
                "sellezo.Permissions",
                c => new
                    {
                        Id = c.Guid(nullable: false),
                        Name = c.String(nullable: false, maxLength: 200),
                        Description = c.String(maxLength: 4000),
                        ApplicationId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "sellezo.Applications",
                c => new
                    {
                        Id = c.Int(nullable: false),
                        Name = c.String(nullable: false, maxLength: 200),
                    })
                .PrimaryKey(t => t.Id);
            
            // Each name column is filled from Roles by Id before the composite keys are built, so
            // rows can match a Roles (Id, Name) pair when the two-column foreign keys are added.
            AddColumn("sellezo.UserRoles", "Role_Name", c => c.String(nullable: false, maxLength: 100));
            Sql("UPDATE ur SET ur.Role_Name = r.Name FROM sellezo.UserRoles ur INNER JOIN sellezo.Roles r ON r.Id = ur.Role_Id");
            AddColumn("sellezo.RolePermissions", "RoleName", c => c.String(nullable: false, maxLength: 100));
            Sql("UPDATE rp SET rp.RoleName = r.Name FROM sellezo.RolePermissions rp INNER JOIN sellezo.Roles r ON r.Id = rp.RoleId");
            DropForeignKey("sellezo.UserRoles", "Role_Id", "sellezo.Roles");
            DropForeignKey("sellezo.RolePermissions", "RoleId", "sellezo.Roles");
            DropIndex("sellezo.UserRoles", new[] { "Role_Id" });
            DropIndex("sellezo.RolePermissions", new[] { "RoleId", "PermissionId" });
            DropIndex("sellezo.Roles", new[] { "Id", "Name" });
            DropPrimaryKey("sellezo.UserRoles");
            DropPrimaryKey("sellezo.Roles");
            DropPrimaryKey("sellezo.RolePermissions");
            DropColumn("sellezo.RolePermissions", "Id");
            AddPrimaryKey("sellezo.UserRoles", new[] { "User_Id", "Role_Id", "Role_Name" });
            AddPrimaryKey("sellezo.Roles", new[] { "Id", "Name" });
            AddPrimaryKey("sellezo.RolePermissions", new[] { "RoleId", "RoleName", "PermissionId" });
            CreateIndex("sellezo.UserRoles", new[] { "Role_Id", "Role_Name" });
            CreateIndex("sellezo.RolePermissions", "PermissionId");
            CreateIndex("sellezo.RolePermissions", new[] { "RoleId", "RoleName" });
            CreateIndex("sellezo.Permissions", "ApplicationId");
            AddForeignKey("sellezo.UserRoles", new[] { "Role_Id", "Role_Name" }, "sellezo.Roles", new[] { "Id", "Name" });
            AddForeignKey("sellezo.RolePermissions", new[] { "RoleId", "RoleName" }, "sellezo.Roles", new[] { "Id", "Name" });
            AddForeignKey("sellezo.RolePermissions", "PermissionId", "sellezo.Permissions", "Id");
            AddForeignKey("sellezo.Permissions", "ApplicationId", "sellezo.Applications", "Id");
        }
    }
}
