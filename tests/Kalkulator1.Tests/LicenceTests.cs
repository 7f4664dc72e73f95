/*
 * Certificate must report no active licence in four cases: a file with certificate markers around
 * text that is not a certificate, a plain text file, a path that does not exist, and no file at
 * all. Plain text also gives an empty subject.
 */
using System.IO;
using Kalkulator1;
using Xunit;

namespace Kalkulator1.Tests
{
    public class LicenceTests
    {
        [Fact]
        public void FileThatIsNoCertificateIsNotActive()
        {
            string fileName = Path.GetTempFileName();
            try
            {
                File.WriteAllText(fileName, "-----BEGIN CERTIFICATE-----\nnot a certificate\n-----END CERTIFICATE-----\n");
                Assert.False(new Certificate(fileName).isActiveLicense());
                File.WriteAllText(fileName, "plain text");
                Certificate certificate = new Certificate(fileName);
                Assert.False(certificate.isActiveLicense());
                Assert.Equal("", certificate.getSubject());
            }
            finally
            {
                File.Delete(fileName);
            }
        }

        [Fact]
        public void MissingFileIsNotActive()
        {
            // A random name in the temp folder that is never written, so the file is absent.
            string fileName = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".pem");
            Assert.False(new Certificate(fileName).isActiveLicense());
            Assert.False(new Certificate().isActiveLicense());
        }
    }
}
