/*
 * Carries SQL Server maintenance settings across a data-contract boundary: whether backups are
 * active, which weekdays get Full, Diff and Trans backups and at what times, the Trans window and
 * period, notification addresses and flags, an Exceptions array of database entries, and cleanup
 * and timeout values. It holds no logic, and every member is a plain auto-property.
 */
using System;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization;
using System.Security.Cryptography;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts {
    /// <summary>
    /// DataContractSerializer writes only DataMember members, in ascending Order with ties broken
    /// alphabetically by name, so the wire order differs from declaration order and renumbering an
    /// Order changes what a peer expects.
    /// </summary>
    [DataContract]
    public class SqlMaintenanceSettingsViewModel {
        [DataMember(Order = 1)]
        public bool IsBackupActive { get; set; }

        [DataMember(Order = 4)]
        public bool IsFullMonday { get; set; }
        [DataMember(Order = 2)]
        public bool IsFullTuesday { get; set; }
        /// <summary>
        /// Orders 30 to 34 put the Wednesday to Sunday Full flags after CommandTimeout (29), at the
        /// end of the serialized sequence.
        /// </summary>
        [DataMember(Order = 30)]
        public bool IsFullWednesday { get; set; }
        [DataMember(Order = 31)]
        public bool IsFullThursday { get; set; }
        [DataMember(Order = 32)]
        public bool IsFullFriday { get; set; }
        [DataMember(Order = 33)]
        public bool IsFullSaturday { get; set; }
        [DataMember(Order = 34)]
        public bool IsFullSunday { get; set; }
        /// <summary>
        /// When this element is missing from a message, the serializer leaves the default TimeSpan,
        /// so the time reads as 00:00.
        /// </summary>
        [DataMember(Order = 3)]
        public TimeSpan TimeFullBackup { get; set; }

        [DataMember(Order = 4)]
        public bool IsDiffMonday { get; set; }
        [DataMember(Order = 5)]
        public bool IsDiffTuesday { get; set; }
        [DataMember(Order = 6)]
        public bool IsDiffWednesday { get; set; }
        [DataMember(Order = 7)]
        public bool IsDiffThursday { get; set; }
        [DataMember(Order = 8)]
        public bool IsDiffFriday { get; set; }
        [DataMember(Order = 9)]
        public bool IsDiffSaturday { get; set; }
        [DataMember(Order = 10)]
        public bool IsDiffSunday { get; set; }
        [DataMember(Order = 11)]
        public TimeSpan TimeDiffBackup { get; set; }


        [DataMember(Order = 12)]
        public bool IsTransMonday { get; set; }
        [DataMember(Order = 13)]
        public bool IsTransTuesday { get; set; }
        [DataMember(Order = 14)]
        public bool IsTransWednesday { get; set; }
        [DataMember(Order = 15)]
        public bool IsTransThursday { get; set; }
        [DataMember(Order = 16)]
        public bool IsTransFriday { get; set; }
        [DataMember(Order = 17)]
        public bool IsTransSaturday { get; set; }
        [DataMember(Order = 18)]
        public bool IsTransSunday { get; set; }
        [DataMember(Order = 19)]
        public TimeSpan TimeTransFrom { get; set; }
        [DataMember(Order = 20)]
        public TimeSpan TimeTransTo { get; set; }
        [DataMember(Order = 21)]
        public int TransPeriod { get; set; }

        [DataMember(Order = 22)]
        public string EmailForFailedBackups { get; set; }
        [DataMember(Order = 23)]
        public string EmailForSuccessfulBackups { get; set; }
        [DataMember(Order = 24)]
        public bool SendEmailWhenFullBackupSuccessful { get; set; }
        [DataMember(Order = 25)]
        public bool SendEmailWhenDiffBackupSuccessful { get; set; }
        [DataMember(Order = 26)]
        public bool SendEmailWhenLogBackupSuccessful { get; set; }

        /// <summary>
        /// Stays null when the element is absent, so readers must handle null as well as an empty
        /// array.
        /// </summary>
        [DataMember(Order = 27)]
        public SqlDatabaseInformationViewModel[] Exceptions { get; set; }
        [DataMember(Order = 28)]
        public int CleanupTimeWeeks { get; set; }
        [DataMember(Order = 29)]
        public int CommandTimeout { get; set; }

    }
}
