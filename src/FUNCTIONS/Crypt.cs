/*
 * Static string helpers for hashing and AES encryption. Each public product pair binds one fixed
 * passphrase to the shared private path. Encryption prepends a fresh random IV, and decryption
 * splits the first 16 bytes off as that IV, so only _enCrypt output with the same passphrase
 * round-trips. On failure, encryption returns an empty string and decryption returns null, after
 * logging.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace DorsaVio.Functions
{
    // AES (CBC, PKCS7) über UTF-8; Schlüssel = SHA256 der Produkt-Passphrase; Ausgabe Base64 aus IV + Chiffrat
    public static class Crypt
    {
        private const string __zenlaTecPassPhrase = "ZenlaTec~DorsaVio~Data";
        private const string __jalsaVelMailPassPhrase = "JalsaVelMAIL~DorsaVio~Data";

        public static string _enCryptZenlaTecData(string text) { return _enCrypt(text, __zenlaTecPassPhrase); }
        public static string _deCryptZenlaTecData(string text) { return _deCrypt(text, __zenlaTecPassPhrase); }
        public static string _enCryptJalsaVelMailData(string text) { return _enCrypt(text, __jalsaVelMailPassPhrase); }
        public static string _deCryptJalsaVelMAILData(string text) { return _deCrypt(text, __jalsaVelMailPassPhrase); }

        public static string _MD5_encrypt(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                // Returns the lowercase hex of the MD5 of the UTF-8 bytes, always 32 characters;
                // null is hashed like empty text.
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? "")).Select(b => b.ToString("x2")));
            }
        }

        // Gleicher Text und Schlüssel ergeben stets dasselbe Ergebnis (Hex, für Dateinamen geeignet)
        public static string _enCryptString(string text, string key)
        {
            string result = "";
            try
            {
                // The key is used as a passphrase through _transform, with a constant IV and no IV
                // prefix, so this output cannot be passed to _deCrypt. Example: 5 bytes of text
                // pad to one 16-byte block, giving 32 hex characters. A null text or key throws
                // inside the try and yields an empty string.
                result = string.Concat(_transform(Encoding.UTF8.GetBytes(text), key, new byte[16], true).Select(b => b.ToString("x2")));
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("Crypt", "_enCryptString", ex);
            }
            return result;
        }

        private static string _enCrypt(string text, string passPhrase)
        {
            string result = "";
            try
            {
                // Null text yields an empty string without logging, whereas a failed _deCrypt
                // yields null.
                if (text != null)
                {
                    byte[] iv = new byte[16];
                    using (RandomNumberGenerator random = RandomNumberGenerator.Create())
                    {
                        random.GetBytes(iv);
                    }
                    // Example: 'abc' (3 bytes) pads to one 16-byte block, so IV plus ciphertext is
                    // 32 bytes and the Base64 text is 44 characters.
                    result = Convert.ToBase64String(iv.Concat(_transform(Encoding.UTF8.GetBytes(text), passPhrase, iv, true)).ToArray());
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("Crypt", "_enCrypt", ex);
            }
            return result;
        }

        private static string _deCrypt(string text, string passPhrase)
        {
            string result = null;
            try
            {
                // Blank input returns null without logging.
                if (!string.IsNullOrWhiteSpace(text))
                {
                    // Input shorter than 16 bytes makes the IV assignment throw. A wrong
                    // passphrase or altered data usually fails the padding check. In both cases
                    // the error is logged and the result is null.
                    byte[] data = Convert.FromBase64String(text.Trim());
                    result = Encoding.UTF8.GetString(_transform(data.Skip(16).ToArray(), passPhrase, data.Take(16).ToArray(), false));
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("Crypt", "_deCrypt", ex);
            }
            return result;
        }

        private static byte[] _transform(byte[] data, string passPhrase, byte[] iv, bool enCrypt)
        {
            using (SHA256 sha256 = SHA256.Create())
            using (Aes aes = Aes.Create())
            {
                // The key is derived again on every call, and the 32-byte SHA-256 result selects
                // AES-256.
                aes.Key = sha256.ComputeHash(Encoding.UTF8.GetBytes(passPhrase));
                aes.IV = iv;
                using (ICryptoTransform transform = enCrypt ? aes.CreateEncryptor() : aes.CreateDecryptor())
                {
                    return transform.TransformFinalBlock(data, 0, data.Length);
                }
            }
        }
    }
}
