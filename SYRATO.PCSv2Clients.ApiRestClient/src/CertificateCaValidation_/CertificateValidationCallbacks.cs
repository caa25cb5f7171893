using System;
using System.Linq;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;

namespace SYRATO.CertificateCaValidation_
{
    /// <summary>
    /// Zertifikatsprüfung der REST-Clients (PCSv2, VVW). Die Datei wird in beide Client-Assemblies gelinkt.
    /// Das CA-Zertifikat der SYRATO-Dienste wird als eingebettete Ressource gesucht; fehlt sie, gelten nur
    /// Zertifikate, denen das System vertraut.
    /// </summary>
    internal static class CertificateValidationCallbacks
    {
        private const string SyratoServicesCaResource = "SYRATO.CertificateCaValidation_.Resources.SyratoServicesCA.cer";

        private static readonly Lazy<X509Certificate2> SyratoServicesCa = new Lazy<X509Certificate2>(LoadSyratoServicesCa);

        public static bool IsRemoteCertificateIssuedByTrustedCaOrSyratoServicesCa(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            if (sslPolicyErrors == SslPolicyErrors.None) return true;
            // Nur ein unbekannter Aussteller darf noch durch die SYRATO-CA geheilt werden.
            if (sslPolicyErrors != SslPolicyErrors.RemoteCertificateChainErrors || certificate == null) return false;
            var syratoServicesCa = SyratoServicesCa.Value;
            if (syratoServicesCa == null) return false;

            using (var syratoChain = new X509Chain())
            {
                syratoChain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                syratoChain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;
                syratoChain.ChainPolicy.ExtraStore.Add(syratoServicesCa);
                if (!syratoChain.Build(new X509Certificate2(certificate))) return false;
                var root = syratoChain.ChainElements.Cast<X509ChainElement>().Last().Certificate;
                return string.Equals(root.Thumbprint, syratoServicesCa.Thumbprint, StringComparison.OrdinalIgnoreCase);
            }
        }

        private static X509Certificate2 LoadSyratoServicesCa()
        {
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(SyratoServicesCaResource))
            {
                if (stream == null) return null;
                var rawData = new byte[stream.Length];
                stream.Read(rawData, 0, rawData.Length);
                return new X509Certificate2(rawData);
            }
        }
    }
}
