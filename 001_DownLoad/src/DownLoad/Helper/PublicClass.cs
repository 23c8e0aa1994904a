using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DownLoad.Helper
{
    public static class PublicClass
    {
        /// <summary>
        /// DES 加密，密钥和向量取自 key 的 MD5 前 8 位，结果为十六进制文本
        /// </summary>
        public static string TextEncrypt(string Text, string sKey)
        {
            using (DESCryptoServiceProvider des = NewDes(sKey))
            using (MemoryStream ms = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    byte[] input = Encoding.UTF8.GetBytes(Text);
                    cs.Write(input, 0, input.Length);
                }
                return BitConverter.ToString(ms.ToArray()).Replace("-", "");
            }
        }

        /// <summary>
        /// TextEncrypt 的解密
        /// </summary>
        public static string TextDecrypt(string Text, string sKey)
        {
            byte[] input = new byte[Text.Length / 2];
            for (int i = 0; i < input.Length; i++)
            {
                input[i] = Convert.ToByte(Text.Substring(i * 2, 2), 16);
            }
            using (DESCryptoServiceProvider des = NewDes(sKey))
            {
                byte[] output = des.CreateDecryptor().TransformFinalBlock(input, 0, input.Length);
                return Encoding.UTF8.GetString(output);
            }
        }

        private static DESCryptoServiceProvider NewDes(string sKey)
        {
            using (MD5 md5 = MD5.Create())
            {
                string hash = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(sKey))).Replace("-", "");
                byte[] key = Encoding.ASCII.GetBytes(hash.Substring(0, 8));
                return new DESCryptoServiceProvider { Key = key, IV = key };
            }
        }
    }
}
