/*
 * Encrypts and decrypts strings with Rijndael, using a key and IV set through properties, and
 * carries the ciphertext as Base64 text. Setting Key or IV builds the encryptor and decryptor once
 * both values are present, and Encrypt and Decrypt build them again before each use. When either
 * value is missing, both methods log an error and return their input unchanged.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

namespace Quavarel.Cryptography
{
    public class KoRijndael : IDecryptor, IEncryptor
    {
        protected byte[] key;
        protected byte[] iv;
        /// <summary>
        /// One shared algorithm instance creates both transforms, so its default mode and padding
        /// decide the ciphertext format.
        /// </summary>
        protected RijndaelManaged rijndael;
        protected ICryptoTransform encryptor;
        protected ICryptoTransform decryptor;

        public KoRijndael()
        {
            rijndael = new RijndaelManaged();
        }

        /// <summary>
        /// Gets or sets the secret key used to secure the data.
        /// </summary>
        public byte[] Key {
            get { 
                return key;
            }
            set {
                // Accepted sizes are 128 192 256 bits
                if (value == null || value.Length == 16 || value.Length == 24 || value.Length == 32) {
                    key = value;
                    RebuildCryptoTransforms();
                } else {
                    Debug.LogErrorFormat("[KoRijndael] The provided key ({0} bytes) must be 16, 24 or 32 bytes", value.Length);
                }
            }
        }

        /// <summary>
        /// Gets or sets the initialization vector (IV) for the symmetric algorithm.
        /// </summary>
        public byte[] IV {
            get { 
                return iv;
            }
            set {
                // A rejected value is only logged, and the previous IV stays.
                if (value == null || value.Length == 16 || value.Length == 24 || value.Length == 32) {
                    iv = value;
                    RebuildCryptoTransforms();
                } else {
                    Debug.LogErrorFormat("[KoRijndael] The provided IV ({0} bytes) must be 16 bytes", value.Length);
                }
            }
        }

        /// <summary>
        /// Returns Base64 of the encrypted UTF-8 bytes; with the default 16-byte block and padding,
        /// a 5-character ASCII string becomes 16 bytes, which is 24 Base64 characters.
        /// </summary>
        public string Encrypt(string data) {
            string encrypted = data;

            // Just in case we've accidentally disposed of the crypto transforms, rebuild them.
            RebuildCryptoTransforms();

            if (encryptor != null) {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    {
                        // Disposing the writer closes the CryptoStream, which writes the final
                        // padded block, so the bytes are complete only after these blocks end and
                        // ToArray must come after them.
                        using (StreamWriter swEncrypt = new StreamWriter(cryptoStream))
                        {
                            //Write all data to the stream.
                            swEncrypt.Write(data);
                        }
                    }
                    byte[] encryptedBytes = memoryStream.ToArray();
                    encrypted = Convert.ToBase64String(encryptedBytes);
                }
            } else {
                Debug.LogError("[KoRijndael] Could not construct Cryptography Transform. Ensure the Key and IV have been provided");
            }
            return encrypted;
        }

        /// <summary>
        /// Expects Base64 made by Encrypt with the same key and IV; input that is not Base64 makes
        /// FromBase64String throw, and a different key usually fails on padding when the stream
        /// ends.
        /// </summary>
        public string Decrypt(string data) {
            string decrypted = data;

            // Just in case we've accidentally disposed of the crypto transforms, rebuild them.
            RebuildCryptoTransforms();

            if (decryptor != null) {
                byte[] encryptedBytes = Convert.FromBase64String(data);
                using (MemoryStream memoryStream = new MemoryStream(encryptedBytes))
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader srDecrypt = new StreamReader(cryptoStream))
                        {
                            decrypted = srDecrypt.ReadToEnd();
                        }
                    }
                }
            } else {
                Debug.LogError("[KoRijndael] Could not construct Cryptography Transform. Ensure the Key and IV have been provided");
            }
            return decrypted;
        }

        protected void RebuildCryptoTransforms() {
            if (key != null && iv != null) {
                // Both transforms are built together so they always use the same key and IV.
                encryptor = rijndael.CreateEncryptor(key, iv);
                decryptor = rijndael.CreateDecryptor(key, iv);
            }
        }

    }
}
