/*
 * Prints the protocol through the Drukuj menu item and reads back the Word document whose path
 * ends the last message, using the Open XML SDK, to check what was written into the template.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DocumentFormat.OpenXml.Packaging;
using Xunit;

namespace Kalkulator1.Tests
{
    public class PrintTests
    {
        private const string Shown = "Protokół zapisano do pliku: ";

        /// <summary>Clicks "Drukuj" and returns the text of the document whose path the printer stand-in showed.</summary>
        private static string print(ProtocolForm form)
        {
            ((ToolStripMenuItem)Ui.Get(form, "drukToolStripMenuItem")).PerformClick();
            string shown = Ui.Messages.Last();
            Assert.StartsWith(Shown, shown);
            // The path follows the fixed prefix; the file is opened read-only and only the body's
            // text is returned.
            using (WordprocessingDocument doc = WordprocessingDocument.Open(shown.Substring(Shown.Length), false))
            {
                return doc.MainDocumentPart.Document.Body.InnerText;
            }
        }

        [Fact]
        public void DraftPrintPutsHeaderAndValuesInPlaceOfEveryPlaceholder()
        {
            Ui.Open(form =>
            {
                Panel step1 = Ui.Find<Panel>(form, "Form1panel");
                step1.Controls["field_1_1"].Text = "100";
                step1.Controls["field_1_2"].Text = "80";
                step1.Controls["Kandydtat2_2"].Text = "15";
                string text = print(form);
                Assert.Contains("Kod gminy: 120101", text);
                Assert.Contains("Siedziba: " + Ui.Find<Control>(form, "siedziba").Text, text);
                Assert.Contains("Pkt 1: 100", text);
                Assert.Contains("Pkt 2: 80", text);
                Assert.Contains("Lista nr 2, kandydat nr 2: 15", text);
                // No opening brace is left in the text, so every placeholder in braces was
                // replaced.
                Assert.DoesNotContain("{", text);
            });
        }

        [Fact]
        public void SignedPrintCarriesTheControlSum()
        {
            Ui.Open(form =>
            {
                Ui.ToCommittee(form);
                // Signing from the committee step sets currentStep to 0 and stores the control sum
                // in codeBarCode.
                Ui.Call(form, "signCurrentProtocol");
                Assert.True(0 == (int)Ui.Get(form, "currentStep"), string.Join(" | ", Ui.Messages));
                string sum = (string)Ui.Get(form, "codeBarCode");
                // The sum is 32 uppercase hexadecimal characters and appears in the printout after
                // "Suma kontrolna: ".
                Assert.Matches("^[0-9A-F]{32}$", sum);
                Assert.Contains("Suma kontrolna: " + sum, print(form));
            });
        }

        [Fact]
        public void MissingTemplateGivesTheHandlersMessage()
        {
            Ui.Open(form =>
            {
                // Pointing the private docxDefinition at a file that does not exist makes printing
                // fail inside the click handler, whose error message names
                // drukToolStripMenuItem_Click.
                typeof(ProtocolForm).GetField("docxDefinition", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, "missing.docx");
                ((ToolStripMenuItem)Ui.Get(form, "drukToolStripMenuItem")).PerformClick();
                Assert.StartsWith("Komunikat błedu: funkcja drukToolStripMenuItem_Click", Ui.Messages.Last());
            });
        }
    }
}
