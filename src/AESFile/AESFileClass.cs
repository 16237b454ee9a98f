using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace AESFile
{
    /// <summary>
    /// Encrypts the settings file into a .cfg file with AES and the program's own key, and back.
    /// A .cfg file is "MTC1", a 16-byte IV, the AES-CBC ciphertext, then an HMAC-SHA256 over the IV
    /// and ciphertext, so that a file this class didn't write is refused.
    /// </summary>
    public class AESFileClass
    {
        private static readonly byte[] Magic = Encoding.ASCII.GetBytes("MTC1");
        private static readonly byte[] Key = Derive("MassTool settings file key");
        private static readonly byte[] MacKey = Derive("MassTool settings file MAC key");

        /// <summary>False, writing nothing, when the plain file is missing.</summary>
        public static bool EncryptFile(string plainPath, string cfgPath)
        {
            if (!File.Exists(plainPath))
                return false;
            byte[] plain = File.ReadAllBytes(plainPath);
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                aes.GenerateIV();
                byte[] cipher;
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                    cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                byte[] body = aes.IV.Concat(cipher).ToArray();
                File.WriteAllBytes(cfgPath, Magic.Concat(body).Concat(Mac(body)).ToArray());
            }
            return true;
        }

        /// <summary>
        /// False, writing nothing, when the .cfg file is missing or isn't a file that EncryptFile
        /// wrote.
        /// </summary>
        public static bool DecryptFile(string cfgPath, string plainPath)
        {
            if (!File.Exists(cfgPath))
                return false;
            byte[] file = File.ReadAllBytes(cfgPath);
            if (file.Length < Magic.Length + 16 + 16 + 32 || !file.Take(Magic.Length).SequenceEqual(Magic))
                return false;
            byte[] body = file.Skip(Magic.Length).Take(file.Length - Magic.Length - 32).ToArray();
            if (!Mac(body).SequenceEqual(file.Skip(file.Length - 32)))
                return false;
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                aes.IV = body.Take(16).ToArray();
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                    File.WriteAllBytes(plainPath, decryptor.TransformFinalBlock(body, 16, body.Length - 16));
            }
            return true;
        }

        private static byte[] Derive(string text)
        {
            using (SHA256 sha = SHA256.Create())
                return sha.ComputeHash(Encoding.ASCII.GetBytes(text));
        }

        private static byte[] Mac(byte[] body)
        {
            using (HMACSHA256 hmac = new HMACSHA256(MacKey))
                return hmac.ComputeHash(body);
        }
    }
}
