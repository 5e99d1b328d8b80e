/*
 * Both public methods call DeriveKeys first, so one key string gives the same key pair on both
 * sides. Decryption checks the length, then the MAC, and only then runs AES, so input that fails
 * either check is never decrypted. Encryption draws a new IV on each call, so its output differs
 * every time.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace DalraVo.Security
{
    /// <summary>
    /// AES-256-CBC text encryption for the remote config and the server protocols. The key string
    /// is hashed (SHA-512) into an AES key and a MAC key; the output is base64 of
    /// IV | ciphertext | HMAC-SHA256(IV | ciphertext), so a wrong key or damaged text always throws.
    /// </summary>
    public static class DalraVoSecurity
    {
        /// <summary>
        /// 16 is the AES block and IV length; 32 is the HMAC-SHA256 output length.
        /// </summary>
        private const int IV_SIZE = 16;
        private const int MAC_SIZE = 32;

        public static string EncryptStringAES(string text, string key)
        {
            // A null or empty key is rejected later, in DeriveKeys. Empty text is allowed and pads
            // to one block, giving 16 + 16 + 32 = 64 bytes before base64.
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }

            byte[] aesKey, macKey;
            DeriveKeys(key, out aesKey, out macKey);
            using (Aes aes = Aes.Create())
            {
                aes.Key = aesKey;
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(text);
                byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
                // Example: 20 bytes of UTF-8 pad to 32 bytes of ciphertext, so the output is 16 +
                // 32 + 32 = 80 bytes.
                byte[] output = new byte[IV_SIZE + cipher.Length + MAC_SIZE];
                Buffer.BlockCopy(aes.IV, 0, output, 0, IV_SIZE);
                Buffer.BlockCopy(cipher, 0, output, IV_SIZE, cipher.Length);
                byte[] mac = new HMACSHA256(macKey).ComputeHash(output, 0, IV_SIZE + cipher.Length);
                Buffer.BlockCopy(mac, 0, output, IV_SIZE + cipher.Length, MAC_SIZE);
                return Convert.ToBase64String(output);
            }
        }

        public static string DecryptStringAES(string text, string key)
        {
            byte[] input = Convert.FromBase64String(text);
            int cipherLength = input.Length - IV_SIZE - MAC_SIZE;
            // The ciphertext part must be a positive multiple of 16; an 80-byte input leaves 80 -
            // 16 - 32 = 32, which passes.
            if (cipherLength <= 0 || cipherLength % 16 != 0)
            {
                throw new CryptographicException("Encrypted text has a wrong length");
            }

            byte[] aesKey, macKey;
            DeriveKeys(key, out aesKey, out macKey);
            byte[] mac = new HMACSHA256(macKey).ComputeHash(input, 0, IV_SIZE + cipherLength);
            int difference = 0;
            // XOR differences are ORed over all 32 bytes with no early exit, so difference stays
            // zero only when every byte matches.
            for (int i = 0; i < MAC_SIZE; i++)
            {
                difference |= mac[i] ^ input[IV_SIZE + cipherLength + i];
            }

            if (difference != 0)
            {
                throw new CryptographicException("Encrypted text does not match the key");
            }

            using (Aes aes = Aes.Create())
            {
                byte[] iv = new byte[IV_SIZE];
                Buffer.BlockCopy(input, 0, iv, 0, IV_SIZE);
                byte[] plain = aes.CreateDecryptor(aesKey, iv).TransformFinalBlock(input, IV_SIZE, cipherLength);
                return Encoding.UTF8.GetString(plain);
            }
        }

        private static void DeriveKeys(string key, out byte[] aesKey, out byte[] macKey)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("Security key is empty", "key");
            }

            // The 64-byte SHA-512 hash is split: bytes 0-31 become the AES-256 key and bytes 32-63
            // the HMAC key.
            byte[] hash = SHA512.Create().ComputeHash(Encoding.UTF8.GetBytes(key));
            aesKey = new byte[32];
            macKey = new byte[32];
            Buffer.BlockCopy(hash, 0, aesKey, 0, 32);
            Buffer.BlockCopy(hash, 32, macKey, 0, 32);
        }
    }
}
