using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.ModelConfiguration.Configuration;

namespace SYRATO.SELLEZO.DataAccess_.Context
{
    internal static class PropertyConfigurationExtensions
    {
        /// <summary>
        /// Puts a unique index on the column, so the database refuses a second row with the same
        /// value.
        /// </summary>
        public static StringPropertyConfiguration IsUnique(this StringPropertyConfiguration property)
        {
            return property.HasColumnAnnotation(IndexAnnotation.AnnotationName, new IndexAnnotation(new IndexAttribute { IsUnique = true }));
        }
    }
}
