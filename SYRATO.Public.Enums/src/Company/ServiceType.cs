/*
 * Classifies an entry as a service or as other costs; Unknown is 0.
 */
namespace SYRATO.Public.Enums.Company
{
    public enum ServiceType
    {
        Unknown = 0,
        Service = 1,
        OtherCosts = 2
    }
}
