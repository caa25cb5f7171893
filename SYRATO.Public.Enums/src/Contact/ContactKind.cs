/*
 * Channels through which a contact happens, such as HTTP request, SMS, letter, fax, e-mail, in
 * person or by phone. The values are fixed, non-contiguous negatives, with 0 as unspecified.
 */
using System.ComponentModel;

namespace SYRATO.Public.Enums.Contact
{
    public enum ContactKind
    {
	[Description("Keine Angabe")]
        NotSpecified = 0,
	[Description("HTTP Request")]
	HttpRequest = -886,
	[Description("AudaNet")]
	AudaNet = -806,
	[Description("SMS")]
	Sms = -214,
	[Description("Brief")]
	Letter = -117,
	[Description("Fax")]
	Fax = -116,
	[Description("e-Mail")]
	Mail = -115,
	[Description("Persönlich")]
	Personally = -114,
	[Description("Telefonisch")]
	ByPhone = -113
    }
}
