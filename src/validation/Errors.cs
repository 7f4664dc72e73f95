using System.Collections.Generic;
using System.Security;

namespace Kalkulator1.validation
{
    /// <summary>
    /// Error codes of one field for the export, per category (hard error, hard warning, soft
    /// error); a repeated code is kept once.
    /// </summary>
    public class Errors
    {
        private List<string> hardErrors = new List<string>();
        private List<string> hardWarnings = new List<string>();
        private List<string> softErrors = new List<string>();

        public void addHardError(string code)
        {
            add(hardErrors, code);
        }

        public void addHardWarning(string code)
        {
            add(hardWarnings, code);
        }

        public void addSoftError(string code)
        {
            add(softErrors, code);
        }

        public string getHardErrorXml()
        {
            return toXml(hardErrors);
        }

        public string getHardWarningXml()
        {
            return toXml(hardWarnings);
        }

        public string getSoftErrorXml()
        {
            return toXml(softErrors);
        }

        private static void add(List<string> codes, string code)
        {
            if (!codes.Contains(code))
                codes.Add(code);
        }

        /// <summary>
        /// One escaped &lt;error&gt;CODE&lt;/error&gt; per code; "" when there is none.
        /// </summary>
        private static string toXml(List<string> codes)
        {
            string xml = "";
            foreach (string code in codes)
                xml += "<error>" + SecurityElement.Escape(code) + "</error>";
            return xml;
        }
    }
}
