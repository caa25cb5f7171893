/*
 * Deletes files from a fixed "SYRATO SELLEZO" folder under the machine's common documents folder:
 * either every file directly in it, or one named setup file. Both methods then check whether
 * anything is left and log a warning if so. Any exception is caught and logged as a warning, so
 * callers never see a failure.
 */
using Common.Logging;
using SYRATO.SELLEZO.OperationContracts_.Client;
using System;
using System.IO;

namespace SYRATO.SELLEZO.ClientComponents_
{
    public partial class FileStoreClient : IFileStoreClient
    {
        // The logger is declared in the other half (FileStoreClient.cs).

        private readonly string _syratoSellezoStorePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments),
            "SYRATO SELLEZO");
        public void DeleteAllFilesInSyratoSellezoFolder()
        {
            try
            {
                _log.Trace(m => m("Alle Dateien im 'SYRATO SELLEZO' Ordner werden gelöscht."));
                string pathToDelete = _syratoSellezoStorePath;
                DirectoryInfo di = new DirectoryInfo(_syratoSellezoStorePath);

                // Only files directly in the folder are removed; subfolders stay. A missing folder
                // makes GetFiles throw into the catch, and a failing delete ends the loop early.
                foreach (FileInfo file in di.GetFiles())
                {
                    file.Delete();
                }
                // Re-reads the folder from disk, so files that survived the loop are counted.
                if (Directory.GetFiles(_syratoSellezoStorePath).Length != 0)
                {
                    _log.Warn(m => m("Methode = {0}. Im Ordner sind noch Dateien vorhanden. Zu löschendes Pfad = {1}", "DeleteAllFilesInSyratoSellezoFolder", pathToDelete));
                }

                // Logged even when the warning above fired.
                _log.Trace(m => m("Alle Dateien wurden erfolgreich gelöscht."));
            }
            catch (Exception ex)
            {
                _log.Warn(m => m("Beim Löschen der Dateien sind Fehler aufgetreten"), ex);
            }
        }

        public void DeleteCurrentInstalledSetupFromSyratoSellezoFolder(string fileNameToDelete)
        {
            try
            {
                _log.Trace(m => m("Das Setup '{0}' wird vom 'SYRATO SELLEZO' Ordner gelöscht.", fileNameToDelete));
                string pathToDelete = Path.Combine(_syratoSellezoStorePath, fileNameToDelete);

                // File.Delete does not throw for a missing file, so an absent setup still ends in
                // the success trace.
                File.Delete(pathToDelete);
                if (File.Exists(pathToDelete))
                {
                    _log.Warn(m => m("Methode = {0}. Im Ordner ist noch das Setup vorhanden. Zu löschendes Pfad = {1}", "DeleteCurrentInstalledSetupFromSyratoSellezoFolder", pathToDelete));
                }
                _log.Trace(m => m("Das Setup '{0}' wurde erfolgreich gelöscht.", fileNameToDelete));
            }
            catch (Exception ex)
            {
                _log.Warn(m => m("Beim Löschen des Setups '{0}' ist ein Fehler aufgetreten", fileNameToDelete), ex);
            }
        }
    }
}
