/*
 * Holds the checked inputs for one backup run against one server: an admin connection string, the
 * maintenance database name, the backup kind, the databases to back up and an optional path. The
 * private constructor makes Create the only way to build one, so every instance has passed its
 * checks. All properties are read-only after that.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SYRATO.MssqlMaintenance.Enums;

namespace SYRATO.MssqlMaintenance.Backup
{
    internal class BackupParameter
    {
        /// <summary>
        /// Rejects null, empty or whitespace strings, an undefined enum value, NotSpecified and a
        /// null list. An empty database list and a null backupPath are both accepted.
        /// </summary>
        internal static BackupParameter Create(string adminConnectionString, string maintenanceDatabase, DatabaseBackupType backupType, IReadOnlyList<string> databases, string backupPath = null)
        {
            if (String.IsNullOrWhiteSpace(adminConnectionString))
            {
                throw new ArgumentException(nameof(adminConnectionString));
            }

            if (String.IsNullOrWhiteSpace(maintenanceDatabase))
            {
                throw new ArgumentException(nameof(maintenanceDatabase));
            }

            // Catches numbers outside the enum, such as (DatabaseBackupType)7. NotSpecified is
            // defined, so it passes here and is rejected by the next check.
            if (!Enum.IsDefined(typeof(DatabaseBackupType), backupType))
            {
                throw new InvalidEnumArgumentException(nameof(backupType), (int)backupType, typeof(DatabaseBackupType));
            }

            if (backupType == DatabaseBackupType.NotSpecified)
            {
                throw new ArgumentException(nameof(backupType));
            }

            if (databases == null)
            {
                throw new ArgumentNullException(nameof(databases));
            }

            return new BackupParameter(adminConnectionString, maintenanceDatabase, backupType, databases, backupPath);
        }

        private BackupParameter(string adminConnectionString, string maintenanceDatabase, DatabaseBackupType backupType, IReadOnlyList<string> databases, string backupPath)
        {
            this.AdminConnectionString = adminConnectionString;
            this.BackupType = backupType;
            this.Databases = databases;
            this.BackupPath = backupPath;
            this.MaintenanceDatabase = maintenanceDatabase;
        }

        public string AdminConnectionString { get; }

        public DatabaseBackupType BackupType { get; }

        public IReadOnlyList<string> Databases { get; }

        public string BackupPath { get; }

        public string MaintenanceDatabase { get; }
    }
}
