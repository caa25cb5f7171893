namespace SYRATO.SELLEZO.DataAccess_.Context
{
    using System.Data.Entity.ModelConfiguration;
    using System.Runtime.CompilerServices;
    using System.ComponentModel.DataAnnotations.Schema;

    // ReSharper disable DoNotCallOverridableMethodsInConstructor
    // ReSharper disable CheckNamespace
    // ReSharper disable RedundantArgumentDefaultValue
    // ReSharper disable RedundantEmptyObjectOrCollectionInitializer
    #pragma warning disable 1591
    
    public class AntivirusSoftwareMapping : EntityTypeConfiguration<AntivirusSoftware>
    {
        public AntivirusSoftwareMapping()
            : this("sellezo")
        {	
        }
 
        /// <summary>
        /// The schema passed in decides where the AntivirusSoftware table is created and queried.
        /// </summary>
        public AntivirusSoftwareMapping(string schema)
        {
            this.ToTable("AntivirusSoftware", schema);
            // The key is AntivirusSoftwareId, not Id, so the mapping must name it explicitly.
            this.HasKey(x => x.AntivirusSoftwareId);

            // Properties
            // Property ( "Name" )
			this.Property(x => x.Name)
				.HasColumnName(@"Name")
				.HasColumnType("nvarchar")
				.IsRequired()
				.HasMaxLength(250)
				.HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);

            // Property ( "SecurityId" )
			this.Property(x => x.SecurityId)
				.HasColumnName(@"Security_Id")
				.HasColumnType("uniqueidentifier")
				.IsRequired();
        }
    }
}
