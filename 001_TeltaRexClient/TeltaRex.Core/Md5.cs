using System.Security.Cryptography;
using System.Text;

namespace TeltaRex.Core
{
    public static class Md5
    {
        /// <summary>
        /// MD5 of the UTF-8 bytes of the input, as 32 lowercase hex digits.
        /// </summary>
        public static string CreateMD5(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
                StringBuilder sb = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
