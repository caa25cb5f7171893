/*
 * Ways to match an accounting document number against a job: equal to its process, job or invoice
 * number, or as the prefix or suffix of its process number. The members after Unknown take
 * implicit values 1 to 5, so inserting or reordering them renumbers the rest.
 */
using System.ComponentModel;

namespace SYRATO.Public.Enums.Job
{
    public enum DocumentNumberCompareOption
    {
        [Description("Unbekannt")]
        Unknown = 0,

        [Description("Belegnummer aus der FiBu entspricht der Vorgangsnummer aus VxS")]
        AccountingDocNumberIsVxSDocNumber,

        [Description("Belegnummer aus der FiBu entspricht der Auftragsnummer aus VxS")]
        AccountingDocNumberIsVxSJobNumber,

        [Description("Belegnummer aus der FiBu entspricht der Rechnungsnummer aus VxS")]
        AccountingDocNumberIsVxSInvoiceNumber,

        [Description("Vorgangsnummer in VxS beginnt mit der Belegnummer aus der FiBu")]
        VxSDocNumberBeginsWithAccountingDocNumber,

        [Description("Vorgangsnummer in VxS endet mit der Belegnummer aus der FiBu")]
        VxSDocNumberEndsWithAccountingDocNumber,
    }
}
