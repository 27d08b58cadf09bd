using System;
using System.Security.Cryptography;
using System.Text;

namespace Common.Utils
{
    public static class MD5HashGenerator
    {
        /// <summary>
        /// MD5 of the UTF-8 bytes as 32 lowercase hex digits; the OSS and login signers cut their
        /// sign out of it.
        /// </summary>
        public static string GenerateKeyFromString(string text)
        {
            return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text ?? string.Empty)));
        }
    }
}
