/*
 * Converts JPS resource keys between the data-layer entity and its DTO in both directions, copying
 * CompanyId and ResourceId field for field.
 */
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.DataAccess_.Components
{
    public static class JpsResourceMapper
    {
        public static JpsResourceKeyDto MapJpsResourceKey(JpsResourceKey jpsResourceKey)
        {
            // A null key maps to null rather than to an empty DTO, so an absent key stays absent.
            if (jpsResourceKey == null)
            {
                return null;
            }

            return new JpsResourceKeyDto
            {
                CompanyId = jpsResourceKey.CompanyId,
                ResourceId = jpsResourceKey.ResourceId
            };
        }


        /// <summary>
        /// Mirrors MapJpsResourceKey with the same null rule, producing a new entity instance.
        /// </summary>
        public static JpsResourceKey MapJpsResourceKeyDto(JpsResourceKeyDto jpsResourceKey)
        {
            if (jpsResourceKey == null)
            {
                return null;
            }

            return new JpsResourceKey
            {
                CompanyId = jpsResourceKey.CompanyId,
                ResourceId = jpsResourceKey.ResourceId
            };
        }
    }
}
