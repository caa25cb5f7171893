/*
 * Holds only the notification part of the maintenance settings: the two email addresses and the
 * three success-mail flags, without any serialization attributes.
 */
namespace SYRATO.SELLEZO.SharedContracts_.DataContracts {
    public class SqlMaintenanceSignalisationDto {
        public string EmailForFailedBackups { get; set; }
        public string EmailForSuccessfulBackups { get; set; }
        public bool SendEmailWhenFullBackupSuccessful { get; set; }
        public bool SendEmailWhenDiffBackupSuccessful { get; set; }
        public bool SendEmailWhenLogBackupSuccessful { get; set; }

    }
}
