using System.CodeDom.Compiler;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Builders;
using System.Data.Entity.Migrations.Infrastructure;
using System.Resources;

namespace SYRATO.SELLEZO.DataAccess_.Migrations {
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class AddClientSecurityAndNetwork : DbMigration, IMigrationMetadata {
        readonly ResourceManager Resources = new ResourceManager(typeof(AddClientSecurityAndNetwork));

        public override void Up() {
            CreateTable(
                "sellezo.AntivirusSoftware",
                c => new {
                    AntivirusSoftwareId = c.Guid(nullable: false),
                    Security_Id = c.Guid(nullable: false),
                    AntivirusSoftwareName = c.String(nullable: false, maxLength: 250),
                })
                .PrimaryKey(t => t.AntivirusSoftwareId)
                .ForeignKey("sellezo.Securities", t => t.Security_Id, cascadeDelete: true)
                .Index(t => t.Security_Id);
            
            CreateTable(
                "sellezo.Securities",
                c => new {
                    SecurityId = c.Guid(nullable: false),
                    IsFirewallEnabled = c.Boolean(nullable: false),
                    Client_MachineName = c.String(nullable: false, maxLength: 128),
                })
                .PrimaryKey(t => t.SecurityId)
                .ForeignKey("sellezo.Clients", t => t.Client_MachineName, cascadeDelete: true)
                .Index(t => t.Client_MachineName);
            
            CreateTable(
                "sellezo.Networks",
                c => new {
                    NetworkId = c.Guid(nullable: false),
                    IpAddress = c.String(nullable: false, maxLength: 128),
                    MacAddress = c.String(nullable: false, maxLength: 128),
                    Client_MachineName = c.String(nullable: false, maxLength: 128),
                })
                .PrimaryKey(t => t.NetworkId)
                .ForeignKey("sellezo.Clients", t => t.Client_MachineName, cascadeDelete: true)
                .Index(t => t.Client_MachineName);
            
            CreateTable(
                "sellezo.NetworkInfos",
                c => new {
                    NetworkInfoId = c.Guid(nullable: false),
                    Network_Id = c.Guid(nullable: false),
                    NetworkName = c.String(nullable: false, maxLength: 250),
                    DefaultGateway = c.Int(nullable: false),
                })
                .PrimaryKey(t => t.NetworkInfoId)
                .ForeignKey("sellezo.Networks", t => t.Network_Id, cascadeDelete: true)
                .Index(t => t.Network_Id);
            
            CreateTable(
                "sellezo.Firewalls",
                c => new {
                    FirewallId = c.Guid(nullable: false),
                    Security_Id = c.Guid(nullable: false),
                    FirewallName = c.String(nullable: false, maxLength: 250),
                    IsPrivate = c.Boolean(nullable: false),
                })
                .PrimaryKey(t => t.FirewallId)
                .ForeignKey("sellezo.Securities", t => t.Security_Id, cascadeDelete: true)
                .Index(t => t.Security_Id);
            
            AddColumn("sellezo.Clients", "Network_Id", c => c.Guid());
            AddColumn("sellezo.Clients", "Security_Id", c => c.Guid());
            DropColumn("sellezo.Clients", "IpAddress");
            DropColumn("sellezo.Clients", "MacAddress");
        }
        
        public override void Down() {
            AddColumn("sellezo.Clients", "MacAddress", c => c.String());
            AddColumn("sellezo.Clients", "IpAddress", c => c.String());
            DropForeignKey("sellezo.Firewalls", "Security_Id", "sellezo.Securities");
            DropForeignKey("sellezo.Securities", "Client_MachineName", "sellezo.Clients");
            DropForeignKey("sellezo.Networks", "Client_MachineName", "sellezo.Clients");
            DropForeignKey("sellezo.NetworkInfos", "Network_Id", "sellezo.Networks");
            DropForeignKey("sellezo.AntivirusSoftware", "Security_Id", "sellezo.Securities");
            DropIndex("sellezo.Firewalls", new[] { "Security_Id" });
            DropIndex("sellezo.NetworkInfos", new[] { "Network_Id" });
            DropIndex("sellezo.Networks", new[] { "Client_MachineName" });
            DropIndex("sellezo.Securities", new[] { "Client_MachineName" });
            DropIndex("sellezo.AntivirusSoftware", new[] { "Security_Id" });
            DropColumn("sellezo.Clients", "Security_Id");
            DropColumn("sellezo.Clients", "Network_Id");
            DropTable("sellezo.Firewalls");
            DropTable("sellezo.NetworkInfos");
            DropTable("sellezo.Networks");
            DropTable("sellezo.Securities");
            DropTable("sellezo.AntivirusSoftware");
        }
        
        string IMigrationMetadata.Id {
            get { return "201709221033299_AddClientSecurityAndNetwork"; }
        }
        
        string IMigrationMetadata.Source {
            get { return null; }
        }
        
        string IMigrationMetadata.Target {
            get { return Resources.GetString("Target"); }
        }
    }
}
