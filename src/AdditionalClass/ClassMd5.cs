using System.Security.Cryptography;
using System.Text;

namespace Kalkulator1.AdditionalClass
{
    /// <summary>
    /// Control sum of a signed protocol.
    /// </summary>
    public class ClassMd5
    {
        /// <summary>
        /// MD5 of the UTF-8 bytes of input as 32 upper-case hex digits ("X2").
        /// </summary>
        public string CreateMD5Hash(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hash.Length; i++)
                    sb.Append(hash[i].ToString("X2"));
                return sb.ToString();
            }
        }
    }
}
