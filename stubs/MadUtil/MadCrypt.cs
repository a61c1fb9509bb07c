// Stand-in for the crypto library: Rijndael (block size = ivSize bytes) in CBC with PKCS7 through BouncyCastle,
// a random IV sent before the cipher text, Base64 out.
using System;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace MadUtil
{
    public static class MadCrypt
    {
        private static byte[] Crypt(bool encrypt, byte[] input, int offset, string key, byte[] iv)
        {
            byte[] keyBytes = new byte[32];
            byte[] given = Encoding.UTF8.GetBytes(key);
            Array.Copy(given, keyBytes, Math.Min(given.Length, 32));
            PaddedBufferedBlockCipher cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new RijndaelEngine(iv.Length * 8)), new Pkcs7Padding());
            cipher.Init(encrypt, new ParametersWithIV(new KeyParameter(keyBytes), iv));
            return cipher.DoFinal(input, offset, input.Length - offset);
        }

        public static string AESEncrypt256(string text, string key, int ivSize)
        {
            byte[] iv = new byte[ivSize];
            new SecureRandom().NextBytes(iv);
            byte[] cipherText = Crypt(true, Encoding.UTF8.GetBytes(text), 0, key, iv);
            byte[] all = new byte[ivSize + cipherText.Length];
            iv.CopyTo(all, 0);
            cipherText.CopyTo(all, ivSize);
            return Convert.ToBase64String(all);
        }

        // null when the text can't be decrypted with this key.
        public static string AESDecrypt256(string text, string key, int ivSize)
        {
            try
            {
                byte[] all = Convert.FromBase64String(text);
                byte[] iv = new byte[ivSize];
                Array.Copy(all, iv, ivSize);
                return Encoding.UTF8.GetString(Crypt(false, all, ivSize, key, iv));
            }
            catch (Exception e) when (e is CryptoException || e is FormatException || e is ArgumentException) { return null; }
        }

        public static string Base64Decoding(string text)
        {
            try { return Encoding.UTF8.GetString(Convert.FromBase64String(text)); }
            catch (FormatException) { return null; }
        }
    }
}
