/*
 * Entity Framework 6 code-first migration that adds role-based permissions to the sellezo schema.
 * Up creates five tables: applications own permissions, roles are granted permissions through
 * RolePermissions, and users are given roles through UserRoles. Down removes the foreign keys,
 * then the indexes, then the tables. The sellezo.Users table is referenced but not created here,
 * so it must exist before Up runs.
 */
namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class UserRolesPermissionsApplications : DbMigration
    {
        public override void Up()
        {
            // Id has no identity setting, so the database generates no value and every insert must
            // supply its own Id.
            CreateTable(
                "sellezo.Applications",
                c => new
                    {
                        Id = c.Int(nullable: false),
                        Name = c.String(nullable: false, maxLength: 200),
                    })
                .PrimaryKey(t => t.Id);
            
            // Description is nullable because only Id, Name and ApplicationId set nullable to
            // false. With cascade delete, removing an Applications row also removes its
            // Permissions rows, and through the next table their RolePermissions rows as well.
            CreateTable(
                "sellezo.Permissions",
                c => new
                    {
                        Id = c.Guid(nullable: false),
                        Name = c.String(nullable: false, maxLength: 200),
                        Description = c.String(maxLength: 4000),
                        ApplicationId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("sellezo.Applications", t => t.ApplicationId, cascadeDelete: true)
                .Index(t => t.ApplicationId);
            
            // The key joins PermissionId to both role columns, so a role holds a given permission
            // at most once, and IsActive is a required flag on that single row. Both foreign keys
            // cascade, so deleting either the role or the permission deletes the link.
            CreateTable(
                "sellezo.RolePermissions",
                c => new
                    {
                        RoleId = c.Guid(nullable: false),
                        RoleName = c.String(nullable: false, maxLength: 100),
                        PermissionId = c.Guid(nullable: false),
                        IsActive = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => new { t.RoleId, t.RoleName, t.PermissionId })
                .ForeignKey("sellezo.Permissions", t => t.PermissionId, cascadeDelete: true)
                .ForeignKey("sellezo.Roles", t => new { t.RoleId, t.RoleName }, cascadeDelete: true)
                .Index(t => new { t.RoleId, t.RoleName })
                .Index(t => t.PermissionId);
            
            // Roles is keyed on the pair of Id and Name, so the same Guid with two different names
            // makes two rows. Every table that refers to a role must therefore carry both columns.
            CreateTable(
                "sellezo.Roles",
                c => new
                    {
                        Id = c.Guid(nullable: false),
                        Name = c.String(nullable: false, maxLength: 100),
                    })
                .PrimaryKey(t => new { t.Id, t.Name });
            
            // Deleting a user or a role removes the matching UserRoles rows. A user holds each Id
            // and Name pair of a role at most once.
            CreateTable(
                "sellezo.UserRoles",
                c => new
                    {
                        User_Id = c.Guid(nullable: false),
                        Role_Id = c.Guid(nullable: false),
                        Role_Name = c.String(nullable: false, maxLength: 100),
                    })
                .PrimaryKey(t => new { t.User_Id, t.Role_Id, t.Role_Name })
                .ForeignKey("sellezo.Users", t => t.User_Id, cascadeDelete: true)
                .ForeignKey("sellezo.Roles", t => new { t.Role_Id, t.Role_Name }, cascadeDelete: true)
                .Index(t => t.User_Id)
                .Index(t => new { t.Role_Id, t.Role_Name });
            
        }
        
        public override void Down()
        {
            // Foreign keys are dropped before any table so the tables below can go in any order.
            // Dropping this link leaves sellezo.Users itself in place.
            DropForeignKey("sellezo.RolePermissions", new[] { "RoleId", "RoleName" }, "sellezo.Roles");
            DropForeignKey("sellezo.UserRoles", new[] { "Role_Id", "Role_Name" }, "sellezo.Roles");
            DropForeignKey("sellezo.UserRoles", "User_Id", "sellezo.Users");
            DropForeignKey("sellezo.RolePermissions", "PermissionId", "sellezo.Permissions");
            DropForeignKey("sellezo.Permissions", "ApplicationId", "sellezo.Applications");
            // Each index dropped here matches one created by an Index call in Up.
            DropIndex("sellezo.UserRoles", new[] { "Role_Id", "Role_Name" });
            DropIndex("sellezo.UserRoles", new[] { "User_Id" });
            DropIndex("sellezo.RolePermissions", new[] { "PermissionId" });
            DropIndex("sellezo.RolePermissions", new[] { "RoleId", "RoleName" });
            DropIndex("sellezo.Permissions", new[] { "ApplicationId" });
            DropTable("sellezo.UserRoles");
            DropTable("sellezo.Roles");
            DropTable("sellezo.RolePermissions");
            DropTable("sellezo.Permissions");
            DropTable("sellezo.Applications");
        }
    }
}
