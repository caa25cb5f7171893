// ReSharper disable DoNotCallOverridableMethodsInConstructor
// ReSharper disable CheckNamespace
// ReSharper disable RedundantArgumentDefaultValue
// ReSharper disable RedundantEmptyObjectOrCollectionInitializer
#pragma warning disable 1591

namespace SYRATO.SELLEZO.DataAccess_.Context
{
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.ModelConfiguration;
    using System.Runtime.CompilerServices;

    public class AcceptanceProtocolMapping : EntityTypeConfiguration<AcceptanceProtocol>
    {
        /// <summary>
        /// Maps to the "sellezo" schema; use the other constructor to place the table in a different
        /// schema.
        /// </summary>
        public AcceptanceProtocolMapping()
            : this("sellezo")
        {
        }

        public AcceptanceProtocolMapping(string schema)
        {

			// Id and Created are filled by the database (Created through its default), so Entity
			// Framework reads them back after insert instead of sending them.
			this.ToTable("AcceptanceProtocol", schema);
			this.HasKey(x => x.Id);

            // Properties
            // Property ( "Created" )
			this.Property(x => x.Created)
				.HasColumnName(@"Created")
				.HasColumnType("datetime")
				.IsRequired()
				.HasDatabaseGeneratedOption(DatabaseGeneratedOption.Computed);

            // Each protocol holds its failed and successful test entries.
            this.HasMany(t => t.FailedAcceptanceProtocols);
            this.HasMany(t => t.SuccessfulAcceptanceProtocols);

            // Property ( "Id" )
            this.Property(x => x.Id)
				.HasColumnName(@"Id")
				.HasColumnType("uniqueidentifier")
				.IsRequired()
				.HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
