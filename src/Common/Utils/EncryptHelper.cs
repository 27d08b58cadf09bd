using System;
using System.Security.Cryptography;

namespace Common.Utils
{
    /// <summary>
    /// DES in CBC mode with the key also used as the IV and PKCS7 padding: the format of the
    /// encrypted config tables and of the RPC channel when it has a key. The key is 8 bytes.
    /// </summary>
    public static class EncryptHelper
    {
        public static byte[] EncryptDES(byte[] data, byte[] key)
        {
            using (DES des = Create(key))
            {
                return des.EncryptCbc(data, key, PaddingMode.PKCS7);
            }
        }

        public static byte[] DecryptDES(byte[] data, byte[] key)
        {
            return DecryptDES(data, 0, data.Length, key);
        }

        /// <summary>
        /// Throws CryptographicException when the bytes are not a whole, well padded cipher text
        /// for this key.
        /// </summary>
        public static byte[] DecryptDES(byte[] buf, int offset, int length, byte[] key)
        {
            using (DES des = Create(key))
            {
                return des.DecryptCbc(new ReadOnlySpan<byte>(buf, offset, length), key, PaddingMode.PKCS7);
            }
        }

        private static DES Create(byte[] key)
        {
            DES des = DES.Create();
            des.Key = key;
            return des;
        }
    }
}
