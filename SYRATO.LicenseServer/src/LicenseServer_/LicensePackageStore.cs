/*
 * Persists the signed license package as a single binary file under the common documents folder,
 * overwriting the previous copy.
 */
namespace SYRATO.LicenseServer_
{
  using System;
  using System.Diagnostics.CodeAnalysis;
  using System.IO;
  using SYRATO.LicenseServer_.Abstractions;
  using SYRATO.LicensingContracts_;
  using SYRATO.SELLEZO.SharedComponents_;

  public class LicensePackageStore : ILicensePackageStore
  {
    private static readonly string FileDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "SYRATO SELLEZO");
    private static readonly string FilePath = Path.Combine(FileDir, "LicensePackage.syrato");

    public void Save(SignedLicensePackageDto signedLicensePackage)
    {
      var fileContent = BinarySerializer.Serialize(signedLicensePackage);
      // Creates the folder on the first save and does nothing if it already exists.
      Directory.CreateDirectory(FileDir);
      File.WriteAllBytes(FilePath, fileContent);
    }
    /// <summary>
    /// Throws if the file was never saved. LicenseContingent turns that into a scheduled restart.
    /// </summary>
    public SignedLicensePackageDto Load()
    {
      return BinarySerializer.Deserialize<SignedLicensePackageDto>(File.ReadAllBytes(FilePath));
    }
  }
}
