/*
 * Loads X509 certificates from PFX files embedded as manifest resources of this assembly, and
 * builds each one once, on first use, through a Lazy. The current PFX is exposed twice:
 * SellezoApiCertificate uses default key storage, and PersistedInMachineStoreSellezoApiCertificate
 * keeps its private key in the persisted machine key set; that second copy is the one
 * CertificateStoreManager adds to the store.
 */
using System;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using Common.Logging;

namespace SYRATO.SELLEZO.Communication_
{
    public static class CertificateLoader
    {
        private const string CommunicationCertificateStreamPathOld = "SYRATO.SELLEZO.Communication_.Resources.SYRATOCommunication.pfx";

        private const string CommunicationCertificateStreamPath = "SYRATO.SELLEZO.Communication_.Resources.smcapi.talrolor.net.pfx";

        /// <summary>
        /// A Lazy factory runs on the first Value access, after all static initializers have
        /// finished, so _log, declared further down, is already set when it logs. An exception from
        /// the factory is cached and rethrown on every later access.
        /// </summary>
        private static readonly Lazy<X509Certificate2> _communicationCertificateOld = new Lazy<X509Certificate2>(() => LoadCommunicationCertificate(CommunicationCertificateStreamPathOld, CommunicationCertificatePasswordOld));

        public static X509Certificate2 CommunicationCertificateOld => _communicationCertificateOld.Value;

        internal static X509Certificate2 SellezoApiCertificate => _sellezoApiCertificate.Value;

        internal static X509Certificate2 PersistedInMachineStoreSellezoApiCertificate => _persistedInMachineStoreSellezoApiCertificate.Value;

        private static string CommunicationCertificatePasswordOld => "<old-certificate-password>";

        private static string CommunicationCertificatePassword => "<certificate-password>";

        private static readonly Lazy<X509Certificate2> _persistedInMachineStoreSellezoApiCertificate = new Lazy<X509Certificate2>(() => LoadPersistedInMachineStoreCommunicationCertificate(CommunicationCertificateStreamPath, CommunicationCertificatePassword));

        private static readonly Lazy<X509Certificate2> _sellezoApiCertificate = new Lazy<X509Certificate2>(() => LoadCommunicationCertificate(CommunicationCertificateStreamPath, CommunicationCertificatePassword));

        private static readonly ILog _log = LogManager.GetLogger(typeof(CertificateLoader));

        private static X509Certificate2 LoadCommunicationCertificate(string path, string password)
        {
            _log.Trace(m => m("{0} wird geladen", path));
            using (var stream = Assembly.GetAssembly(typeof(CertificateLoader)).GetManifestResourceStream(path))
            {
                // A wrong resource name gives a null stream, and the resulting exception surfaces
                // from the property's Value, not from type initialisation.
                if (stream == null)
                    throw new Exception("Fehler beim Laden des Zertifikats.");

                var buffer = new byte[stream.Length];
                stream.Read(buffer, 0, buffer.Length);
                return new X509Certificate2(buffer, password);
            }
        }

        private static X509Certificate2 LoadPersistedInMachineStoreCommunicationCertificate(string path, string password)
        {
            _log.Trace(m => m("{0} wird mit PersistKeySet & MachineKeySet geladen", path));
            using (var stream = Assembly.GetAssembly(typeof(CertificateLoader)).GetManifestResourceStream(path))
            {
                if (stream == null)
                    throw new Exception("Fehler beim Laden des Zertifikats.");

                var buffer = new byte[stream.Length];
                stream.Read(buffer, 0, buffer.Length);
                // MachineKeySet puts the private key in the machine key container, and
                // PersistKeySet keeps it after this object is gone, so a store entry added from it
                // keeps a usable private key.
                return new X509Certificate2(buffer, password, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet);
            }
        }
    }
}
