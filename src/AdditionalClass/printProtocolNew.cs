using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;
using System.Xml;
using DocumentFormat.OpenXml.Packaging;
using Wp = DocumentFormat.OpenXml.Wordprocessing;

namespace Kalkulator1.AdditionalClass
{
    /// <summary>
    /// Prints a protocol: fills a copy of the Word template with the values of the save and hands it to the printer.
    /// </summary>
    public class printProtocolNew
    {
        /// <summary>
        /// Copies the template docxDefinition to %TEMP%\SOLLATEC\&lt;instName&gt;-&lt;objNumber&gt;-&lt;okrKom&gt;.docx and replaces
        /// every {name} in its body: the save's header values, the saved values, {komisja} (the committee) and {md5}
        /// (the control sum). Unknown names become "". A missing template throws from File.Copy.
        /// </summary>
        public void ProtocolPrint(XmlDocument header, XmlDocument save, XmlDocument candidates, string docxDefinition, string md5, bool flag, string objNumber, string instName, string okrKom, string candDefinition, string gmJnsCode)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (XmlNode n in save.SelectNodes("/save/header/*"))
            {
                values[n.Name] = n.InnerText;
            }

            // A finished or signed protocol keeps its values only in <form>; a draft keeps them per step.
            string valuesPath = "/save/step1/* | /save/step2/* | /save/step3/*";
            if (save.SelectSingleNode("/save/form") != null)
            {
                valuesPath = "/save/form/*";
            }
            foreach (XmlNode n in save.SelectNodes(valuesPath))
            {
                values[n.Name] = n.InnerText;
            }

            List<string> members = new List<string>();
            foreach (XmlNode n in save.SelectNodes("/save/komisja_sklad/*"))
            {
                string name = string.Join(" ", new string[] { attribute(n, "imie"), attribute(n, "imie2"), attribute(n, "nazwisko") }.Where(s => s != ""));
                members.Add(name + " - " + n.Attributes["funkcja"]?.Value);
            }
            values["komisja"] = string.Join("; ", members);
            values["md5"] = md5;

            string folder = Path.GetTempPath() + "SOLLATEC";
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, instName + "-" + objNumber + "-" + okrKom + ".docx");
            File.Copy(docxDefinition, file, true);

            using (WordprocessingDocument doc = WordprocessingDocument.Open(file, true))
            {
                foreach (Wp.Paragraph p in doc.MainDocumentPart.Document.Body.Descendants<Wp.Paragraph>())
                {
                    List<Wp.Text> texts = p.Descendants<Wp.Text>().ToList();
                    string text = string.Concat(texts.Select(t => t.Text));
                    if (text.IndexOf('{') < 0)
                    {
                        continue;
                    }
                    // A placeholder may be split over several runs: the joined text goes into the first one.
                    texts[0].Text = Regex.Replace(text, @"\{(\w+)\}", m => values.ContainsKey(m.Groups[1].Value) ? values[m.Groups[1].Value] : "");
                    texts[0].Space = DocumentFormat.OpenXml.SpaceProcessingModeValues.Preserve;
                    for (int i = 1; i < texts.Count; i++)
                    {
                        texts[i].Text = "";
                    }
                }
            }

            print(file);
        }

        /// <summary>
        /// The URL-decoded value of a committee member's attribute, "" when missing.
        /// </summary>
        private string attribute(XmlNode n, string name)
        {
            XmlAttribute a = n.Attributes[name];
            return a == null ? "" : HttpUtility.UrlDecode(a.Value);
        }

        /// <summary>
        /// Stand-in for the printer: only shows where the filled protocol was written.
        /// </summary>
        private void print(string file)
        {
            MessageBox.Show("Protokół zapisano do pliku: " + file, "Druk");
        }
    }
}
