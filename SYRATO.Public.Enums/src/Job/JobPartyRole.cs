/*
 * Roles a party or address can take in a job, exposed to COM under a fixed GUID. Values run
 * contiguously from Client 0 to DeliveryAddress 18, so Client is the default. Each DispId is the
 * value plus one; for example, Claimant 9 has DispId 10.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace SYRATO.Public.Enums.Job
{
    [ComVisible(true)]
    [Guid("245C01D4-81FD-4AA5-A958-E160B9200C48")]
    public enum JobPartyRole
    {
        [DispId(1)]
        [Description("Kunde")]
        Client = 0,

        [DispId(2)]
        [Description("Versicherung")]
        Insurance = 1,

        [DispId(3)]
        [Description("Schadenvermittler")]
        Demagebroker = 2,

        [DispId(4)]
        [Description("Gutachter")]
        Reviewer = 3,

        [DispId(5)]
        [Description("Leasinggeber")]
        Leaseprovider = 4,

        [DispId(6)]
        [Description("Fahrzeughalter")]
        Vehicleholder = 5,

        [DispId(7)]
        [Description("Fahrzeugfahrer")]
        Vehicledriver = 6,

        [DispId(8)]
        [Description("Absender")]
        Sender = 7,

        [DispId(9)]
        [Description("Versicherungsnehmer")]
        PolicyHolder = 8,

        [DispId(10)]
        [Description("Geschädigter")]
        Claimant = 9,

        /// <summary>
        /// InsuranceClaimant is the claimant's insurer, which is distinct from Insurance (1) and
        /// PolicyHolder (8).
        /// </summary>
        [DispId(11)]
        [Description("Versicherung Geschädigter")]
        InsuranceClaimant = 10,

        [DispId(12)]
        [Description("Sonstige")]
        Miscellaneous = 11,

        [DispId(13)]
        [Description("Empfänger Rabattgutschrift")]
        ReceiverDiscountCredit = 12,

        [DispId(14)]
        [Description("Empfänger SB-Rechnung")]
        ReceiverExcessBill = 13,

        /// <summary>
        /// Members 14 to 17 are, per their descriptions, addresses whose wage, AKÜS,
        /// special-condition or additional-service requirements apply, not people involved in the
        /// job.
        /// </summary>
        [DispId(15)]
        [Description("Adresse der Lohnvorgaben")]
        WageRequirements = 14,

        [DispId(16)]
        [Description("Adresse der AKÜS Vorgaben")]
        AkuesRequirements = 15,

        [DispId(17)]
        [Description("Adresse der Sonderkonditionsvorgaben")]
        SpecialRequirements = 16,

        [DispId(18)]
        [Description("Adresse der Zusatzleistungsvorgaben")]
        AdditionRequirements = 17,

        [DispId(19)]
        [Description("Lieferadresse")]
        DeliveryAddress = 18
    }
}
