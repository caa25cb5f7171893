/*
 * Accepts a signed license package only if three checks pass in order. The signature must match
 * the package contents under a certificate embedded in the assembly, the version must be
 * supported, and the package must be issued for this machine's OSA and SELLEZO ids. Each failed
 * check throws SecurityException. The two certificates are read from manifest resources once per
 * process and shared by all instances.
 */
namespace SYRATO.LicenseServer_
{
  using System;
  using System.IO;
  using System.Reflection;
  using System.Runtime.Serialization;
  using System.Security;
  using System.Security.Cryptography;
  using System.Security.Cryptography.X509Certificates;
  using System.Xml;
  using Common.Logging;
  using Common.Logging.Simple;
  using SYRATO.LicenseServer_.Abstractions;
  using SYRATO.LicensingContracts_;
  using SYRATO.SELLEZO.OperationContracts_;
  using SYRATO.SELLEZO.SharedComponents_;

  internal class LicensePackageValidator : ILicensePackageValidator
  {
    private readonly IEvsaNex _evsaNex;

    /// <summary>
    /// Lazy defers loading until the first validation and, by default, creates the value only once,
    /// even under concurrent access.
    /// </summary>
    private static readonly Lazy<X509Certificate2> _licensingCaCertificate = new Lazy<X509Certificate2>(()
      => LoadCertificate("SYRATO.LicenseServer_.Resources.CA.Licensing.cer", "<certificate-password>")
    );

    private X509Certificate2 LicensingCaCertificate
    {
      get => _licensingCaCertificate.Value;
    }

    private static readonly Lazy<X509Certificate2> _publicLicensingCertificate = new Lazy<X509Certificate2>(()
      => LoadCertificate("SYRATO.LicenseServer_.Resources.Server.Licensing.cer", "<certificate-password>")
    );

    private X509Certificate2 PublicLicensingCertificate
    {
      get => _publicLicensingCertificate.Value;
    }

    private static readonly ILog _log = LogManager.GetLogger<LicensePackageValidator>();

    public LicensePackageValidator(IEvsaNex evsaNex)
    {
      this._evsaNex = evsaNex;
    }

    /// <summary>
    /// Origin is checked first, so version and target are read only from a package whose signature
    /// matched.
    /// </summary>
    public void Validate(SignedLicensePackageDto signedLicensePackageDto)
    {
      this.VerifyOrigin(signedLicensePackageDto);
      this.VerifyVersion(signedLicensePackageDto.LicensePackageDto);
      this.VerifyTargetEnvironment(signedLicensePackageDto.LicensePackageDto);
    }

    /// <summary>
    /// Produces the bytes that are hashed for the signature check. Any change to how
    /// LicensePackageDto serializes changes the hash and makes existing signatures fail.
    /// </summary>
    static byte[] Serialize<T>(T obj)
    {
      DataContractSerializer serializer = new DataContractSerializer(typeof(T));
      MemoryStream memoryStream = new MemoryStream();
      using (XmlDictionaryWriter xmlDictionaryWriter = XmlDictionaryWriter.CreateBinaryWriter(memoryStream))
      {
        serializer.WriteObject(xmlDictionaryWriter, obj);
      }

      return memoryStream.ToArray();
    }

    /// <summary>
    /// A null stream means the assembly has no resource with that name.
    /// </summary>
    internal static X509Certificate2 LoadCertificate(string name, string password)
    {
      _log.Trace(m => m("{0} wird geladen", name));

      byte[] bytes;
      using (var streamReader = Assembly.GetAssembly(typeof(LicensePackageValidator)).GetManifestResourceStream(name))
      {
        if (streamReader == null)
        {
          throw new Exception("Fehler beim Laden des Zertifikats.");
        }

        bytes = new byte[streamReader.Length];
        streamReader.Read(bytes, 0, bytes.Length);
      }

      return new X509Certificate2(bytes, password);
    }

    /// <summary>
    /// The extra store lets the chain reach the CA certificate without it being installed, and
    /// AllowUnknownCertificateAuthority keeps an untrusted root from failing the build. Acceptance
    /// then rests on the element count and thumbprint check below, not on the return value of
    /// Build.
    /// </summary>
    internal void ValidateCertificate(X509Certificate2 certificateToValidate)
    {
      // Because of problems with the CRL (Ex. CRL-Server is heavily loaded) we need to disable the revocation mode.
      var chain = new X509Chain
      {
        ChainPolicy =
          {
            RevocationMode = X509RevocationMode.NoCheck,
            RevocationFlag = X509RevocationFlag.ExcludeRoot,
            VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority,
            VerificationTime = DateTime.Now,
            UrlRetrievalTimeout = new TimeSpan(0, 0, 0) // Default
          }
      };

      chain.ChainPolicy.ExtraStore.Add(this.LicensingCaCertificate);
      chain.Build(certificateToValidate);

      // Because we are hiding our licensing intermediate certificate the chain should only have 2 certificates.
      // The signing certificate and the hidden intermediate certificate.
      // The root certificate ist the only store in the ExtraStore.
      if (chain.ChainElements.Count != 2 || chain.ChainElements[1].Certificate.Thumbprint != this.LicensingCaCertificate.Thumbprint)
      {
        throw new SecurityException("Das Zertifikat stammt von einer falschen CA.");
      }
    }

    /// <summary>
    /// Checks the chain of the embedded certificate, not of a certificate carried by the package.
    /// It then verifies the package Signature against the hash of the serialized LicensePackageDto,
    /// using that certificate's RSA public key and naming SHA512.
    /// </summary>
    internal void VerifyOrigin(SignedLicensePackageDto signedLicensePackageDto)
    {
      this.ValidateCertificate(this.PublicLicensingCertificate);
      var licensingCertificate = (RSACryptoServiceProvider)this.PublicLicensingCertificate.PublicKey.Key;
      var hash = HashGenerator.GetHash(Serialize(signedLicensePackageDto.LicensePackageDto));
      if (!licensingCertificate.VerifyHash(hash, "SHA512", signedLicensePackageDto.Signature))
      {
        throw new SecurityException("Die Daten stammen nicht von einer vertrauenswürdigen Stelle, oder sind verändert worden.");
      }
    }

    /// <summary>
    /// Compares both ids with the values read from IEvsaNex at this moment. The message lists both
    /// pairs, for example Paket: A/B against Server: A/C when only the SELLEZO id differs.
    /// </summary>
    internal void VerifyTargetEnvironment(LicensePackageDto licensePackage)
    {
      var osaId = this._evsaNex.OsaId;
      var sellezoId = this._evsaNex.SellezoId;

      if (licensePackage.OsaId != osaId || sellezoId != licensePackage.SellezoId)
      {
        throw new SecurityException(
          $"Das Lizenzpaket ist nicht für diesen Server ausgestellt worden.\n\nPaket: {licensePackage.OsaId}/{licensePackage.SellezoId}\nServer: {osaId}/{sellezoId}");
      }
    }

    /// <summary>
    /// Only version 1 passes, which is the value LicenseConverter writes into the packages it
    /// builds.
    /// </summary>
    internal void VerifyVersion(LicensePackageDto licensePackageDto)
    {
      if (licensePackageDto.Version != 1)
      {
        throw new SecurityException($"Die Version des Lizenzpakets ist nicht kompatibel (Paketversion ist {licensePackageDto.Version}).");
      }
    }
  }
}
