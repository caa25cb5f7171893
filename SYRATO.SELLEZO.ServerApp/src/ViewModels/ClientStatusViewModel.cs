/*
 * Lists the client states shown in the UI, each with a German display label.
 */
using System.ComponentModel.DataAnnotations;

namespace SYRATO.SELLEZO.ServerApp_.ViewModels
{
    /// <summary>
    /// The values are implicit, numbered 0 to 14 in order of declaration, so inserting or moving a
    /// member changes the numbers of all later ones. Unknown comes first and equals 0, so
    /// default(ClientStatusViewModel) and fields left unset read as Unknown.
    /// </summary>
    public enum ClientStatusViewModel
    {
        /// <summary>
        /// Display Name supplies the text that MVC display helpers and DisplayAttribute.GetName
        /// show in place of the member name.
        /// </summary>
        [Display(Name = "unbekannt")]
        Unknown,
        [Display(Name = "Offline")]
        Offline,
        [Display(Name = "Bereit")]
        Ready,
        [Display(Name = "Online")]
        Online,
        [Display(Name = "Installation läuft")]
        Installing,
        [Display(Name = "Installation abgeschlossen")]
        InstallationCompleted,
        [Display(Name = "Installation fehlerhaft")]
        InstallationFailed,
        [Display(Name = "Lädt herunter")]
        Downloading,
        [Display(Name = "Herunterladen abgeschlossen")]
        DownloadCompleted,
        [Display(Name = "Herunterladen fehlerhaft")]
        DownloadFailed,
        [Display(Name = "Kein SELLEZO Benutzer")]
        NoUser,
        [Display(Name = "wird ermittelt")]
        Detecting,
        [Display(Name = "Neustart benötigt")]
        RebootRequired,
        [Display(Name = "Nicht unterstütztes Betriebssystem")]
        OsNotSupported,
        [Display(Name = "Unbekannter Fehler im Setup")]
        UnknownSetupError
    }
}
