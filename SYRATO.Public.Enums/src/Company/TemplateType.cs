/*
 * Template format, plain text or HTML, with Unknown as the zero default.
 */
namespace SYRATO.Public.Enums.Company
{
    public enum TemplateType
    {
        Unknown = 0,
        PlainText = 1,
        Html = 2
    }
}
