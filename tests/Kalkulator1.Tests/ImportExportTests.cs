/*
 * Round-trips protocol files through the export and import menu items, answering each file dialog
 * by reflection on Mono's managed dialog form. A WinForms timer is armed before each menu click,
 * because the dialog is open while the click runs. Once the dialog shows, the timer fills in the
 * file name and presses the open or cancel button. Exports go to a temp folder that is emptied
 * first. The tests then edit the exported XML text to build imports of a later step, another
 * protocol, another circuit or unit, and unreadable files, and check the messages and the save
 * file.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Kalkulator1.Tests
{
    public class ImportExportTests
    {
        private static readonly string Folder = Path.GetTempPath() + "w8-import-export/";

        /// <summary>
        /// Answers the next file dialog (Mono's managed dialog form) with fileName, or cancels it
        /// when fileName is null.
        /// </summary>
        private static void answerFile(string fileName)
        {
            BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Instance;
            // Ticks every 50 ms on the UI thread until a visible dialog form appears.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "DialogForm" && f.Visible);
                if (box == null)
                    return;
                // The timer is stopped and disposed on the first dialog found, so each call
                // answers exactly one dialog.
                timer.Stop();
                timer.Dispose();
                // The dialog form's private owner field leads back to the FileDialog, whose
                // private combo box and buttons are used below.
                FileDialog dialog = (FileDialog)box.GetType().GetField("owner", hidden).GetValue(box);
                if (fileName != null)
                    ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", hidden).GetValue(dialog)).Text = fileName;
                ((Button)typeof(FileDialog).GetField(fileName != null ? "openSaveButton" : "cancelButton", hidden).GetValue(dialog)).PerformClick();
            };
            timer.Start();
        }

        /// <summary>Clicks a menu item of the form and answers its file dialog.</summary>
        private static void menu(ProtocolForm form, string item, string fileName)
        {
            answerFile(fileName);
            ((ToolStripMenuItem)Ui.Get(form, item)).PerformClick();
        }

        /// <summary>Exports through the menu into a fresh Folder and returns the file's text.</summary>
        private static string exported(ProtocolForm form)
        {
            // Removing the folder first means export.xml can only come from this export.
            if (Directory.Exists(Folder))
                Directory.Delete(Folder, true);
            Directory.CreateDirectory(Folder);
            menu(form, "eksportToolStripMenuItem1", Folder + "export.xml");
            return File.ReadAllText(Folder + "export.xml");
        }

        [Fact]
        public void ExportThenImportRestoresTheExportedValues()
        {
            Ui.Open(form =>
            {
                Ui.Fill(form, "Form1panel");
                Ui.Find<Button>(form, "buttonNext").PerformClick();
                Panel step2 = Ui.Find<Panel>(form, "Form2panel");
                // Step two is shown with its controls built before the export, which records
                // <step>2</step>.
                Assert.True(step2.Visible && step2.Controls.Count > 0);
                Assert.Contains("<step>2</step>", exported(form));
                Panel step1 = Ui.Find<Panel>(form, "Form1panel");
                step1.Controls["field_1_1"].Text = "999";
                Ui.Replies.Enqueue(DialogResult.Yes);
                menu(form, "importujToolStripMenuItem", Folder + "export.xml");
                // Exactly one message was shown during the whole test.
                Assert.Single(Ui.Messages);
                step1 = Ui.Find<Panel>(form, "Form1panel");
                Assert.Equal("100", step1.Controls["field_1_1"].Text);
                // The import restores 100, returns to step one, hides step two and clears its
                // controls.
                Assert.True(step1.Visible && !step2.Visible && step2.Controls.Count == 0);
            });
        }

        [Fact]
        public void ImportOfALaterStepSaveGoesBackToStepOneAndSavesThere()
        {
            Ui.Open(form =>
            {
                Ui.ToCommittee(form);
                string text = exported(form);
                Assert.Contains("<step>4</step>", text);
                // The exported step-four text gets 260 in field_1_1, so the later save can only
                // hold 260 if it came from the import.
                File.WriteAllText(Folder + "step4.xml", text.Replace("<field_1_1>100</field_1_1>", "<field_1_1>260</field_1_1>"));
                Ui.Replies.Enqueue(DialogResult.Yes);
                menu(form, "importujToolStripMenuItem", Folder + "step4.xml");
                ((ToolStripMenuItem)Ui.Get(form, "plikiToolStripMenuItem")).PerformClick();
                Assert.Equal("Protokół został zapisany", Ui.Messages.Last());
                // The menu save after the import records step 1, not 4.
                Assert.Equal("1", Ui.Saved().SelectSingleNode("/save/step").InnerText);
                Assert.Equal("260", Ui.Saved().SelectSingleNode("/save/step1/field_1_1").InnerText);
            });
        }

        [Fact]
        public void ImportOfAnotherProtocolOfTheCommissionIsStoredAsASeparateSave()
        {
            Ui.Open(form =>
            {
                // Changing instJNS from 1 to 2 makes the file another protocol, named
                // TEST2024-120101-1-RDA-2-1 in the message and in the saves folder.
                string text = exported(form).Replace("<instJNS>1</instJNS>", "<instJNS>2</instJNS>");
                File.WriteAllText(Folder + "other.xml", text);
                Ui.Replies.Enqueue(DialogResult.Yes);
                // This import asks two questions, answered Yes and then No.
                Ui.Replies.Enqueue(DialogResult.No);
                menu(form, "importujToolStripMenuItem", Folder + "other.xml");
                Assert.StartsWith("Zaimportowany plik dotyczy innego protokołu (TEST2024-120101-1-RDA-2-1).", Ui.Messages.Last());
                Assert.Equal(text, File.ReadAllText(Ui.WorkPath + "/saves/TEST2024-120101-1-RDA-2-1.xml"));
                // Imported again, it is kept beside the first import.
                File.WriteAllText(Folder + "other.xml", text.Replace("<field_1_1>", "<field_1_1>7"));
                Ui.Replies.Enqueue(DialogResult.Yes);
                Ui.Replies.Enqueue(DialogResult.No);
                menu(form, "importujToolStripMenuItem", Folder + "other.xml");
                Assert.Equal(text, File.ReadAllText(Ui.WorkPath + "/saves/TEST2024-120101-1-RDA-2-1.xml"));
                // The second copy gets the suffix " 2" instead of overwriting the first.
                Assert.Contains("<field_1_1>7", File.ReadAllText(Ui.WorkPath + "/saves/TEST2024-120101-1-RDA-2-1 2.xml"));
                // The open save still belongs to instJNS 1.
                Assert.Contains("<instJNS>1</instJNS>", File.ReadAllText(Ui.SavePath));
            });
        }

        [Fact]
        public void ImportRefusesCancelledSameUnlicensedAndInvalidFiles()
        {
            Ui.Open(form =>
            {
                string text = exported(form);
                File.WriteAllText(Folder + "circuit.xml", text.Replace("<nrObwodu>1</nrObwodu>", "<nrObwodu>2</nrObwodu>"));
                File.WriteAllText(Folder + "jns.xml", text.Replace("<jns_kod>120101</jns_kod>", "<jns_kod>120102</jns_kod>"));
                File.WriteAllText(Folder + "text.xml", "to nie jest protokół");
                File.WriteAllText(Folder + "locked.xml", text);
                // Opening locked.xml with FileShare.None keeps the import from reading it while
                // the loop runs.
                using (new FileStream(Folder + "locked.xml", FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    // In order: a cancelled dialog, the open save's own path, another circuit,
                    // another unit, plain text and the locked file; each expects its message in
                    // the list below.
                    foreach (string file in new[] { null, (string)Ui.Get(form, "savePath"), Folder + "circuit.xml", Folder + "jns.xml", Folder + "text.xml", Folder + "locked.xml" })
                    {
                        Ui.Replies.Enqueue(DialogResult.Yes);
                        menu(form, "importujToolStripMenuItem", file);
                    }
                }
                // Messages starting with "Import protokołu" are filtered out so only the refusals
                // are compared, in order; the two licence refusals come from the circuit and unit
                // changes.
                Assert.Equal(new[] { "Importowany plik jest pusty. Protokól nie został zaimportowany",
                    "Protokól nie został zaimportowany. Probowano zaimportowac ten sam protokół",
                    "Nie można zaimportować protokołu, ponieważ licencja nie ma do niego uprawnień",
                    "Nie można zaimportować protokołu, ponieważ licencja nie ma do niego uprawnień",
                    "Importowany plik jest nieprawidłowy.", "Importowany plik jest nieprawidłowy." }, Ui.Messages.Where(m => !m.StartsWith("Import protokołu")));
                // The wait panel is hidden again after the refusals.
                Assert.False(((Kalkulator1.AdditionalClass.WaitPanel)Ui.Get(form, "wait")).getPanel().Visible);
                // None of the refused imports changed the save.
                Assert.Equal(text, File.ReadAllText(Ui.SavePath));
            });
        }
    }
}
