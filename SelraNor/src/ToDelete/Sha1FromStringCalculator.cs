using System.Security.Cryptography;
using System.Text;

namespace SelraNor.ToDelete
{
    internal class Sha1FromStringCalculator
    {
        /// <returns>The SHA-1 of the text's UTF-8 bytes, as 40 lowercase hex digits.</returns>
        public string GetSha1FromString(string text)
        {
            // A null text throws from GetBytes before any hash is made.
            using (var sha1 = SHA1.Create())
            {
                var stringBuilder = new StringBuilder();
                // SHA-1 gives 20 bytes, and at two digits each that makes 40.
                foreach (var b in sha1.ComputeHash(Encoding.UTF8.GetBytes(text)))
                {
                    // x2 keeps leading zeros, so the byte 0x0A gives "0a" and every result has the
                    // same length.
                    stringBuilder.Append(b.ToString("x2"));
                }

                return stringBuilder.ToString();
            }
        }
    }
}
