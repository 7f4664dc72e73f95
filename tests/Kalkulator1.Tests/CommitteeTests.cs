using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace Kalkulator1.Tests
{
    /// <summary>
    /// The committee step: from the summation (with the hard-warning code when one is pending)
    /// to the committee grid, its rules and the sign page.
    /// </summary>
    public class CommitteeTests
    {
        /// <summary>
        /// Walks the whole committee path. With no hard warning pending the code dialog must not
        /// open, the committee file's three members fill the grid, and ticking all of them reaches
        /// the sign page with a step 4 save.
        /// </summary>
        [Fact]
        public void SummationNextOpensCommitteeAndValidCommitteeReachesSignPage()
        {
            Ui.Open(form =>
            {
                toSummation(form);
                // With 30 in both entries no hard warning is raised, so the count must be zero and
                // the code is never typed.
                Assert.Equal(0, answeringCodes("unused", () => next(form)));
                Assert.True(Ui.Find<Panel>(form, "committeePanel").Visible);
                DataGridView grid = Ui.Find<DataGridView>(form, "personList");
                Assert.Equal(new[] { "Zieliński", "Lewandowska", "Kamiński" }, column(grid, "Nazwisko"));
                Assert.Equal(new[] { "PRZEWODNICZĄCY", "ZASTĘPCA", "CZŁONEK" }, column(grid, "Funkcja"));
                Assert.IsType<DataGridViewComboBoxColumn>(grid.Columns["Funkcja"]);
                Assert.Equal("Obecny", grid.Columns["action3"].HeaderText);
                Assert.Equal("Usuń", ((DataGridViewButtonColumn)grid.Columns["remove"]).Text);
                for (int i = 0; i < 3; i++)
                {
                    // Function rules count only ticked (present) rows, so with nobody ticked both
                    // the chair and the deputy are missing.
                    grid.Rows[i].Cells["action3"].Value = true;
                }

                next(form);

                // The message carries the committee errors, so a failure shows which rule held the
                // step.
                Assert.True(Ui.Find<Panel>(form, "signPanel").Visible, string.Join(" | ", committeeErrors(form)));
                XmlDocument save = new XmlDocument();
                save.Load(Ui.SavePath);
                Assert.Equal("4", save.SelectSingleNode("/save/step").InnerText);
                XmlNodeList members = save.SelectNodes("/save/komisja_sklad/osoba");
                Assert.Equal(3, members.Count);
                // The surname is saved percent-encoded, while the function keeps its letters as
                // given.
                Assert.Equal("Zieli%c5%84ski", members[0].Attributes["nazwisko"].Value);
                Assert.Equal("PRZEWODNICZĄCY", members[0].Attributes["funkcja"].Value);
                Assert.Equal("True", members[2].Attributes["obecny"].Value);
                // No code was answered, so the element must be absent rather than empty.
                Assert.Null(save.SelectSingleNode("/save/hardWarningCode"));
            });
        }

        /// <summary>
        /// Cancelling the code dialog keeps step 3 on the summation. Only an entered code moves on
        /// and is saved with step 4.
        /// </summary>
        [Fact]
        public void HardWarningAsksForCodeCancelStaysOnSummationCodeIsSaved()
        {
            Ui.Open(form =>
            {
                // The candidates sum to 76 against 75 valid votes: W02, a hard warning.
                toSummation(form, 31);
                Ui.Find<TextBox>(form, "W02_explain").Text = "Przeliczono ponownie.";

                // A null code makes the helper press cancel.
                Assert.Equal(1, answeringCodes(null, () => next(form)));
                Assert.True(Ui.Find<Panel>(form, "SummationPanel").Visible);
                Assert.False(Ui.Find<Panel>(form, "committeePanel").Visible);
                Assert.Equal(3, Ui.Get(form, "currentStep"));

                // The count restarts because each call to next waits for a fresh dialog.
                Assert.Equal(1, answeringCodes("KOD-7", () => next(form)));
                Assert.True(Ui.Find<Panel>(form, "committeePanel").Visible);
                XmlDocument save = new XmlDocument();
                save.Load(Ui.SavePath);
                Assert.Equal("4", save.SelectSingleNode("/save/step").InnerText);
                Assert.Equal("KOD-7", save.SelectSingleNode("/save/hardWarningCode").InnerText);
            });
        }

        /// <summary>
        /// Every broken rule is listed under the "Błędy (Komisja)" heading, and the sign page stays
        /// hidden.
        /// </summary>
        [Fact]
        public void BrokenCommitteeRulesAreListedUnderKomisjaAndKeepTheStep()
        {
            Ui.Open(form =>
            {
                toSummation(form);
                next(form);
                DataGridView grid = Ui.Find<DataGridView>(form, "personList");

                // Nobody present: no chair or deputy, and no quorum.
                next(form);
                List<string> errors = committeeErrors(form);
                Assert.Contains("Brakuje osoby o funkcji \"PRZEWODNICZĄCY\"", errors);
                Assert.Contains("Brakuje osoby o funkcji \"ZASTĘPCA\"", errors);
                Assert.Contains("Nie zebrało się kworum.", errors);

                // All present, but two chairs, a digit in a name and a member without a function.
                for (int i = 0; i < 3; i++)
                {
                    grid.Rows[i].Cells["action3"].Value = true;
                }
                // Turns the deputy into a second chair.
                grid.Rows[1].Cells["Funkcja"].Value = "PRZEWODNICZĄCY";
                next(form);
                Assert.Contains("Jest więcej niż jeden przewodniczący", committeeErrors(form));
                grid.Rows[1].Cells["Funkcja"].Value = "ZASTĘPCA";
                grid.Rows[0].Cells["Imię"].Value = "Adam1";
                grid.Rows[2].Cells["Funkcja"].Value = null;
                next(form);
                errors = committeeErrors(form);
                Assert.Contains("Nieprawidłowo wypełnione pole/a \"Imię\"", errors);
                Assert.Contains("Nie wypełnione pole/a \"Funkcja\"", errors);
                // All three rows are still ticked, so quorum holds while the other rules fail.
                Assert.DoesNotContain("Nie zebrało się kworum.", errors);
                Assert.False(Ui.Find<Panel>(form, "signPanel").Visible);

                // A fourth member, typed into the new-entry row, is over l_wymaganych.
                grid.Rows[0].Cells["Imię"].Value = "Adam";
                grid.Rows[2].Cells["Funkcja"].Value = "CZŁONEK";
                // Row 3 is the new-entry row. Text goes through the editing control so the grid
                // adds the row, as a user's typing does.
                type(grid, 3, "Imię", "Dorota");
                type(grid, 3, "Nazwisko", "Nowak");
                // Moving the current cell away ends the edit and commits the typed values.
                grid.CurrentCell = grid.Rows[0].Cells["Imię"];
                Assert.Equal(new[] { "Adam", "Barbara", "Cezary", "Dorota" }, column(grid, "Imię"));
                Assert.Equal("Nowak", grid.Rows[3].Cells["Nazwisko"].Value);
                grid.Rows[3].Cells["Funkcja"].Value = "CZŁONEK";
                next(form);
                // The whole list is the heading plus the count rule. The function and quorum rules
                // pass with four present, and here both bounds are 3.
                Assert.Equal(new[] { "Błędy (Komisja)", "Liczba osób w komisji powinna mieścić się w przedziale <3, 3>" }, committeeErrors(form));
                Assert.False(Ui.Find<Panel>(form, "signPanel").Visible);
            });
        }

        [Fact]
        public void RemovingMemberRenumbersAndPobierzPutsBackCommitteeFile()
        {
            Ui.Open(form =>
            {
                toSummation(form);
                next(form);
                DataGridView grid = Ui.Find<DataGridView>(form, "personList");
                // Acts as a click on row 0's "Usuń" button.
                Ui.Call(grid, "OnCellContentClick", new DataGridViewCellEventArgs(grid.Columns["remove"].Index, 0));
                Assert.Equal(new[] { "Barbara", "Cezary" }, column(grid, "Imię"));
                // lp is renumbered from 1 after a removal.
                Assert.Equal(new[] { "1", "2" }, column(grid, "lp"));
                grid.Rows[0].Cells["action3"].Value = true;
                grid.Rows[1].Cells["action3"].Value = true;
                next(form);
                Assert.Contains("Liczba osób w komisji powinna mieścić się w przedziale <3, 3>", committeeErrors(form));
                // The committee tab saves the step with the two members left.
                Ui.Find<Button>(form, "protocolCommittee").PerformClick();
            });

            // Reopened, the committee comes from the save until "Pobierz" takes the file's.
            Ui.Open(form =>
            {
                // fresh: false keeps the save written by the first Open, so the two-member
                // committee comes back from it.
                toSummation(form);
                next(form);
                DataGridView grid = Ui.Find<DataGridView>(form, "personList");
                Assert.Equal(new[] { "Barbara", "Cezary" }, column(grid, "Imię"));
                Assert.Equal(new[] { "ZASTĘPCA", "CZŁONEK" }, column(grid, "Funkcja"));
                Assert.Equal(true, grid.Rows[0].Cells["action3"].Value);
                // Single() also asserts that the panel holds exactly one button.
                Button current = Ui.Find<Panel>(form, "committeePanel").Controls.OfType<Button>().Single();
                Assert.Equal("Pobierz aktualny skład Komisji", current.Text);
                current.PerformClick();
                Assert.Equal(new[] { "Adam", "Barbara", "Cezary" }, column(grid, "Imię"));
                Assert.Equal(new[] { "1", "2", "3" }, column(grid, "lp"));
                Assert.Equal(new[] { "PRZEWODNICZĄCY", "ZASTĘPCA", "CZŁONEK" }, column(grid, "Funkcja"));
                // Rows from the committee file carry no presence value, so the cell is null, not
                // false.
                Assert.Null(grid.Rows[0].Cells["action3"].Value);
            }, fresh: false);
        }

        /// <summary>
        /// A tick given by a real mouse click on the last row, with no later cell change to commit
        /// it, must still reach the menu save.
        /// </summary>
        [Fact]
        public void PresenceTickedLastIsSavedTicked()
        {
            Ui.Open(form =>
            {
                Ui.ToCommittee(form);
                DataGridView grid = Ui.Find<DataGridView>(form, "personList");
                grid.Rows[0].Cells["action3"].Value = true;
                grid.Rows[1].Cells["action3"].Value = true;
                // Aims at the centre of row 2's presence cell, so the grid's own hit testing picks
                // the cell.
                Rectangle cell = grid.GetCellDisplayRectangle(grid.Columns["action3"].Index, 2, false);
                MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, cell.X + cell.Width / 2, cell.Y + cell.Height / 2, 0);
                // The handlers run in the order a real left click raises them.
                foreach (string mouse in new[] { "OnMouseDown", "OnMouseUp", "OnClick", "OnMouseClick" })
                    Ui.Call(grid, mouse, click);
                ((ToolStripMenuItem)Ui.Get(form, "plikiToolStripMenuItem")).PerformClick();
                Assert.Equal("Protokół został zapisany", Ui.Messages.Last());
                Assert.Equal("True", Ui.Saved().SelectSingleNode("/save/komisja_sklad/osoba[@imie='Cezary']/@obecny").Value);
            });
        }

        [Fact]
        public void DeputyLeadsWithoutTheChairAndTheCommitteeFileAttributesAreSavedAsGiven()
        {
            Ui.Open(form =>
            {
                Ui.ToCommittee(form);
                ((XmlDocument)Ui.Get(form, "committee")).DocumentElement.SetAttribute("nazwa", "OKW \"Nr 1\" <A & B>");
                DataGridView grid = Ui.Find<DataGridView>(form, "personList");
                // Only the deputy and the member are present, so the chair is absent.
                grid.Rows[1].Cells["action3"].Value = true;
                grid.Rows[2].Cells["action3"].Value = true;
                next(form);
                Assert.True(Ui.Find<Panel>(form, "signPanel").Visible, string.Join(" | ", committeeErrors(form)));
                Assert.Equal("Z", Ui.Get(form, "zORp"));
                Assert.Empty(((Kalkulator1.validation.SOLLATECErrorProvider)Ui.Get(form, "errorProvider1")).getErrors());
                Assert.Equal("OKW \"Nr 1\" <A & B>", Ui.Saved().SelectSingleNode("/save/komisja_sklad/@nazwa").Value);
            });
        }

        private static void next(ProtocolForm form)
        {
            Ui.Find<Button>(form, "buttonNext").PerformClick();
            Ui.Pump();
        }

        /// <summary>Types text into a cell, as a click and keystrokes do.</summary>
        private static void type(DataGridView grid, int row, string column, string text)
        {
            grid.CurrentCell = grid.Rows[row].Cells[column];
            // BeginEdit(true) selects the cell's text, so the assigned text replaces it.
            grid.BeginEdit(true);
            grid.EditingControl.Text = text;
            // Marks the cell dirty, so the value is committed when the current cell moves.
            grid.NotifyCurrentCellDirty(true);
        }

        /// <summary>Values of a grid column, without the new-entry row.</summary>
        private static string[] column(DataGridView grid, string name)
        {
            // Convert.ToString turns null into "" and a bool into "True" or "False".
            return grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => Convert.ToString(r.Cells[name].Value)).ToArray();
        }

        /// <summary>Texts of the error panel from the "Błędy (Komisja)" heading on.</summary>
        private static List<string> committeeErrors(ProtocolForm form)
        {
            // Labels before the heading belong to other sections. With no heading the list is
            // empty.
            return Ui.Find<Panel>(form, "errorPanel").Controls.OfType<Label>().Select(l => l.Text).SkipWhile(t => t != "Błędy (Komisja)").ToList();
        }

        /// <summary>Runs act while EnteringCodes answers with code (cancel when null); gives how many opened.</summary>
        private static int answeringCodes(string code, Action act)
        {
            int asked = 0;
            Form answered = null;
            // A Windows Forms timer ticks on the UI thread inside the modal dialog's message loop.
            // That is how the dialog gets answered while act is blocked.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                EnteringCodes dialog = Application.OpenForms.OfType<EnteringCodes>().FirstOrDefault(f => f.Visible);
                // A dialog stays visible for a moment after its button is pressed, so answered
                // keeps it from being counted twice.
                if (dialog == null || dialog == answered)
                    return;
                answered = dialog;
                asked++;
                if (code == null)
                {
                    Ui.Find<Button>(dialog, "cancel").PerformClick();
                    return;
                }
                Ui.Find<TextBox>(dialog, "code").Text = code;
                Ui.Find<Button>(dialog, "ok").PerformClick();
            };
            timer.Start();
            act();
            // Disposed at once, so it cannot answer dialogs that later steps open.
            timer.Dispose();
            return asked;
        }

        /// <summary>Fills steps 1 and 2 with the happy values (Kandydtat1_1 given) and goes on to the summation.</summary>
        private static void toSummation(ProtocolForm form, int kandydat11 = 30)
        {
            foreach (string panel in new[] { "Form1panel", "Form2panel" })
            {
                // Both entries get the same value, so the second matches the first.
                Ui.Fill(form, panel, "Kandydtat1_1", kandydat11.ToString());
                next(form);
            }
            Assert.True(Ui.Find<Panel>(form, "SummationPanel").Visible, string.Join(" | ", Ui.Messages));
        }
    }
}
