/*
 * Computes a file's hash as lowercase hex with no separators. The enum overload maps a
 * ChecksumAlgoEnum value to one of the shared hash instances and returns null for any value it
 * does not map. The HashAlgorithm overload reads the file through a 100,000-byte buffer and
 * formats the result.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using ant.download.BO.enums;

namespace lanlevex.api
{
    public class FileChecksumAlgo
    {
        public static class Algorithms
        {
            /// <summary>
            /// Each algorithm is created once and reused by every GetChecksum call.
            /// </summary>
            public static readonly HashAlgorithm MD5 = new MD5CryptoServiceProvider();
            public static readonly HashAlgorithm SHA1 = new SHA1Managed();
            public static readonly HashAlgorithm SHA256 = new SHA256Managed();
            public static readonly HashAlgorithm SHA384 = new SHA384Managed();
            public static readonly HashAlgorithm SHA512 = new SHA512Managed();
            public static readonly HashAlgorithm RIPEMD160 = new RIPEMD160Managed();
        }

        public static string GetChecksum(string filePath, ChecksumAlgoEnum algo)
        {
            HashAlgorithm hashAlg = null;

            switch (algo)
            {
                case ChecksumAlgoEnum.md5:
                    hashAlg = Algorithms.MD5;
                    break;
                case ChecksumAlgoEnum.ripemd160:
                    hashAlg = Algorithms.RIPEMD160;
                    break;
                case ChecksumAlgoEnum.sha1:
                    hashAlg = Algorithms.SHA1;
                    break;
                case ChecksumAlgoEnum.sha256:
                    hashAlg = Algorithms.SHA256;
                    break;
                case ChecksumAlgoEnum.sha384:
                    hashAlg = Algorithms.SHA384;
                    break;
                case ChecksumAlgoEnum.sha512:
                    hashAlg = Algorithms.SHA512;
                    break;
            }

            // An unmapped enum value gives null instead of an exception.
            if (hashAlg == null)
                return null;

            return GetChecksum(filePath, hashAlg);
        }

        public static string GetChecksum(string filePath, HashAlgorithm algorithm)
        {
            // Errors opening the file, such as a missing path, are not caught here and reach the
            // caller.
            using (var stream = new BufferedStream(File.OpenRead(filePath), 100000))
            {
                var hash = algorithm.ComputeHash(stream);
                // Bytes 0xAB 0x01 format as "AB-01", which becomes "ab01".
                return BitConverter.ToString(hash).Replace("-", String.Empty).ToLower();
            }
        }
    }
}
