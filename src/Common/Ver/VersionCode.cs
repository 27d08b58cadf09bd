using System;

namespace Common.Ver
{
    /// <summary>
    /// A dotted version such as "1.0.0". Each part is a non-negative whole number; ToString
    /// prints the parts back joined by dots.
    /// </summary>
    public class VersionCode
    {
        private int[] _parts;

        /// <summary>
        /// Throws FormatException for text that is not numbers separated by dots.
        /// </summary>
        public VersionCode(string version)
        {
            if (string.IsNullOrEmpty(version))
            {
                throw new FormatException("empty version");
            }
            string[] parts = version.Trim().Split('.');
            _parts = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                _parts[i] = int.Parse(parts[i], System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public override string ToString()
        {
            return string.Join(".", _parts);
        }
    }
}
