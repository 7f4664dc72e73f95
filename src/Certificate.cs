using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Kalkulator1
{
    /// <summary>
    /// A licence: an X.509 certificate file (PEM or DER) issued to an operator. It is active only
    /// when it loaded and today lies within its validity dates.
    /// </summary>
    public class Certificate
    {
        private const string pemBegin = "-----BEGIN CERTIFICATE-----";
        private const string pemEnd = "-----END CERTIFICATE-----";
        private X509Certificate2 certificate;

        /// <summary>
        /// An empty, inactive licence; touches no file.
        /// </summary>
        public Certificate()
        {
        }

        /// <summary>
        /// Loads the certificate of a licence file. An unreadable file leaves it inactive; it
        /// never throws.
        /// </summary>
        public Certificate(string fileName)
        {
            try
            {
                byte[] data = File.ReadAllBytes(fileName);
                string text = Encoding.ASCII.GetString(data);
                int begin = text.IndexOf(pemBegin, StringComparison.Ordinal);
                if (begin >= 0)
                {
                    begin += pemBegin.Length;
                    int end = text.IndexOf(pemEnd, begin, StringComparison.Ordinal);
                    data = Convert.FromBase64String(text.Substring(begin, end - begin));
                }
                certificate = new X509Certificate2(data);
            }
            catch (Exception)
            {
                certificate = null;
            }
        }

        /// <summary>
        /// True only for a loaded certificate with NotBefore &lt;= now &lt;= NotAfter.
        /// </summary>
        public bool isActiveLicense()
        {
            DateTime now = DateTime.Now;
            return certificate != null && certificate.NotBefore <= now && now <= certificate.NotAfter;
        }

        /// <summary>
        /// Subject of the certificate, e.g. "CN=user, OU=election-jns-P-1"; "" when not loaded.
        /// </summary>
        public string getSubject()
        {
            return certificate == null ? "" : certificate.Subject;
        }
    }
}
