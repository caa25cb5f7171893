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

			// Both Id and Created are marked Identity, so Entity Framework reads them back from
			// the database after insert instead of sending them.
			this.ToTable("AcceptanceProtocol", schema);
			this.HasKey(x => x.Id);
			this.HasOptional(x => x.SuccessfulAcceptanceProtocols);
			this.HasOptional(x => x.FailedAcceptanceProtocols);

            // Properties
            // Property ( "Created" )
			this.Property(x => x.Created)
				.HasColumnName(@"Created")
				.HasColumnType("datetime")
				.IsRequired()
				.HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            // These declare the same navigations already set as optional above; later calls refine
            // the same relationship configuration.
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
