/*
 * Sends a protocol to a district manager server and fetches it back, with the server started
 * in-process on a fixed loopback address and the form driven through the Ui helpers. Each test
 * that starts the server gives it a freshly emptied temp folder as its store. It stops the server
 * in finally, so a failed assertion does not leave the port held for the next test. The run helper
 * registers its dialog handler with Ui.When before clicking the menu item, because that click is
 * what opens the dialog.
 */
using System.IO;
using System.Windows.Forms;
using DistrictManager;
using Kalkulator1.AdditionalWindow;
using Xunit;

namespace Kalkulator1.Tests
{
    /// <summary>
    /// "Eksportuj z sieci" and "Importuj z sieci" against the district manager's stand-in, run in
    /// this process on a loopback port of its own.
    /// </summary>
    public class DistrictManagerTests
    {
        /// <summary>
        /// Nothing listens on port 18766, the address the last test uses to get a connection
        /// failure.
        /// </summary>
        private const string Address = "http://127.0.0.1:18765/";

        /// <summary>Clicks the menu item; the dialog it opens gets address, then button, then cancel if still open.</summary>
        private static void run<T>(ProtocolForm form, string menuItem, string address, string button) where T : Form
        {
            Ui.When<T>(dialog =>
            {
                Ui.Find<TextBox>(dialog, "address").Text = address;
                Ui.Find<Button>(dialog, button).PerformClick();
                // A dialog still visible after its button, for instance when sending or fetching
                // failed, is closed with cancel so it does not outlive the menu click.
                if (dialog.Visible)
                    Ui.Find<Button>(dialog, "cancel").PerformClick();
            });
            ((ToolStripMenuItem)Ui.Get(form, menuItem)).PerformClick();
        }

        private static string storeFolder()
        {
            // A folder left from an earlier run is deleted with its contents, and the path is
            // returned without creating the folder again.
            string folder = Path.Combine(Path.GetTempPath(), "DistrictManagerTests");
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            return folder;
        }

        [Fact]
        public void ExportedProtocolComesBackOverALaterSave()
        {
            string folder = storeFolder();
            DistrictManagerServer manager = new DistrictManagerServer();
            manager.Start(Address, folder);
            try
            {
                Ui.Open(form =>
                {
                    Ui.Fill(form, "Form1panel");
                    run<Eksport>(form, "eksportujZSieciToolStripMenuItem", Address, "send");
                    Assert.Contains("Protokół został wysłany.", Ui.Messages);
                    // The server stored the exported file under the form's save name, holding the
                    // 100 that Ui.Fill put into field_1_1.
                    Assert.Contains("<field_1_1>100</field_1_1>", File.ReadAllText(Path.Combine(folder, Ui.SaveName)));

                    Ui.Find<TextBox>(form, "field_1_1").Text = "101";
                    ((ToolStripMenuItem)Ui.Get(form, "plikiToolStripMenuItem")).PerformClick();
                    // After a local save of 101, the local file differs from the server copy,
                    // which still holds 100.
                    Assert.Contains("<field_1_1>101</field_1_1>", File.ReadAllText(Ui.SavePath));

                    // The Yes is queued before the import so it is waiting for the question the
                    // import asks.
                    Ui.Replies.Enqueue(DialogResult.Yes);
                    run<Import>(form, "importujZSieciToolStripMenuItem", Address, "download");
                    // Fetching replaced the local save with the server copy and reloaded the form
                    // on step one with its values.
                    Assert.Contains("<field_1_1>100</field_1_1>", File.ReadAllText(Ui.SavePath));
                    Panel step1 = Ui.Find<Panel>(form, "Form1panel");
                    Assert.True(step1.Visible);
                    Assert.Equal("100", step1.Controls["field_1_1"].Text);
                    Assert.Equal("15", step1.Controls["Kandydtat2_2"].Text);
                });
            }
            finally
            {
                manager.Stop();
            }
        }

        [Fact]
        public void ExportChecksTheSecondEntryAsTheFirst()
        {
            Ui.Open(form =>
            {
                Ui.Fill(form, "Form1panel");
                Ui.Next(form);
                Ui.Fill(form, "Form2panel", "field_1_1", "5001");
                run<Eksport>(form, "eksportujZSieciToolStripMenuItem", Address, "cancel");
                // The exchange is cancelled and no server runs, yet the save already holds the
                // hard error SNT01 for step two's field_1_1, because 5001 differs from the 100
                // entered in step one.
                Assert.Contains("SNT01", Ui.Saved().SelectSingleNode("/save/hardError/step2_field_1_1").InnerXml);
            });
        }

        [Fact]
        public void ImportFromAManagerThatDoesNotAnswerOrHoldsNothingChangesNothing()
        {
            DistrictManagerServer manager = new DistrictManagerServer();
            manager.Start(Address, storeFolder());
            try
            {
                Ui.Open(form =>
                {
                    Ui.Fill(form, "Form1panel");
                    ((ToolStripMenuItem)Ui.Get(form, "plikiToolStripMenuItem")).PerformClick();
                    // The saved text is kept so the end of the test can show that neither failed
                    // import rewrote it.
                    string saved = File.ReadAllText(Ui.SavePath);
                    // An unsaved edit, checked at the end to show that the form was not reloaded.
                    Ui.Find<TextBox>(form, "field_1_1").Text = "101";

                    Ui.Replies.Enqueue(DialogResult.Yes);
                    run<Import>(form, "importujZSieciToolStripMenuItem", "http://127.0.0.1:18766/", "download");
                    Assert.Contains(Ui.Messages, m => m.StartsWith("Nie można połączyć się z Sieciowym Menadżerem Obwodu"));

                    Ui.Replies.Enqueue(DialogResult.Yes);
                    run<Import>(form, "importujZSieciToolStripMenuItem", Address, "download");
                    Assert.Contains("Brak protokołu w Sieciowym Menadżerze Obwodu.", Ui.Messages);

                    Assert.Equal(saved, File.ReadAllText(Ui.SavePath));
                    Assert.Equal("101", Ui.Find<TextBox>(form, "field_1_1").Text);
                });
            }
            finally
            {
                manager.Stop();
            }
        }
    }
}
