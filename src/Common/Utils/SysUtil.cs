using System;

namespace Common.Utils
{
    public static class SysUtil
    {
        /// <summary>
        /// Escapes every character outside the RFC 3986 unreserved set, so the result can sit
        /// inside a query string, even as a whole URL.
        /// </summary>
        public static string UrlEncode(string text)
        {
            return string.IsNullOrEmpty(text) ? string.Empty : Uri.EscapeDataString(text);
        }

        /// <summary>
        /// A new GUID as 32 hex digits without dashes.
        /// </summary>
        public static string CreateGUID()
        {
            return Guid.NewGuid().ToString("N");
        }
    }
}
