/*
 * Computes lowercase hex SHA-256 digests of strings and compares them with stored digests to
 * detect changed data.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace CaltaLix.Services
{
    public class HashCacheService
    {
        public static string ComputeHash(string input)
        {
            // Null or empty input returns an empty string, not a digest.
            if (string.IsNullOrEmpty(input)) return string.Empty;

            using (SHA256 sha256 = SHA256.Create())
            {
                byte[] bytes = Encoding.UTF8.GetBytes(input);
                byte[] hash = sha256.ComputeHash(bytes);
                return BitConverter.ToString(hash).Replace("-", "").ToLower();
            }
        }

        /// <summary>
        /// The values are joined with a pipe first, so ("a", "b") hashes "a|b".
        /// </summary>
        public static string ComputeHash(params string[] values) => ComputeHash(string.Join("|", values));

        public static bool HasChanged(string currentData, string savedHash)
        {
            // A missing saved hash always counts as changed.
            if (string.IsNullOrEmpty(savedHash)) return true;
            string currentHash = ComputeHash(currentData);
            return currentHash != savedHash;
        }
    }
}
