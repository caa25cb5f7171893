using System;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    public static class SqlMaintenanceConstants
    {
        /// <summary>
        /// Id of the row in sellezo.Setting that holds the SQL maintenance settings.
        /// </summary>
        public static readonly Guid IdForDatabase = new Guid("5d0f7a52-3a8e-4c43-9a35-2b7c1f0e6d18");
    }
}
