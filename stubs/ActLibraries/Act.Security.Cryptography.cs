// Stand-in for the maker's Act.Security.Cryptography library: AES encryption of strings, given as
// hex text, with the library's own key.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Act.Security.Cryptography
{
    public class Security
    {
        private static readonly byte[] Key, IV;

        static Security()
        {
            using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes("Act.Security.Cryptography", Encoding.ASCII.GetBytes("ActSalt!"), 1000))
            {
                Key = derive.GetBytes(32);
                IV = derive.GetBytes(16);
            }
        }

        public byte[] Encrypt(string string2Encrypt, bool useTextConverter)
        {
            using (Aes aes = Aes.Create())
            using (ICryptoTransform encryptor = aes.CreateEncryptor(Key, IV))
            {
                byte[] plain = Encoding.UTF8.GetBytes(string2Encrypt ?? string.Empty);
                return encryptor.TransformFinalBlock(plain, 0, plain.Length);
            }
        }

        public string EncryptToString(string string2Encrypt)
        {
            return BitConverter.ToString(Encrypt(string2Encrypt, false)).Replace("-", string.Empty);
        }

        public string Decrypt(byte[] byteArray2Decrypt, bool useTextConverter)
        {
            using (Aes aes = Aes.Create())
            using (ICryptoTransform decryptor = aes.CreateDecryptor(Key, IV))
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(byteArray2Decrypt, 0, byteArray2Decrypt.Length));
        }

        /// <summary>Decrypts hex text made by EncryptToString.</summary>
        public string Decrypt(string hexString2Decrypt)
        {
            byte[] bytes = new byte[hexString2Decrypt.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = Convert.ToByte(hexString2Decrypt.Substring(i * 2, 2), 16);
            return Decrypt(bytes, false);
        }
    }

    public static class DebugHelper
    {
        /// <summary>Starts a session: hands out the security object that encrypts and decrypts.</summary>
        public static void InitDebugSession(out Security security)
        {
            security = new Security();
        }
    }
}
