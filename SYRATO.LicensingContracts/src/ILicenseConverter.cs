/*
 * Contract with one parameterless ConvertLicenses operation that returns a bool.
 */
namespace SYRATO.LicensingContracts_
{
    public interface ILicenseConverter
    {
        bool ConvertLicenses();
    }
}
