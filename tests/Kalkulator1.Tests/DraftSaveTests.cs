/*
 * Saving a protocol part way must write the reached step and its values to the save file. Opening
 * the same save again with fresh: false must restore the header, each filled step and the
 * committee's attendance. The saved helper reloads the file at Ui.SavePath on every call and reads
 * it with XPath, so each check sees what is on disk at that moment.
 */
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace Kalkulator1.Tests
{
    public class DraftSaveTests
    {
        private static string saved(string xpath)
        {
            XmlDocument save = new XmlDocument();
            save.Load(Ui.SavePath);
            XmlNode node = save.SelectSingleNode(xpath);
            // A missing node gives null rather than throwing, which lets a test assert that a
            // section such as step3 was never written.
            return node == null ? null : node.InnerText;
        }

        [Fact]
        public void StepTwoSaveReopensWithHeaderAndBothSteps()
        {
            Ui.Open(form =>
            {
                Button next = Ui.Find<Button>(form, "buttonNext");
                Ui.Find<TextBox>(form, "siedziba").Text = "Sala 2";
                Ui.Find<MaskedTextBox>(form, "dataGlos").Text = "08-04-2024";
                Ui.Fill(form, "Form1panel");
                next.PerformClick();
                Ui.Fill(form, "Form2panel", "field_1_1", "99");
                // The second entry differs from the first, so Next stays on step 2 and saves it.
                next.PerformClick();
                // Step 2 was saved and no step 3 section exists, since the mismatch kept the form
                // from moving on.
                Assert.Equal("2", saved("/save/step"));
                Assert.Null(saved("/save/step3"));
            });
            Ui.Open(form =>
            {
                Assert.Equal("Sala 2", Ui.Find<TextBox>(form, "siedziba").Text);
                // Not the definition's default date.
                Assert.Equal("08-04-2024", Ui.Find<MaskedTextBox>(form, "dataGlos").Text);
                Panel step1 = Ui.Find<Panel>(form, "Form1panel");
                Assert.Equal("100", step1.Controls["field_1_1"].Text);
                Assert.Equal("15", step1.Controls["Kandydtat2_2"].Text);
                // The reopened form starts on step one; Next moves to the restored step two with
                // its own 99, while Kandydtat2_2 keeps the 15 from Ui.Fill.
                Ui.Find<Button>(form, "buttonNext").PerformClick();
                Panel step2 = Ui.Find<Panel>(form, "Form2panel");
                Assert.True(step2.Visible);
                Assert.Equal("99", step2.Controls["field_1_1"].Text);
                Assert.Equal("15", step2.Controls["Kandydtat2_2"].Text);
            }, fresh: false);
        }

        [Fact]
        public void StepFourSaveReopensSummationAndCommitteeWithWhoWasPresent()
        {
            Ui.Open(form =>
            {
                Button next = Ui.Find<Button>(form, "buttonNext");
                Ui.Fill(form, "Form1panel");
                next.PerformClick();
                Ui.Fill(form, "Form2panel");
                // Step two filled the same as step one passes the check, so Next reaches the
                // summation panel of step three.
                next.PerformClick();
                Ui.Find<Panel>(form, "SummationPanel").Controls["field_3_14"].Text = "uwaga";
                next.PerformClick();
                DataGridView members = Ui.Find<DataGridView>(form, "personList");
                // Only the first two members are marked in action3; after reopening, row 1 must
                // still be ticked and row 2 unticked.
                members.Rows[0].Cells["action3"].Value = true;
                members.Rows[1].Cells["action3"].Value = true;
                next.PerformClick();
                Assert.Equal("4", saved("/save/step"));
            });
            Ui.Open(form =>
            {
                Button next = Ui.Find<Button>(form, "buttonNext");
                Assert.Equal("100", Ui.Find<Panel>(form, "Form1panel").Controls["field_1_1"].Text);
                // Next twice from step one: the restored identical entries pass the check and
                // reach the summation.
                next.PerformClick();
                next.PerformClick();
                Assert.Equal("uwaga", Ui.Find<Panel>(form, "SummationPanel").Controls["field_3_14"].Text);
                next.PerformClick();
                DataGridView members = Ui.Find<DataGridView>(form, "personList");
                Assert.Equal(true, members.Rows[1].Cells["action3"].Value);
                Assert.Equal(false, members.Rows[2].Cells["action3"].Value);
            }, fresh: false);
        }

        [Fact]
        public void MenuSaveWritesTheCurrentStepAndSaysSo()
        {
            Ui.Open(form =>
            {
                Ui.Fill(form, "Form1panel");
                ((ToolStripMenuItem)Ui.Get(form, "plikiToolStripMenuItem")).PerformClick();
                Assert.Contains("Protokół został zapisany", Ui.Messages);
                Assert.Equal("1", saved("/save/step"));
                Assert.Equal("100", saved("/save/step1/field_1_1"));
                // A save from the menu is marked with the status roboczy.
                Assert.Equal("roboczy", saved("/save/status"));
            });
        }
    }
}
