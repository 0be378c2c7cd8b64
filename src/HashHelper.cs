/*
 * Hashes a file's bytes with SHA-256 as an uppercase hex string and compares that against an
 * expected value, ignoring letter case.
 */
namespace TorreNo
{
    using System;
    using System.IO;
    using System.Security.Cryptography;

    public static class HashHelper
    {
        /// <summary>
        /// Throws FileNotFoundException before opening a missing path. The 32-byte digest becomes
        /// 64 characters, each byte formatted as two digits, for example 0x0A as "0A".
        /// </summary>
        public static string ComputeSha256(string filePath)
        {
            if (!File.Exists(filePath))
                throw new FileNotFoundException("Hash hesaplanacak dosya bulunamadı: " + filePath);

            using (var sha256 = SHA256.Create())
            using (var stream = File.OpenRead(filePath))
            {
                var hashBytes = sha256.ComputeHash(stream);
                var sb = new System.Text.StringBuilder(hashBytes.Length * 2);
                foreach (var b in hashBytes)
                {
                    sb.AppendFormat("{0:X2}", b);
                }
                return sb.ToString();
            }
        }

        public static bool VerifySha256(string filePath, string expectedHash)
        {
            var actual = ComputeSha256(filePath);
            // Ignoring case lets lowercase expected hashes match. A missing file still throws from
            // ComputeSha256 rather than returning false.
            return string.Equals(actual, expectedHash, StringComparison.OrdinalIgnoreCase);
        }
    }
}
