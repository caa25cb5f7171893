/*
 * Enumerates license kinds; Undefined = 0 is the value of an uninitialized field.
 */
namespace SYRATO.LicensingContracts_
{
    public enum LicenseType
    {
        Undefined = 0,
        Userlizenz = 1,
        Concurrentlizenz = 2,
        Gerätelizenz = 3
    }
}
