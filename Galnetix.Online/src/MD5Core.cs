using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Galnetix.Online
{
    /// <summary>
    /// MD5 digests as 32 lower-case hex characters.
    /// </summary>
    public static class MD5Core
    {
        /// <summary>
        /// The MD5 of the text's UTF-8 bytes, in lower-case hex.
        /// </summary>
        public static string GetHashString(string input)
        {
            return ToHex(MD5.HashData(Encoding.UTF8.GetBytes(input)));
        }

        /// <summary>
        /// The MD5 of the whole stream from its start, in lower-case hex. The stream is left at
        /// Position 0, ready to be sent.
        /// </summary>
        public static string GetHashString(Stream input)
        {
            input.Position = 0;
            byte[] hash = MD5.HashData(input);
            input.Position = 0;
            return ToHex(hash);
        }

        static string ToHex(byte[] hash)
        {
            StringBuilder builder = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash)
            {
                builder.Append(b.ToString("x2"));
            }
            return builder.ToString();
        }
    }
}
