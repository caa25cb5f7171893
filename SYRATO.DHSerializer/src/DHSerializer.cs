/*
 * Runs an encrypted exchange between a client and a service method using elliptic-curve
 * Diffie–Hellman. On the client, ExecuteServiceMethod creates a key pair and hands its public key
 * to the service call. From the returned server public key it derives the same SHA-256 key that
 * CreateDHSerializerResponse derived from the client's key, then uses it to decrypt the payload
 * and binary-deserialize the result. Both sides must use the same derivation settings and curve,
 * or the keys differ and decryption fails. Selected library exceptions are rethrown as
 * DHSerializerException.
 */
using SYRATO.DHSerializer.Contracts.SharedContracts;
using System;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.ServiceModel;

namespace SYRATO.DHSerializer_
{
    /// <summary>
    /// Klasse stellt statische Methoden zum Ausführen einer Service-Methode mit verschlüsselten Ausgabe- und Rückgabe-Parametern zur Verfügung.
    /// </summary>
    public static class DHSerializer
    {
        /// <summary>
        /// Führt eine Service-Methode und entschlüsselt im Fall eines Rückgabe des Typen DHSerializerResponse(serialisiert serverPublicKey und verschlüsseltem payload) das Rückgabe-Objekt der Service-Methode.
        /// </summary>
        /// <typeparam name="T">Rückgabetyp des verschlüsselten Rückgabeparameters der Service-Methode</typeparam>
        /// <param name="func">Service-Methodenaufruf mit serialisiertem clientPublicKey als Übergabeparameter</param>
        /// <returns>Das entschlüsselte Rückgabe-Objekt der Service-Methode</returns>
        /// <exception cref="ArgumentNullException" />
        /// <exception cref="DHSerializerException" />
        public static T ExecuteServiceMethod<T>(Func<byte[], DHSerializerResponse<T>> func)
        {
            if (func == null)
                throw new ArgumentNullException(nameof(func));
            // The lambda always throws, so every catch below ends by raising a
            // DHSerializerException built from the caught exception and its message.
            Action<Exception> throwDHSerializerException = ex => { throw new DHSerializerException("Fehler beim Ausführen oder Entschlüsseln der Service-Methode: {0}", ex, ex.Message); };
            using (var ecDiffieHellmanCng = new ECDiffieHellmanCng())
            {
                try
                {
                    // Hash derivation with SHA-256 turns the shared secret into a 32-byte AES key;
                    // these two settings must match CreateDHSerializerResponse exactly.
                    ecDiffieHellmanCng.KeyDerivationFunction = ECDiffieHellmanKeyDerivationFunction.Hash;
                    ecDiffieHellmanCng.HashAlgorithm = CngAlgorithm.Sha256;
                    // The public key goes out as a byte blob in the form that CngKey.Import on the
                    // other side reads as EccPublicBlob.
                    var response = func(ecDiffieHellmanCng.PublicKey.ToByteArray());
                    // Both key pairs are created with the default ECDiffieHellmanCng settings, so
                    // they share a curve. A null ServerPublicKey raises ArgumentNullException,
                    // which the ArgumentException catch wraps.
                    var privateKey = ecDiffieHellmanCng.DeriveKeyMaterial(CngKey.Import(response.ServerPublicKey, CngKeyBlobFormat.EccPublicBlob));
                    var serialized = Cryptography.Decrypt(response.Payload, privateKey);
                    return BinarySerialization.DeSerialize<T>(serialized);
                }
                catch (FaultException ex)
                {
                    throwDHSerializerException(ex);
                }
                catch (CryptographicException ex)
                {
                    throwDHSerializerException(ex);
                }
                catch (SerializationException ex)
                {
                    throwDHSerializerException(ex);
                }
                catch (InvalidOperationException ex)
                {
                    throwDHSerializerException(ex);
                }
                catch (ArgumentException ex)
                {
                    throwDHSerializerException(ex);
                }
                // Never reached because every catch throws; the return is needed because the
                // language cannot see that the lambda always throws.
                return default(T);
            }
        }
        /// <summary>
        /// Erzeugt ein verschlüsseltes DHSerializerResponse-Objekt.
        /// </summary>
        /// <typeparam name="T">Typ des Rückgabe-Objektes einer Service-Methode mit verschlüsselten Ausgabeparametern</typeparam>
        /// <param name="clientPublicKey">Serialisiertes Objekt des öffentlichen Schlüssels der komplementären ECDH-Asymmetrie</param>
        /// <param name="payload">Zu verschlüssendes Objekt des Rückgabe-Typen einer Service-Methode</param>
        /// <exception cref="ArgumentNullException" />
        /// <exception cref="DHSerializerException" />
        public static DHSerializerResponse<T> CreateDHSerializerResponse<T>(byte[] clientPublicKey, T payload)
        {
            if (clientPublicKey == null)
                throw new ArgumentNullException(nameof(clientPublicKey));
            // Both inputs are checked before any key is created; for a value-type T the payload
            // check never fires.
            if (payload == null)
                throw new ArgumentNullException(nameof(payload));
            Action<Exception> throwDHSerializerException = ex => { throw new DHSerializerException("Fehler beim Erzeugen der DHSerializerResponse: {0}", ex, ex.Message); };
            try
            {
                // The response is filled in two steps: first ServerPublicKey, then Payload
                // encrypted with the key derived from the client's public key.
                var response = new DHSerializerResponse<T>();
                using (var ecDiffieHellmanCng = new ECDiffieHellmanCng())
                {
                    ecDiffieHellmanCng.KeyDerivationFunction = ECDiffieHellmanKeyDerivationFunction.Hash;
                    ecDiffieHellmanCng.HashAlgorithm = CngAlgorithm.Sha256;
                    // The client needs this public key to derive the same key; the private half
                    // stays in this instance and is disposed with it.
                    response.ServerPublicKey = ecDiffieHellmanCng.PublicKey.ToByteArray();
                    var privateKey = ecDiffieHellmanCng.DeriveKeyMaterial(CngKey.Import(clientPublicKey, CngKeyBlobFormat.EccPublicBlob));
                    // The payload is binary-serialized, then AES-encrypted; ExecuteServiceMethod
                    // undoes these steps in reverse order.
                    response.Payload = Cryptography.Encrypt(BinarySerialization.Serialize(payload), privateKey);
                }
                return response;
            }
            //System exceptions
            catch (CryptographicException ex)
            {
                throwDHSerializerException(ex);
            }
            catch (SerializationException ex)
            {
                throwDHSerializerException(ex);
            }
            catch (InvalidOperationException ex)
            {
                throwDHSerializerException(ex);
            }
            catch (ArgumentException ex)
            {
                throwDHSerializerException(ex);
            }
            // Never reached since every catch throws; the empty response only satisfies the return
            // requirement.
            return new DHSerializerResponse<T>();
        }
    }
}
