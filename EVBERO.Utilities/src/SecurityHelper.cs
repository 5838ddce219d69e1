/*
 * Produces random salts and PBKDF2 (Rfc2898DeriveBytes) password hashes, and checks a password
 * against a stored hash. GenerateSaltedHash pairs a fresh 32-byte salt with a 256-byte key derived
 * over 10,000 iterations, returning both as Base64. VerifyPassword repeats that derivation with
 * the decoded stored salt and compares the Base64 strings.
 */
using System;
using System.Security.Cryptography;

namespace EVBERO.Utilities
{
    public class SecurityHelper
    {
        /// <summary>
        /// Returns the Base64 text of nSalt random bytes, none of which is zero; GenerateSaltedHash
        /// does not use it and relies on the parameterless overload instead.
        /// </summary>
        public static string GenerateSalt(int nSalt)
        {
            var saltBytes = new byte[nSalt];
            using (var provider = new RNGCryptoServiceProvider())
            {
                provider.GetNonZeroBytes(saltBytes);
            }

            return Convert.ToBase64String(saltBytes);
        }

        public static HashSalt GenerateSaltedHash(string password)
        {
            var salt = GenerateSalt();
            var saltedHashBytes = new RSACryptoServiceProvider();
            var algorithm = new Rfc2898DeriveBytes(password, salt.SaltBytes, 10000);
            var key = Convert.ToBase64String(algorithm.GetBytes(256));
            HashSalt hashSalt = new HashSalt() { Hash = key, Salt = salt.Base64 };

            return hashSalt;
        }

        public class HashSalt
        {
            public string Hash { get; set; }
            public string Salt { get; set; }
        }

        public class Salt
        {
            public byte[] SaltBytes { get; set; }
            public string Base64 { get; set; }
        }
        public static Salt GenerateSalt()
        {
            byte[] data = RandomNumberGenerator.GetBytes(32);
            string password = Convert.ToBase64String(data);
            Salt salt = new Salt() { Base64 = password, SaltBytes = data };

            return salt;
        }

        public static bool VerifyPassword(string enteredPassword, string storedHash, string storedSalt)
        {
            // A null or empty stored salt is replaced by a new random 32-byte salt.
            var saltBytes = string.IsNullOrEmpty(storedSalt) ? GenerateSalt().SaltBytes : Convert.FromBase64String(storedSalt);
            var algorithm = new Rfc2898DeriveBytes(enteredPassword, saltBytes, 10000);
            var key = Convert.ToBase64String(algorithm.GetBytes(256));
            return key == storedHash;
        }
    }
}
