using System.Security.Cryptography;
using System.Text;

namespace Exchange.Helper
{
    public static class Utilities
    {
        /// <summary>
        /// The MD5 hash of the text's UTF-8 bytes as 32 lower-case hex digits.
        /// </summary>
        public static string GetMD5Hash(string text)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                var hex = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                {
                    hex.Append(b.ToString("x2"));
                }
                return hex.ToString();
            }
        }
    }
}
