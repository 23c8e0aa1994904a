using System;
using System.Security.Cryptography;
using System.Text;

namespace easy.vpn.BO
{
    /// <summary>
    /// Encrypts the stored password of UserConfig with TripleDES (text as base64). The first commit does not hold this
    /// class or its key: written from its callers, the key and IV are taken from a hash of the user and machine names.
    /// </summary>
    public class TripleDESStringEncryptor
    {
        private readonly byte[] _key = new byte[24];
        private readonly byte[] _iv = new byte[8];

        public TripleDESStringEncryptor()
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.UserName + "|" + Environment.MachineName));
                Array.Copy(hash, 0, _key, 0, 24);
                Array.Copy(hash, 24, _iv, 0, 8);
            }
        }

        public string EncryptString(string text)
        {
            return Convert.ToBase64String(Run(Encoding.UTF8.GetBytes(text), true));
        }

        public string DecryptString(string text)
        {
            return Encoding.UTF8.GetString(Run(Convert.FromBase64String(text), false));
        }

        private byte[] Run(byte[] data, bool encrypt)
        {
            using (TripleDES des = TripleDES.Create())
            using (ICryptoTransform t = encrypt ? des.CreateEncryptor(_key, _iv) : des.CreateDecryptor(_key, _iv))
            {
                return t.TransformFinalBlock(data, 0, data.Length);
            }
        }
    }
}
