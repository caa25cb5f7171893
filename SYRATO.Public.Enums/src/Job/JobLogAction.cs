/*
 * Codes for actions and conditions written to a job's log, each with German display text. The main
 * actions run from 1 to 61, with gaps at 31, 33 to 39 and 41 to 49. Remarks occupy 200 to 205,
 * their counterparts 210 to 215, and further checks 216 to 223. The values are explicit, so a new
 * member needs an unused number and does not shift the others.
 */
using System.ComponentModel;

namespace SYRATO.Public.Enums.Job
{
    public enum JobLogAction
    {
        /// <summary>
        /// Head is the only negative value; its description marks a header record, and it sorts
        /// below Unknown.
        /// </summary>
        [Description("Kopfsatz")]
        Head = -1,

        [Description("Unbekannt")]
        Unknown = 0,

        [Description("Auftrag öffnen")]
        OpenJob = 1,

        [Description("Abbrechen")]
        Cancel = 2,

        [Description("Rückkehr aus externem Kalk Modul")]
        ReturnFromExternalModule = 3,

        [Description("Änderung EK")]
        ChangeEk = 4,

        [Description("Änderung VK")]
        ChangeVk = 5,

        [Description("Vorgang drucken")]
        PrintProcess = 6,

        [Description("Position löschen")]
        DeletePosition = 7,

        [Description("Speichern")]
        Save = 8,

        [Description("Automatisches Speichern")]
        AutomaticSave = 9,

        /// <summary>
        /// Members such as SumAKÜS and the TimeTrackingAküs ones contain non-ASCII letters, so
        /// parsing by name must match that exact spelling.
        /// </summary>
        [Description("AKÜS Summen")]
        SumAKÜS = 10,

        [Description("Endsumme")]
        EndSum = 11,

        [Description("Löhne und Indexe")]
        SalaryAndIndexes = 12,

        [Description("Rabatte und Zuschläge")]
        DiscountsAndSurcharges = 13,

        /// <summary>
        /// Several members from 14 to 26 carry identifier-style descriptions with an underscore
        /// instead of prose, so any text shown from them is that raw token.
        /// </summary>
        [Description("SYRATO_Zeiten")]
        Times = 14,

        [Description("SYRATO_DelAuftrag")]
        DelJob = 15,

        [Description("SYRATO_AnAbLiefer")]
        AnAbLiefer = 16,

        [Description("SYRATO_ReNrChange")]
        InvoiceNrChange = 17,

        [Description("Eingangsrechungen")]
        EntranceBill = 18,

        [Description("EK bei ET ändern und AKÜS neu Rechnen")]
        EKChangeOnET = 19,

        [Description("SYRATO_XDIPosDelete")]
        XDIPosDelete = 20,

        [Description("SYRATO_KostenFlagWrite")]
        CostFlagWrite = 21,

        [Description("SYRATO_KostenFlagDel")]
        CostFlagDel = 22,

        [Description("SYRATO_UmsatzFlagWrite")]
        SalesFlagWrite = 23,

        [Description("SYRATO_UmsatzFlagDel")]
        SalesFlagDel = 24,

        [Description("SYRATO_SchnellEdit")]
        QuickEdit = 25,

        [Description("SYRATO_AuftragUeberschrieben")]
        JobOverwritten = 26,

        [Description("Lagerbuchung von anderem Mandanten")]
        ExternStockBooking = 27,

        [Description("Auftrag Entsperrung aktiv")]
        JobLockLifted = 28,

        [Description("Adressen wechsel")]
        AdressChange = 29,

        /// <summary>
        /// Values jump from 30 to 32, then to 40 and 50. Casting 31 or the numbers between these
        /// gaps yields undefined values.
        /// </summary>
        [Description("Änderung Bearbeitungsende")]
        CompletionOfWorkSetByTcs = 30,

        [Description("Änderung Bearbeitungsstart")]
        StartOfWorkSetByTcs = 32,

        [Description("Änderung Arbeit unterbrochen")]
        WorkInterruptedSetByTcs = 40,

        /// <summary>
        /// From 50 on, the codes cover an edit through a services interface and gateway request,
        /// response, failure, tracking and warning events, then receipt numbers and calculations up
        /// to 61.
        /// </summary>
        [Description("KSA Änderung")]
        EditByServicesApi = 50,

        [Description("Gateway Anfrage")]
        GatewayRequest = 51,

        [Description("Gateway Ergebnis")]
        GatewayResponse = 52,

        [Description("Gateway-Anfrage fehlgeschlagen")]
        GatewayRequestFailed = 53,

        [Description("Gateway Tracking Ergebnis")]
        GatewayTrackingResponse = 54,

        [Description("Gateway-Tracking Warnung")]
        GatewayTrackingWarning = 55,

        [Description("Belegnummer generiert")]
        GeneratedReceiptNumber = 56,

        [Description("Kalkulation angelegt")]
        CreateCalculation = 57,

        [Description("Kalkulation übernommen")]
        TakeOverCalculation = 58,

        [Description("Auftragsonderfall")]
        JobSpecialCase = 59,

        [Description("HUK-Autoservice")]
        HukCarService = 60,

        [Description("HUK Autoservice Eingriff")]
        HukCarServiceIntervention = 61,

        /// <summary>
        /// Members 200 to 205, suffixed Rem, repeat the descriptions of 210 to 215 exactly, and
        /// each pair differs by 10 (JobLockedRem 200, JobLocked 210). A lookup by description
        /// cannot tell a pair apart, so use the value or the name instead.
        /// </summary>
        [Description("Auftrag gesperrt")]
        JobLockedRem = 200,

        [Description("Re schon gedruckt")]
        InvoiceAlreadyPrintedRem = 201,

        [Description("Re mit vorhandener Storno")]
        InvoiceWithCancellationRem = 202,

        [Description("Re schon an Fex übergeben")]
        InvoiceAlreadySentToFexRem = 203,

        [Description("Teil(e) im Auftrag nicht gefunden, unter NK als AKÜS Kosten geschrieben")]
        PartNotFoundInJobRem = 204,

        [Description("Überbucht")]
        OverbookedRem = 205,

        [Description("Auftrag gesperrt")]
        JobLocked = 210,

        [Description("Re schon gedruckt")]
        InvoiceAlreadyPrinted = 211,

        [Description("Re mit vorhandener Storno")]
        InvoiceWithCancellation = 212,

        [Description("Re schon an Fex übergeben")]
        InvoiceAlreadySentToFex = 213,

        [Description("Teil(e) im Auftrag nicht gefunden, unter NK als AKÜS Kosten geschrieben")]
        PartNotFoundInJob = 214,

        [Description("Überbucht")]
        Overbooked = 215,

        /// <summary>
        /// From 216 on, entries about matching time tracking against AKÜS and about stock booking
        /// problems continue the 210 block without Rem counterparts.
        /// </summary>
        [Description("Zeiterfassungabgleich mit AKÜS bei vorh. Stornierung")]
        TimeTrackingAküsWihtPreviousCancellation = 216,

        [Description("Zeiterfassungabgleich mit AKÜS nach Rechnungsdruck")]
        TimeTrackingAküsAfterRePrint = 217,

        [Description("Zeiterfassungabgleich mit AKÜS nach Übergabe an Fibu")]
        TimeTrackingAküsAfterTransferToFibu = 218,

        [Description("Zeiterfassungabgleich mit AKÜS nicht möglich, da Auftrag in Bearbeitung")]
        TimeTrackingAküsNotPossible = 219,

        [Description("Zeiterfassungabgleich im VCS Scheduler")]
        TimeTrackingInVcsScheduler = 220,

        [Description("Problem bei Lagerbuchung von externem Mandanten")]
        ExternStockBookingProblem = 221,

        [Description("Auftragswarnung BSH")]
        JobWarningByBusinessServiceHost = 222,

        [Description("Auftragswarnung Gateway")]
        GatewayWarning = 223

    }
}
