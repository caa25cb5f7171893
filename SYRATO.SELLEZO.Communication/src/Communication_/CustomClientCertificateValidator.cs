/*
 * WCF validator that accepts a client certificate only when its thumbprint is one of two fixed
 * values. A null certificate raises ArgumentNullException, and any other certificate raises
 * SecurityTokenValidationException, which rejects the call.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace SYRATO.SELLEZO.Communication_
{
    public class CustomClientCertificateValidator : X509CertificateValidator
    {
        private class OrdinalIgnoreCaseComparer : IEqualityComparer<string>
        {
            public bool Equals(string x, string y) => string.Equals(x, y, StringComparison.OrdinalIgnoreCase);

            public int GetHashCode(string obj) => obj.GetHashCode();
        }

        public override void Validate(X509Certificate2 remoteClientCert)
        {
            string[] acceptedThumbprints =
            {
                // persistMachineStore-CertThumbprint
                "966675ecfffd03748bdc786e0316cb691f232c2f",

                // Old communication certificate thumbprint
                "439c982349fce924ca84dd5a370d6fe7c180f98b"
            };

            if (remoteClientCert == null)
            {
                throw new ArgumentNullException(nameof(remoteClientCert));
            }

            // X509Certificate2.Thumbprint is uppercase hex while the list is lowercase; Contains
            // compares through the comparer's Equals, which ignores case, so they still match.
            if (acceptedThumbprints.Contains(remoteClientCert.Thumbprint, new OrdinalIgnoreCaseComparer()))
            {
                return;
            }

            throw new SecurityTokenValidationException("Zugriff verweigert!");
        }
    }
}
