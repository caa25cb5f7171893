using System.Data.Entity;

namespace SYRATO.SELLEZO.DataAccess_.Context
{
    /// <summary>
    /// The SELLEZO server database (schemas "sellezo" and "tse"). The connection string is read from
    /// the configuration entry "SellezoContext".
    /// </summary>
    public class SellezoContext : DbContext
    {
        static SellezoContext()
        {
            Database.SetInitializer(new SellezoDatabaseInitializer());
        }

        public SellezoContext() : base("name=SellezoContext")
        {
        }

        public DbSet<User> Users { get; set; }
        public DbSet<Role> Roles { get; set; }
        public DbSet<RolePermission> RolePermissions { get; set; }
        public DbSet<JpsResourceKey> JpsResourceKeys { get; set; }
        public DbSet<LicenseAssignment> LicenseAssignments { get; set; }
        public DbSet<LicenseRestriction> LicenseRestriction { get; set; }
        public DbSet<License2User> License2User { get; set; }
        public DbSet<AcceptanceProtocol> AcceptanceProtocols { get; set; }
        public DbSet<Client> Clients { get; set; }
        public DbSet<Software> Software { get; set; }
        public DbSet<Hardware> Hardware { get; set; }
        public DbSet<TaskEventRecord> TaskEventRecords { get; set; }
        public DbSet<Network> Networks { get; set; }
        public DbSet<NetworkInfo> NetworkInfos { get; set; }
        public DbSet<Security> Securities { get; set; }
        public DbSet<Firewall> Firewalls { get; set; }
        public DbSet<AntivirusSoftware> AntivirusSoftwares { get; set; }
        public DbSet<ClientScheduledUpdate> ClientScheduledUpdates { get; set; }
        public DbSet<InstallReport> InstallReports { get; set; }
        public DbSet<FileInformation> FileInformations { get; set; }
        public DbSet<Protocol> Protocols { get; set; }
        public DbSet<Setting> Settings { get; set; }
        public DbSet<OfflineCache> OfflineCaches { get; set; }
        public DbSet<OsaRegistration> OsaRegistration { get; set; }
        public DbSet<LanguageForTranslation> LanguagesForTranslation { get; set; }
        public DbSet<SystemInformation> SystemInformations { get; set; }
        public DbSet<Connection> Connections { get; set; }
        public DbSet<DefaultConnection> DefaultConnections { get; set; }
        public DbSet<TseArchive> TseArchives { get; set; }

        /// <summary>
        /// Table names, schemas and keys follow the migrations; the columns follow the handlers.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            const string schema = "sellezo";
            modelBuilder.Configurations.Add(new UserMapping(schema));
            modelBuilder.Configurations.Add(new AcceptanceProtocolMapping(schema));
            modelBuilder.Configurations.Add(new AntivirusSoftwareMapping(schema));

            modelBuilder.Entity<Role>().ToTable("Roles", schema);
            modelBuilder.Entity<RolePermission>().ToTable("RolePermissions", schema);
            modelBuilder.Entity<JpsResourceKey>().ToTable("JpsResourceKeys", schema);
            modelBuilder.Entity<LicenseAssignment>().ToTable("LicenseAssignments", schema).HasKey(x => new { x.ProductId, x.UserId });
            modelBuilder.Entity<LicenseRestriction>().ToTable("LicenseRestriction", schema)
                .HasMany(x => x.License2User).WithRequired().HasForeignKey(x => x.LicenseRestrictionReferenceId).WillCascadeOnDelete(true);
            modelBuilder.Entity<License2User>().ToTable("License2User", schema);
            modelBuilder.Entity<FailedAcceptanceProtocol>().ToTable("FailedAcceptanceProtocol", schema);
            modelBuilder.Entity<SuccessfulAcceptanceProtocol>().ToTable("SuccessfulAcceptanceProtocol", schema);

            // A client owns its hardware, network and security rows; software rows are shared by
            // many clients.
            modelBuilder.Entity<Client>().ToTable("Clients", schema).HasKey(x => x.MachineName)
                .HasMany(x => x.Software).WithMany(x => x.Clients).Map(m => m.ToTable("SoftwareClients", schema));
            modelBuilder.Entity<Client>().HasMany(x => x.TaskEventRecords).WithOptional().HasForeignKey(x => x.MachineName);
            modelBuilder.Entity<Software>().ToTable("Software", schema);
            modelBuilder.Entity<Hardware>().ToTable("Hardware", schema);
            modelBuilder.Entity<TaskEventRecord>().ToTable("TaskEventRecords", schema);
            modelBuilder.Entity<Network>().ToTable("Networks", schema);
            modelBuilder.Entity<NetworkInfo>().ToTable("NetworkInfos", schema);
            modelBuilder.Entity<Security>().ToTable("Securities", schema);
            modelBuilder.Entity<Firewall>().ToTable("Firewalls", schema);
            modelBuilder.Entity<ClientScheduledUpdate>().ToTable("ClientScheduledUpdates", schema);
            modelBuilder.Entity<InstallReport>().ToTable("InstallReports", schema);

            modelBuilder.Entity<FileInformation>().ToTable("FileInformations", schema);
            modelBuilder.Entity<Protocol>().ToTable("Protocol", schema);
            modelBuilder.Entity<Setting>().ToTable("Setting", schema);
            modelBuilder.Entity<OfflineCache>().ToTable("OfflineCache", schema).HasKey(x => x.Name);
            modelBuilder.Entity<OsaRegistration>().ToTable("OsaRegistrations", schema).HasKey(x => x.Osa);
            modelBuilder.Entity<LanguageForTranslation>().ToTable("LanguageForTranslation", schema).HasKey(x => x.LanguageCode)
                .Property(x => x.LanguageCode).HasMaxLength(50);
            modelBuilder.Entity<SystemInformation>().ToTable("SystemInformation", schema).HasKey(x => x.SystemInfoId);
            modelBuilder.Entity<Connection>().ToTable("Connections", schema).HasKey(x => x.Name);
            modelBuilder.Entity<DefaultConnection>().ToTable("DefaultConnections", schema).HasKey(x => x.DatabaseType)
                .HasRequired(x => x.Connection).WithOptional(x => x.DefaultConnection).Map(m => m.MapKey("Connection_Name")).WillCascadeOnDelete(true);
            modelBuilder.Entity<DefaultConnection>().Property(x => x.DatabaseType).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None);
            modelBuilder.Entity<TseArchive>().ToTable("TseArchive", "tse");
        }

        /// <summary>
        /// Creates a missing database from the model. The migrations of the first commit are not
        /// used: the first ones and all model snapshots are missing, so they cannot be replayed on
        /// an empty database.
        /// </summary>
        private sealed class SellezoDatabaseInitializer : CreateDatabaseIfNotExists<SellezoContext>
        {
            protected override void Seed(SellezoContext context)
            {
                // The default that migration AddAcceptanceProtocol gave the database-filled column.
                context.Database.ExecuteSqlCommand("ALTER TABLE sellezo.AcceptanceProtocol ADD CONSTRAINT DefaultDate DEFAULT GETDATE() FOR Created");
            }
        }
    }
}
