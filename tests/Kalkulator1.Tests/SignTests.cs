/*
 * Tests the sign page of the sample protocol and what signing leaves behind. Each test first walks
 * the form through steps 1 and 2 and the committee page with the Ui helpers, then calls the form's
 * signing method by reflection, without clicking a licence row. Ui.Open runs every test on a
 * freshly deleted work folder and answers message boxes, collecting their texts in Ui.Messages.
 * Results are read back from the form's fields, from the XML save on disk and, for printing, from
 * the generated docx. The order inside a test matters: the menu commands that refuse to overwrite
 * or export only do so once the protocol is signed.
 */
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using DocumentFormat.OpenXml.Packaging;
using Xunit;

namespace Kalkulator1.Tests
{
    /// <summary>
    /// The sign page and the signing that runs once a licence has been accepted. No licence is
    /// made here: the signing is called behind the check, and the only licence-named file is plain text.
    /// </summary>
    public class SignTests
    {
        /// <summary>Walks the sample to the sign page: happy values in steps 1 and 2, every member present.</summary>
        private static void toSignPage(ProtocolForm form)
        {
            // Ui.ToCommittee types Ui.Happy into both steps and presses Next three times, so the
            // committee page is showing here.
            Ui.ToCommittee(form);
            DataGridView members = Ui.Find<DataGridView>(form, "personList");
            // The loop stops one short of Rows.Count, so the grid's last row is left out; the save
            // checked later holds three members, each marked present.
            for (int r = 0; r < members.Rows.Count - 1; r++)
                members.Rows[r].Cells["action3"].Value = true;
            // Next on the committee page leads to the sign page; the assert message joins
            // Ui.Messages so a failure shows which message box held the form back.
            Ui.Next(form);
            Assert.True(Ui.Find<Panel>(form, "signPanel").Visible, string.Join(" | ", Ui.Messages));
        }

        [Fact]
        public void WithoutLicenceTheSignPageShowsItsHeadingAndAnEmptyList()
        {
            Ui.Open(form =>
            {
                toSignPage(form);
                Panel sign = Ui.Find<Panel>(form, "signPanel");
                // The sign panel must start at or below the bottom of the protocol header,
                // otherwise the header lies over it.
                Assert.True(sign.Top >= Ui.Find<Panel>(form, "protocolHeader").Bottom, "the header covers the sign page");
                Assert.Contains(sign.Controls.OfType<Label>(), l => l.Text == "Wybierz licencję, którą chcesz podpisać protokół");
                DataGridView licences = Ui.Find<DataGridView>(form, "LicencesTable");
                Assert.True(licences.Visible);
                // Ui.Open deletes the work folder first, so no licence file is there and the table
                // has no rows.
                Assert.Equal(0, licences.Rows.Count);
                Assert.Empty(Ui.Messages);
            });
        }

        [Fact]
        public void SigningSavesTheSignedProtocolWithTheControlSumThatPrintRecomputes()
        {
            Ui.Open(form =>
            {
                toSignPage(form);
                // signCurrentProtocol is called by reflection, which skips the licence row that
                // would otherwise start it.
                Ui.Call(form, "signCurrentProtocol");
                // After signing, the form is back at step 0.
                Assert.Equal(0, Ui.Get(form, "currentStep"));
                Assert.Equal("Protokół został podpisany", Ui.Messages.Last());

                XmlDocument save = Ui.Saved();
                Assert.Equal("podpisany", save.SelectSingleNode("/save/status").InnerText);
                Assert.Equal("0", save.SelectSingleNode("/save/step").InnerText);
                // The code bar id is the save name without ".xml": TEST2024-120101-1-RDA-1-1.
                Assert.Equal("TEST2024-120101-1-RDA-1-1", save.SelectSingleNode("/save/codeBar/id").InnerText);
                string code = save.SelectSingleNode("/save/codeBar/code").InnerText;
                // The control sum is only checked to be 32 hexadecimal digits; it is lower-cased
                // first, so either letter case passes.
                Assert.Matches("^[0-9a-f]{32}$", code.ToLower());
                // 75 and 15 are the happy values typed in the steps, so the save carries the
                // entered form values.
                Assert.Equal("75", save.SelectSingleNode("/save/form/field_1_4").InnerText);
                Assert.Equal("15", save.SelectSingleNode("/save/form/Kandydtat2_2").InnerText);
                XmlNodeList members = save.SelectNodes("/save/komisja_sklad/osoba");
                Assert.Equal(3, members.Count);
                Assert.All(members.Cast<XmlNode>(), m => Assert.Equal("True", m.Attributes["obecny"].Value));

                ((ToolStripMenuItem)Ui.Get(form, "drukToolStripMenuItem")).PerformClick();
                // Printing writes RDA-1-1.docx into the work path; its body must show the same
                // control sum as the save.
                using (WordprocessingDocument docx = WordprocessingDocument.Open(Path.Combine(Ui.WorkPath, "RDA-1-1.docx"), false))
                    Assert.Contains("Suma kontrolna: " + code, docx.MainDocumentPart.Document.Body.InnerText);
            });
        }

        [Fact]
        public void SignedProtocolIsNotOverwrittenNorExportedAndGoingBackAsksThroughEdit()
        {
            Ui.Open(form =>
            {
                toSignPage(form);
                Ui.Call(form, "signCurrentProtocol");
                ((ToolStripMenuItem)Ui.Get(form, "plikiToolStripMenuItem")).PerformClick();
                // After signing, the save command refuses with a message and does not write.
                Assert.StartsWith("Protokół nie można nadpisać", Ui.Messages.Last());
                ((ToolStripMenuItem)Ui.Get(form, "eksportujZSieciToolStripMenuItem")).PerformClick();
                Assert.StartsWith("Nie można wyeksportować podpisanego protokołu", Ui.Messages.Last());
                // The status is still "podpisany", so neither refused command changed the save.
                Assert.Equal("podpisany", Ui.Saved().SelectSingleNode("/save/status").InnerText);

                Button step1 = Ui.Find<Button>(form, "protocolForm1");
                // The next message box is answered No: the warning about losing the signature
                // shows and the form stays at step 0.
                Ui.Replies.Enqueue(DialogResult.No);
                step1.PerformClick();
                Assert.Contains("utratę podpisu", Ui.Messages.Last());
                Assert.Equal(0, Ui.Get(form, "currentStep"));
                // Answered Yes, the same click opens step 1 and clears codeBarCode to an empty
                // string, while field_1_4 keeps the saved 75.
                Ui.Replies.Enqueue(DialogResult.Yes);
                step1.PerformClick();
                Assert.Equal(1, Ui.Get(form, "currentStep"));
                Assert.True(Ui.Find<Panel>(form, "Form1panel").Visible);
                Assert.Equal("", Ui.Get(form, "codeBarCode"));
                Assert.Equal("75", Ui.Find<Panel>(form, "Form1panel").Controls["field_1_4"].Text);
            });
        }

        /// <summary>
        /// The page lists only active licences, so a row names a licence that was active when listed;
        /// clicked once it is no longer (here: a plain text file under a licence's name), it signs nothing.
        /// </summary>
        [Fact]
        public void LicenceThatIsNotActiveGivesAMessageAndSignsNothing()
        {
            Ui.Open(form =>
            {
                // A plain text file named after the OU with a .pem ending is written into the
                // Licenses folder before the sign page is reached.
                File.WriteAllText(Path.Combine(Ui.WorkPath, "Licenses", "TEST2024-120101-P-1_x.pem"), "not a certificate");
                toSignPage(form);
                DataGridView licences = Ui.Find<DataGridView>(form, "LicencesTable");
                // The file is not listed, and no message box comes up for it.
                Assert.Equal(0, licences.Rows.Count);
                Assert.Empty(Ui.Messages);

                // The row is built by hand with a Licencja column and an "action" button column,
                // as the table would hold it had the licence been listed.
                DataTable listed = new DataTable();
                listed.Columns.Add("Licencja");
                listed.Rows.Add("TEST2024-120101-P-1_x.pem");
                licences.DataSource = listed;
                licences.Columns.Add(new DataGridViewButtonColumn { Name = "action" });
                // OnCellClick is called on the grid itself for the action column in row 0.
                Ui.Call(licences, "OnCellClick", new DataGridViewCellEventArgs(licences.Columns["action"].Index, 0));
                // Exactly one message is raised; the form stays on the sign page (step 4) and the
                // save keeps the status "roboczy".
                Assert.Equal(new[] { "Licencja jest nieaktywna lub nieprawidłowa." }, Ui.Messages);
                Assert.Equal(4, Ui.Get(form, "currentStep"));
                Assert.Equal("roboczy", Ui.Saved().SelectSingleNode("/save/status").InnerText);
            });
        }
    }
}
