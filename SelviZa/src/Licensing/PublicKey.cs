using System;
using System.Security.Cryptography;

namespace SelviZa.Licensing
{
    /// <summary>
    /// Strong-name helpers computed in managed code.
    /// </summary>
    internal static class PublicKey
    {
        /// <summary>
        /// The public key token: the last 8 bytes of the SHA-1 hash of the key blob, reversed.
        /// </summary>
        public static byte[] CreateTokenFromPublicKey(byte[] publicKey)
        {
            byte[] hash;
            using (SHA1 sha1 = SHA1.Create())
                hash = sha1.ComputeHash(publicKey);

            byte[] token = new byte[8];
            for (int i = 0; i < 8; i++)
                token[i] = hash[hash.Length - 1 - i];
            return token;
        }
    }
}
