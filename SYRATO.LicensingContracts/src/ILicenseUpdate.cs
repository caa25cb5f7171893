/*
 * One-operation contract that triggers a license package download and returns nothing.
 */
namespace SYRATO.LicensingContracts_
{
    public interface ILicenseUpdate
    {
        void DownloadLicensePackage();
    }
}
